// NGUI stand-in: TweenRotation, tweens the object's localRotation.
using UnityEngine;

public class TweenRotation : UITweener
{
	/// <summary>
	/// Quaternions here; NGUI stores Euler-angle Vector3s.
	/// </summary>
	public Quaternion from = Quaternion.identity;
	public Quaternion to = Quaternion.identity;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Slerp(from, to, factor);
	}

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = UITweener.Begin<TweenRotation>(go, duration);
		comp.from = comp.transform.localRotation;
		comp.to = rot;
		return comp;
	}
}
