/*
 * Switches Time.timeScale between 1 and 2.5 and keeps the button sprite in step. currentTimeScale
 * remembers the chosen speed so ReturnCurrentTimeScale can restore it after timeScale has been
 * changed elsewhere.
 */
using UnityEngine;

public class FastButton : MonoBehaviour
{
	public enum EventType
	{
		Press,
		Release,
		DoubleClick
	}

	private const float DOUBLE_CLICK_INTERVAL = 0.35f;

	public const float FAST_TIME_SCALE = 2.5f;

	public const float NORMAL_TIME_SCALE = 1f;

	public bool isLocked;

	public UISprite sprite;

	private float changeToNormalTime;

	private float currentTimeScale = NORMAL_TIME_SCALE;


	public void ChangeSpeedToNormal()
	{
		// A timeScale of zero, which means paused, is left alone; only the remembered speed
		// changes.
		if (Time.timeScale != 0)
		{
			Time.timeScale = NORMAL_TIME_SCALE;
		}
		currentTimeScale = NORMAL_TIME_SCALE;

		if (isLocked)
		{
			// Recording the unlock time makes LockFastMode ignore the rest of the same double
			// click.
			changeToNormalTime = Time.realtimeSinceStartup;
			isLocked = false;
		}
		UpdateButtonImage();
	}

	public void ChangeSpeedToFast()
	{
		Time.timeScale = FAST_TIME_SCALE;
		currentTimeScale = FAST_TIME_SCALE;
		UpdateButtonImage();
	}

	public void ReturnCurrentTimeScale()
	{
		Time.timeScale = currentTimeScale;
		UpdateButtonImage();
	}

	private void LockFastMode()
	{
		// Refuses to lock within 0.35s of an unlock, so one double click cannot unlock and relock.
		if ((Time.realtimeSinceStartup - changeToNormalTime) < DOUBLE_CLICK_INTERVAL)
		{
			return;
		}

		Time.timeScale = FAST_TIME_SCALE;
		currentTimeScale = FAST_TIME_SCALE;
		isLocked = true;
		UpdateButtonImage();
	}

	private void UpdateButtonImage()
	{
		if (currentTimeScale == FAST_TIME_SCALE)
		{
			sprite.spriteName = "btn-dash_lock";
		}
		else
		{
			sprite.spriteName = "btn-dash";
		}
	}
}
