/*
 * Shows one floating number over a piece when it takes damage or heals, and is reused through an
 * object pool. The caller runs Init first, then SetDamageText or SetHealText, then StartTween,
 * because the text setters read the rate that Init stores. Init places the label near the owner
 * with random jitter and resets what earlier tweens changed. StartTween records this label in a
 * static map as the newest one for its owner and flags the previous one. Each label rises and then
 * either fades or, if a newer label has appeared, flies off sideways. The end of either chain
 * clears isUsing so the pool can hand it out again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DamageLabel : MonoBehaviour , IObjectPoolElement
{
	public UILabel label;

	public UISprite effectSprite;

	public Piece owner;

	/// <summary>
	/// Stored by Init and read by both text setters to choose a colour tier.
	/// </summary>
	private float attributeRate;

	private Vector3 effectEndScale;

	private Vector3 labelEndScale;

	/// <summary>
	/// Set by a newer label for the same owner, through ownerNewLabel. The rise tweens check it
	/// when they finish and switch to the fly-off.
	/// </summary>
	private bool hasNewDamage;

	/// <summary>
	/// Starts true. It is cleared only at the end of the fade or the fly-off, which makes
	/// IsReUsable return true.
	/// </summary>
	private bool isUsing = true;

	/// <summary>
	/// Shared by every label: maps each piece to the label most recently started for it.
	/// </summary>
	private static Dictionary<Piece, DamageLabel> ownerNewLabel = new Dictionary<Piece, DamageLabel>();

	public void Init(Piece owner, float attributeRate)
	{
		this.owner = owner;
		this.attributeRate = attributeRate;

		hasNewDamage = false;

		// Alpha and scales are reset because FlyOffTween fades the panel to zero and halves the
		// scale, and FadeOutTween scales the root to zero.
		gameObject.GetComponent<UIPanel>().alpha = 1f;
		// Re-enabled because both text setters disable the sprite for ordinary hits, and a pooled
		// label would otherwise keep that state.
		effectSprite.enabled = true;

		// This is the effect's full size. InitScale captures it as effectEndScale and then shrinks
		// the sprite to zero so it can grow back.
		effectSprite.transform.localScale = new Vector3(61.5f, 65.5f, 1f);

		InitPosition();
		InitScale();
	}

	private void InitPosition()
	{
		Vector3 pos = owner.effectTr.transform.position;

		if (this.owner is Monster)
		{
			// For example, largeness 40 gives horizontal jitter of ±10 and vertical jitter of ±5.
			float width = owner.largeness / 4f;
			float height = owner.largeness / 8f;
			pos.x += Random.Range(-1f * width, width);
			pos.y += Random.Range(-1f * height, height);
		}
		else
		{
			pos.x += Random.Range(-5f, 5f);
			pos.y += Random.Range(-0.5f, 0.5f);
		}

		// Subtracting a value in -0.01..0.05 puts z between L7Tr's z minus 0.05 and plus 0.01.
		pos.z = owner.quest.L7Tr.position.z - Random.Range(-0.01f, 0.05f);

		transform.position = pos;
		label.transform.localPosition = new Vector3(0f, 0f, -0.0001f);
	}

	private void InitScale()
	{
		transform.localScale = Vector3.one;
		label.transform.localScale = Vector3.one;

		effectEndScale = effectSprite.transform.localScale;
		effectSprite.transform.localScale = Vector3.zero;
	}

	public void SetDamageText(string text, bool isMonster)
	{
		label.text = text;
		label.effectColor = new Color(0f, 0f, 0f);

		if (isMonster)
		{
			// A rate of 1.5 takes the special branch, 1.0 the second branch and 0.5 the last.
			if (attributeRate >= 1.21)
			{
				// 超有利
				label.color = new Color(1f, 1f, 0f);
				effectSprite.spriteName = "bg-atack_special";
				// Only the special branches here and in the non-monster case leave the effect
				// sprite enabled, so only they get the effect tweens later.
				effectSprite.gameObject.SetActive(true);
			}
			else if (attributeRate >= 0.81)
			{
				// 通常
				label.color = new Color(1f, 1f, 1f);
				effectSprite.enabled = false;
			}
			else
			{
				// 不利
				label.color = new Color(0.5019608f, 0.5019608f, 0.5019608f);
				effectSprite.enabled = false;
			}
		}
		else
		{
			if (attributeRate >= 1.21)
			{
				// 超有利
				label.color = new Color(0.9843137f, 0f, 0.023529412f);
				label.effectColor = new Color(0.14901961f, 0f, 0f);
				effectSprite.spriteName = "bg-damage_special";
				effectSprite.gameObject.SetActive(true);
			}
			else
			{
				// 通常
				label.color = new Color(0.93333334f, 0.16470589f, 0.16470589f);
				label.effectColor = new Color(0.34117648f, 0f, 0f);
				effectSprite.enabled = false;
			}
		}

		// The end scale depends on text length: "999" grows to 15, "1234" grows to 19.
		labelEndScale = text.Length <= 3
			? new Vector3(15f, 15f, 1f)
				: new Vector3(19f, 19f, 19f);
	}

	public void SetHealText(string text, bool isMonster)
	{
		label.text = text;
		label.effectColor = new Color(0f, 0.25882354f, 0.38039216f);

		// Heals have two tiers split at exactly 1, and the effect sprite stays hidden in both.
		if (attributeRate > 1f)
		{
			label.color = new Color(0f, 1f, 0.11764706f);
			effectSprite.enabled = false;
		}
		else
		{
			// 通常
			label.color = new Color(0.65882355f, 1f, 0.69803923f);
			effectSprite.enabled = false;
		}

		labelEndScale = text.Length <= 3
			? new Vector3(15f, 15f, 1f)
				: new Vector3(19f, 19f, 19f);
	}

	public void StartTween()
	{
		// Registering before the tween starts makes sure an older label for the same owner is
		// flagged before its own rise finishes.
		AddOwnerDamgeLabel();
		FirstTween();
	}

	private void FirstTween()
	{
		float moveY;
		if (owner is Monster)
		{
			// Monster labels rise 5 units and others rise 15, over 0.1s, while the label grows to
			// labelEndScale.
			moveY = 5f;
		}
		else
		{
			moveY = 15f;
		}

		Vector3 endPos = transform.localPosition + new Vector3(0f, moveY, 0f);
		TweenPosition _posTween = TweenPosition.Begin(gameObject, 0.1f, endPos);
		TweenScale _scaleTween = TweenScale.Begin(label.gameObject, 0.1f, labelEndScale);
		// With ignoreTimeScale false these tweens follow Time.timeScale, so a faster game speed
		// shortens them.
		_posTween.ignoreTimeScale = false;
		_scaleTween.ignoreTimeScale = false;

		_posTween.onFinished = delegate (UITweener _tween)
		{
			// A superseded label skips the second rise and flies off. Its effect goes straight to
			// its end size instead of overshooting first.
			if (hasNewDamage)
			{
				StartCoroutine(FlyOffTween());

				if (effectSprite.enabled)
				{
					ShowEffectTween();
				}
			}
			else
			{
				SecondTween();

				if (effectSprite.enabled)
				{
					PopupEffectTween();
				}
			}
		};
	}

	private void SecondTween()
	{
		// Rises 8 more units over 0.2s. A label superseded during this rise flies off; otherwise
		// it fades.
		Vector3 endPos = transform.localPosition + new Vector3(0f, 8f, 0f);
		TweenPosition posTween = TweenPosition.Begin(gameObject, 0.2f, endPos);
		posTween.ignoreTimeScale = false;

		posTween.onFinished = delegate (UITweener _tween)
		{
			if (hasNewDamage)
			{
				StartCoroutine(FlyOffTween());
			}
			else
			{
				FadeOutTween();
			}
		};
	}

	private void PopupEffectTween()
	{
		// Overshoots to 1.2 times the end scale in 0.1s, and ShowEffectTween then settles it back.
		TweenScale _effectScaleTween = TweenScale.Begin(effectSprite.gameObject, 0.1f, effectEndScale * 1.2f);
		_effectScaleTween.ignoreTimeScale = false;

		_effectScaleTween.onFinished = delegate (UITweener _t)
		{
			ShowEffectTween();
		};
	}

	private void ShowEffectTween()
	{
		TweenScale _effectScaleTween = TweenScale.Begin(effectSprite.gameObject, 0.1f, effectEndScale);
		_effectScaleTween.ignoreTimeScale = false;
	}

	private void FadeOutTween()
	{
		Vector3 labelEndPos = label.transform.localPosition + new Vector3(0f, 1f, 0f);
		TweenPosition labelPosTween = TweenPosition.Begin(label.gameObject, 0.05f, labelEndPos);
		// Scaling the root to zero hides the label and the effect together. Release is tied to the
		// label's position tween, which also lasts 0.05s.
		TweenScale scaleTween = TweenScale.Begin(gameObject, 0.05f, new Vector3(0f, 0f, 0f));
		labelPosTween.ignoreTimeScale = false;
		scaleTween.ignoreTimeScale = false;

		labelPosTween.onFinished = delegate (UITweener _tween)
		{
			isUsing = false;
		};
	}

	private IEnumerator FlyOffTween()
	{
		yield return new WaitForSeconds(0.05f);

		// Labels owned by a Unit drift left (-1); all others drift right.
		int _direction = (owner is Unit) ? -1 : 1;
		
		// Taken before the first leg, so the label finishes 5 below where the fly-off began, after
		// first rising 25.
		float _descentY = transform.localPosition.y - 5f;
		
		Vector3 _endPos1 = transform.localPosition + new Vector3(9f * _direction, 25f, 0f);
		TweenPosition _tweenPosition1 = TweenPosition.Begin(gameObject, 0.15f, _endPos1);
		TweenScale _tweenScale = TweenScale.Begin(gameObject, 0.1f, new Vector3(0.5f, 0.5f, 1f));
		TweenAlpha _tweenAlpha = TweenAlpha.Begin(gameObject, 0.35f, 0f);
		
		_tweenPosition1.ignoreTimeScale = false;
		_tweenScale.ignoreTimeScale = false;
		_tweenAlpha.ignoreTimeScale = false;
		
		_tweenPosition1.onFinished = delegate(UITweener _tween)
		{
			// The second leg moves another 9 sideways and down to _descentY over 0.15s, while the
			// 0.35s alpha fade started earlier continues.
			Vector3 _endPos2 = new Vector3(
				transform.localPosition.x + 9f * _direction, 
				_descentY, 
				transform.localPosition.z + 0.01f
				);
			
			TweenPosition _tweenPosition2 = TweenPosition.Begin(gameObject, 0.15f, _endPos2);
			_tweenPosition2.ignoreTimeScale = false;
			
			_tweenPosition2.onFinished = delegate(UITweener __tween)
			{
				isUsing = false;
			};
		};
	}

	private void AddOwnerDamgeLabel()
	{
		// An existing entry for this owner is flagged as superseded, then this label replaces it
		// as the newest.
		if (ownerNewLabel.ContainsKey(owner))
		{
			ownerNewLabel[owner].hasNewDamage = true;
		}

		ownerNewLabel[owner] = this;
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
		// Marked as in use before being returned, so the pool won't hand it out again until a
		// tween chain clears the flag.
		isUsing = true;
		return gameObject;
	}
}
