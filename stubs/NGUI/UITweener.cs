// NGUI stand-in: UITweener, base of the tweens; a value moves over `duration` and the finish callbacks run.
using UnityEngine;

public abstract class UITweener : IgnoreTimeScale
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
	}

	public delegate void OnFinished(UITweener tween);

	/// <summary>Runs once when the tween finishes, then is cleared (the callback may set a new one).</summary>
	public OnFinished onFinished;
	public Method method = Method.Linear;
	public bool ignoreTimeScale = true;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	float mFactor = 0f;
	float mDirection = 1f;

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? UpdateRealTimeDelta() : Time.deltaTime;
		if (duration > 0f) mFactor += mDirection * delta / duration;
		else mFactor = mDirection > 0f ? 1f : 0f;

		bool finished = mDirection > 0f ? mFactor >= 1f : mFactor <= 0f;
		mFactor = Mathf.Clamp01(mFactor);
		Sample(mFactor, finished);
		if (!finished) return;

		enabled = false;
		OnFinished callback = onFinished;
		onFinished = null;
		if (callback != null) callback(this);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	void Sample(float factor, bool isFinished)
	{
		float val = factor;
		if (method == Method.EaseIn) val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - factor));
		else if (method == Method.EaseOut) val = Mathf.Sin(0.5f * Mathf.PI * factor);
		OnUpdate(val, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	/// <summary>Back to the start of the current direction.</summary>
	public void Reset()
	{
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>Jumps to the given point (0..1) of the run.</summary>
	public void Reset(float factor)
	{
		mFactor = Mathf.Clamp01(factor);
		Sample(mFactor, false);
	}

	/// <summary>Gets or adds the tween on the object and starts it forward from the beginning.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = NGUITools.Existing<T>(go);
		if (comp == null) comp = go.AddComponent<T>();
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.duration = duration;
		comp.enabled = true;
		return comp;
	}
}
