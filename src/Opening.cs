/*
 * Plays the opening movie through an Android plugin object, then destroys its own GameObject.
 * StartMovie sets the static isShowing flag and starts two coroutines: PlayAndroid copies the
 * movie out of streaming assets, plays it and clears mp4, while PollingOpeningEnd waits for that
 * null before OpeningEnd records lastEndTime and clears isShowing.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;

public class Opening : MonoBehaviour
{
	private const string FILE_NAME = "opening.mp4";

	public bool skippable;
	public static float lastEndTime;
	public static bool isShowing;

	private AndroidJavaObject mp4;

	public void StartMovie(bool skippable = true)
	{
		this.skippable = skippable;
		isShowing = true;

		mp4 = new AndroidJavaObject("jp.co.beltedor.unity_plugins.Mp4");
		StartCoroutine("PlayAndroid");
		// Ending is driven by a wait that runs in parallel with playback until the play call returns.
		StartCoroutine("PollingOpeningEnd");
	}

	private void OpeningEnd()
	{
		UnityEngine.Debug.Log ("--- End Movie ---");
		SetLastEndTime ();

		UnityEngine.Object.Destroy (gameObject);
	}

	public IEnumerator PollingOpeningEnd()
	{
		while (mp4 != null) yield return null;
		OpeningEnd();
	}

	private void Press()
	{
		// Input is ignored only while the movie is showing and unskippable.
		if (isShowing && !skippable)
		{
			return;
		}
		OpeningEnd ();
	}

	private static void SetLastEndTime()
	{
		lastEndTime = Time.time;
		isShowing = false;
	}

	public IEnumerator PlayAndroid()
	{
		WWW www = new WWW(Path.Combine (Application.streamingAssetsPath, FILE_NAME));
		yield return www;

		var path = Path.Combine (Application.persistentDataPath, FILE_NAME);
		// The movie is written to persistent storage so the plugin receives a plain file path.
		File.WriteAllBytes (path, www.bytes);
		var result = mp4.Call<bool> ("play", path);
		mp4.Dispose();
		mp4 = null;
		// A false result from the plugin falls back to iPhoneUtils.PlayMovie with the bare file
		// name.
		if (!result)
		{
			iPhoneUtils.PlayMovie(FILE_NAME, Color.black, iPhoneMovieControlMode.CancelOnTouch);
		}
	}
}
