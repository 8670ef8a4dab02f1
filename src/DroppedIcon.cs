/*
 * Animates one pooled drop icon along a chain of arcs and, on quest pages, flies it into a
 * DroppedIconPanel that adds its value. StartDrop picks the spring routine or the quest routine
 * and runs it through Common.instance. Each routine hides the icon for a random delay, then chains
 * MoveCore segments, checking isDestroied after every wait. MoveCore advances by real time, so
 * drops ignore Time.timeScale. Each routine ends by clearing isUsing and deactivating the icon.
 * GetPoolElement calls Init, which restores the scale, speed and flags.
 */
using System.Collections;
using UnityEngine;

public class DroppedIcon : AppMonoBehaviour, IObjectPoolElement
{
	public enum Type
	{
		GachaPoint,
		GuildAsset,
		SeedPiece,
		PowerupItem,
		Rune,
		Seed
	}

	public DroppedIconPanel panel;

	/// <summary>
	/// Amount the panel adds to its total when this icon arrives.
	/// </summary>
	public EncryptInt value;

	public Vector3 originalPos;

	public Vector3 originalScale;

	public float currentTime;

	public float speed;

	public float xSpeed;

	public bool isSpringPage;

	public float dropY;

	public string seName;

	private bool isDestroied;

	[SerializeField]
	private bool isUsing;

	public Type type;
	/// <summary>
	/// Shared by all icons and flipped on every drop, so successive drops alternate between left
	/// and right.
	/// </summary>
	private static bool directionLeft;

	private void Awake()
	{
		// Init reapplies this scale, since the flight to the panel shrinks the icon to zero.
		originalScale = new Vector3(30f, 30f, 1f);
	}

	private IEnumerator MoveForSpring()
	{
		xSpeed = UnityEngine.Random.Range(110f, 7f);
		if (directionLeft)
		{
			xSpeed *= -1f;
		}
		directionLeft = !directionLeft;

		float _y = UnityEngine.Random.Range(-20f, 0f);

		// The delay runs through Common.instance because a coroutine cannot be started on an
		// inactive object.
		gameObject.SetActive(false);

		yield return Common.instance.StartPageCoroutine(WaitForSecondsIgnoreTimeScale(UnityEngine.Random.Range(0f, 0.2f)));

		// OnDestroy sets this flag, so a destroyed icon stops its routine at the next check.
		if (isDestroied) yield break;

		gameObject.SetActive(true);

		float _randomZ = Random.Range(0f, 0.05f);
		Vector3 _startPos = transform.localPosition;
		Vector3 _endPos = _startPos + new Vector3(xSpeed*0.7f, _y, _randomZ);

		// Spring drops make two hops, with bulges of 70 and then 40, wait 1s, and release without
		// visiting a panel.
		yield return StartCoroutine(MoveCore(_startPos, _endPos, 70f, speed, false, false));

		if (isDestroied) yield break;

		_startPos = transform.localPosition;
		_endPos = _startPos + new Vector3(xSpeed*0.5f, 0f, _randomZ);

		yield return StartCoroutine(MoveCore(_startPos, _endPos, 40f, speed, false, false));

		if (isDestroied) yield break;

		yield return StartCoroutine(WaitForSecondsIgnoreTimeScale(1f));

		if (isDestroied) yield break;

		isUsing = false;
		gameObject.SetActive(false);

		yield break;
	}

	private IEnumerator MoveForQuest()
	{
		xSpeed = UnityEngine.Random.Range(30f, 7f);
		if (directionLeft)
		{
			xSpeed *= -1f;
		}
		directionLeft = !directionLeft;

		gameObject.SetActive(false);

		yield return Common.instance.StartPageCoroutine(WaitForSecondsIgnoreTimeScale(UnityEngine.Random.Range(0f, 0.2f)));

		if (isDestroied) yield break;

		gameObject.SetActive(true);

		float _randomZ = Random.Range(-0.005f, 0f);
		// The start is raised by half the icon height, which is 15 with the default scale.
		Vector3 _startPos = transform.localPosition + new Vector3(0f, originalScale.y / 2f, 0f);
		Vector3 _endPos;

		// If dropY is below that start, the icon bounces three times with shrinking distances.
		// Otherwise it arcs 100 upward with random sideways drift.
		if (dropY < _startPos.y)
		{
			_endPos = _startPos + new Vector3(xSpeed, 0, _randomZ);
			_endPos.y = dropY;

			// The bulge grows with horizontal distance: xSpeed 30 gives 10 × 0.6 = 6.
			yield return StartCoroutine(MoveCore(_startPos, _endPos, 10f * Mathf.Abs(xSpeed / 50f), speed, false));

			if (isDestroied) yield break;

			_startPos = transform.localPosition;
			_endPos = _startPos + new Vector3(xSpeed*0.7f, 0f, _randomZ);

			yield return StartCoroutine(MoveCore(_startPos, _endPos, 20f, speed, false));

			if (isDestroied) yield break;

			_startPos = transform.localPosition;
			_endPos = _startPos + new Vector3(xSpeed*0.5f, 0f, _randomZ);

			yield return StartCoroutine(MoveCore(_startPos, _endPos, 10f, speed, false));

			if (isDestroied) yield break;
		}
		else
		{
			_startPos = transform.localPosition;
			_endPos = _startPos + new Vector3(UnityEngine.Random.Range(-25f, 25f), 100, _randomZ);

			yield return StartCoroutine(MoveCore(_startPos, _endPos, UnityEngine.Random.Range(-20f, 20f), speed, false));

			if (isDestroied) yield break;
		}

		yield return StartCoroutine(WaitForSecondsIgnoreTimeScale(0.5f));

		if (isDestroied) yield break;

		_startPos = transform.localPosition;
		// Converting the panel's world position into the parent's space makes the final Lerp end
		// on the panel. z keeps the icon's own depth.
		_endPos = transform.parent.InverseTransformPoint(panel.transform.position);
		_endPos.z = _startPos.z;

		float _height = UnityEngine.Random.Range(-50f,50f);

		yield return StartCoroutine(MoveCore(_startPos, _endPos, _height, speed, true));

		if (isDestroied) yield break;

		// The panel is credited only after the icon arrives, and the sound effect plays then too.
		panel.AddDroppedIcon(this);

		if (seName != string.Empty)
		{
			Common.instance.audioManager.PlaySE(seName);
		}

		isUsing = false;
		gameObject.SetActive(false);

		yield break;
	}

	/// <summary>
	/// Moves the icon from _startPos to _endPos along a sine-shaped bulge of _height, one step per
	/// frame, until progress reaches 1.
	/// </summary>
	private IEnumerator MoveCore(Vector3 _startPos, Vector3 _endPos, float _height, float _speed, bool _gotoPanel, bool _rotatable = true)
	{
		float _radian = 0f;
		// The angle of the segment sets the direction of the bulge. Adding PI when moving leftward
		// keeps the bulge on a consistent side.
		if (_startPos.y != _endPos.y)
		{
			_radian = Mathf.Atan2(_startPos.y - _endPos.y, _startPos.x - _endPos.x);
			if (_startPos.x > _endPos.x)
			{
				_radian += Mathf.PI;
			}
		}
		bool _rotate = false;
		if(_rotatable)
		{
			switch(type)
			{
			case Type.GachaPoint:
			case Type.PowerupItem:
			case Type.Rune:
			case Type.Seed:
				_rotate = true;
				break;
			}
		}

		// Real time is used so icon motion keeps its pace when Time.timeScale changes.
		float _beforeRealtime = Time.realtimeSinceStartup;
		float _deltaTimeIgnoreTimeScale = 0f;
		currentTime = 0f;
		while (true)
		{
			_deltaTimeIgnoreTimeScale = Time.realtimeSinceStartup - _beforeRealtime;
			_beforeRealtime = Time.realtimeSinceStartup;

			// With the default speed 4.5, a segment takes about 1/4.5 ≈ 0.22s of real time.
			float _diffTime = _deltaTimeIgnoreTimeScale * _speed;
			currentTime += _diffTime;

			float _easedCurrentTime = currentTime;
			if (_gotoPanel)
			{
				// This curve starts slowly and speeds up, reaching 1 when currentTime reaches 1.
				_easedCurrentTime = 1f - Mathf.Sin(Mathf.PI * 0.5f * (1f - _easedCurrentTime));
			}

			if (_gotoPanel)
			{
				transform.localScale = originalScale * (1f - _easedCurrentTime);
			}

			// Vector3.Lerp clamps its factor, so an overshoot of currentTime still ends exactly on
			// _endPos.
			Vector3 currentPos = Vector3.Lerp(_startPos, _endPos, _easedCurrentTime);

			float _clamp = Mathf.Clamp01(_easedCurrentTime);
			// The offset is zero at both ends and peaks at _height halfway, for example 70 at
			// progress 0.5.
			float _sin = Mathf.Sin(_clamp * Mathf.PI);
			float _diff = _height * _sin;
			if (_radian != 0f)
			{
				// This offset is perpendicular to the segment. For level segments the bulge is
				// purely vertical.
				currentPos.x += _diff * Mathf.Sin(_radian);
				currentPos.y -= _diff * Mathf.Cos(_radian);
			}
			else
			{
				currentPos.y += _diff;
			}

			transform.localPosition = currentPos;

			if (1f <= _easedCurrentTime) yield break;

			// Waits one frame.
			yield return 0;
		}
	}

	void OnDestroy()
	{
		isDestroied = true;
	}

	public bool IsReUsable()
	{
		return !IsUsing();
	}

	public bool IsUsing()
	{
		return isUsing;
	}

	public GameObject GetPoolElement()
	{
		Init();
		return gameObject;
	}

	public void Init()
	{
		isUsing = true;
		gameObject.SetActive(true);
		isDestroied = false;
		transform.localScale = originalScale;
		speed = 4.5f;
	}

	public void StartDrop()
	{
		if (isSpringPage)
		{
			Common.instance.StartPageCoroutine(MoveForSpring());
		}
		else
		{
			Common.instance.StartPageCoroutine(MoveForQuest());
		}
	}
}
