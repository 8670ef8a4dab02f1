// NGUI stand-in: SpringPanel, springs an object's localPosition to a target on the real clock.
using UnityEngine;

public class SpringPanel : IgnoreTimeScale
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	protected virtual void Update()
	{
		float delta = UpdateRealTimeDelta();
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - (float)System.Math.Exp(-strength * delta));
		Vector3 left = target - after;
		bool done = left.x * left.x + left.y * left.y + left.z * left.z < 0.0001f;
		if (done) after = target;
		transform.localPosition = after;

		// A draggable panel's clip window stays where it is while its contents move.
		UIDraggablePanel drag = NGUITools.Existing<UIDraggablePanel>(gameObject);
		if (drag != null) drag.ShiftClip(after - before);

		if (done)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = NGUITools.Existing<SpringPanel>(go);
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
