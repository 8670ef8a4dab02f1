// NGUI stand-in: TweenAlpha, tweens the alpha of the object's UIPanel, or else of its (child) widget.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	bool mCached = false;
	UIPanel mPanel;
	UIWidget mWidget;
	float mAlpha = 1f;

	public float alpha
	{
		get
		{
			Cache();
			if (mPanel != null) return mPanel.alpha;
			if (mWidget != null) return mWidget.alpha;
			return mAlpha;
		}
		set
		{
			Cache();
			if (mPanel != null) mPanel.alpha = value;
			else if (mWidget != null) mWidget.alpha = value;
			else mAlpha = value;
		}
	}

	void Cache()
	{
		if (mCached) return;
		mCached = true;
		mPanel = NGUITools.Existing<UIPanel>(gameObject);
		if (mPanel != null) return;
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		if (widgets.Length > 0) mWidget = widgets[0];
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = from + (to - from) * factor;
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		// Unlike NGUI, which applies the end value at once, zero duration here waits for the next
		// Update.
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		return comp;
	}
}
