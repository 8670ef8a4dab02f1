/*
 * Totals the values of arriving drop icons and counts the label up toward that total. Each arrival
 * adds to value, and Update raises displayedValue a step per frame until it catches up. In guild
 * battles the label shows "-" and no counting runs. Arrivals spawn a pooled effect at most once
 * per 0.2s.
 */
using UnityEngine;
using System.Collections;

public class DroppedIconPanel : MonoBehaviour
{
	private const int INT_SECRET_KEY = 113;

	public UILabel label;

	public EncryptInt value = (EncryptInt) 0;

	public EncryptInt displayedValue = (EncryptInt)0;

	public GameObject effectPrefab;

	private TweenScale tween;

	private bool tweening;

	private bool isGuildBattle;

	private void Awake()
	{
		label = transform.Find("Label").GetComponent<UILabel>();
	}

	private void Update()
	{
		if (isGuildBattle)
		{
			return;
		}

		if ((int)value <= (int)displayedValue)
		{
			return;
		}

		// Each frame closes a tenth of the gap, but at least 1. A gap of 1000 steps by 100, then
		// 90, then 81.
		displayedValue = (EncryptInt)((int)displayedValue + Mathf.Max(1, ((int)value - (int)displayedValue) / 10));
		label.text = displayedValue.ToString("N0");
	}

	public void InitPanel(bool _isGuildBattle)
	{
		isGuildBattle = _isGuildBattle;
		if (isGuildBattle)
		{
			label.text = "-";
		}
	}

	public void AddDroppedIcon(DroppedIcon icon)
	{
		value = (EncryptInt)((int)value + (int)icon.value);

		// While the flag is set, extra arrivals still add their value but spawn no effect.
		// WaitAndOffFlag clears the flag after 0.2s.
		if (tweening)
		{
			return;
		}
		tweening = true;

		ObjectPool.Get(effectPrefab, transform, delegate()
			{
				// Builds a new effect beside the label that destroys itself after 0.8s.
				GameObject _effect = (GameObject)Instantiate(effectPrefab);
				_effect.transform.parent = transform;
				_effect.transform.localPosition = label.transform.localPosition + new Vector3(-10f, 0f, 0f);
				EffectBase _effectBase = _effect.AddComponent<EffectBase>();
				_effectBase.pd = _effect.GetComponentsInChildren<IcoParticleSystem>();
				_effectBase.autoDestroySec = 0.8f;
				return _effectBase;
			}
		);

		StartCoroutine("WaitAndOffFlag");
	}

	private IEnumerator WaitAndOffFlag()
	{
		yield return new WaitForSeconds(0.2f);
		tweening = false;
	}
}
