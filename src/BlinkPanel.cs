using UnityEngine;

public class BlinkPanel : MonoBehaviour
{
	public UIPanel panel;
	public float duration;
	public float hideSec;
	public float loopSec;
	public float currentSec;
	public bool hideFlag;
	public bool playing;

	TweenAlpha tween;
	void Awake ()
	{
		panel = GetComponent<UIPanel> ();
		duration = 0.1f;
		hideSec = 1.0f;
		loopSec = 1.5f;
		hideFlag = false;
		panel.alpha = 0;
	}

	void OnEnable ()
	{
		panel.alpha = 0.0f;
		playing = true;
	}

	void OnDisable ()
	{
		playing = false;
	}

	public void ShowAndStop ()
	{
		playing = false;
		// Before the first fade starts there is no tween to reset, so only the alpha is set.
		if (tween == null) {
			panel.alpha = 1.0f;
			return;
		}
		
		tween.Reset ();
		panel.alpha = 1.0f;
	}

	// Update is called once per frame
	void Update ()
	{
		if (!playing)
			return;
		currentSec += Time.deltaTime;
		// Wraps the timer into one cycle. With loopSec 1.5 and hideSec 1.0, the panel shows for
		// 1.0s and fades for 0.5s.
		currentSec %= loopSec;
		// hideFlag makes each fade start once per transition, not on every frame.
		if (hideSec <= currentSec) {
			if (!hideFlag) {
				hideFlag = true;
				// Fades to 0.01 rather than 0.
				tween = TweenAlpha.Begin (panel.gameObject, duration, 0.01f);			
			}
		} else {
			if (hideFlag) {
				hideFlag = false;
				tween = TweenAlpha.Begin (panel.gameObject, duration, 1.0f);			
			}
		}
	}
}
