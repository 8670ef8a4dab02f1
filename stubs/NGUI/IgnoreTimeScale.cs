// NGUI stand-in: IgnoreTimeScale, base of components that can run on the real clock.
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
	float mTimeStart = 0f;
	float mTimeDelta = 0f;
	bool mTimeStarted = false;

	public float realTimeDelta { get { return mTimeDelta; } }

	protected virtual void OnEnable()
	{
		mTimeStarted = true;
		mTimeDelta = 0f;
		mTimeStart = Time.realtimeSinceStartup;
	}

	/// <summary>Real seconds since the previous call (or since enabling); 0 the first time.</summary>
	protected float UpdateRealTimeDelta()
	{
		float time = Time.realtimeSinceStartup;
		mTimeDelta = mTimeStarted ? Mathf.Max(0f, time - mTimeStart) : 0f;
		mTimeStarted = true;
		mTimeStart = time;
		return mTimeDelta;
	}
}
