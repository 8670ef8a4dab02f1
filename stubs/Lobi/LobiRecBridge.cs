// SDK stand-in: Lobi's screen recording; recording is unsupported here, so nothing is captured and calls are logged.
using UnityEngine;

namespace Kayac.Lobi.SDK
{
	public static class LobiRecBridge
	{
		/// <summary>
		/// IsSupported always gives false in this stub, whereas the Lobi SDK reports whether the
		/// device can record. HasMovie, IsCapturing and IsPaused also always give false here.
		/// </summary>
		public static bool IsSupported()
		{
			return false;
		}

		public static bool HasMovie()
		{
			return false;
		}

		public static bool IsCapturing()
		{
			return false;
		}

		public static bool IsPaused()
		{
			return false;
		}

		public static void StartCapturing()
		{
			Log("StartCapturing");
		}

		public static void StopCapturing()
		{
			Log("StopCapturing");
		}

		public static void PauseCapturing()
		{
			Log("PauseCapturing");
		}

		public static void ResumeCapturing()
		{
			Log("ResumeCapturing");
		}

		public static void SetCapturePerFrame(int _frames)
		{
			Log("SetCapturePerFrame");
		}

		public static void SetGameSoundVolume(float _volume)
		{
			Log("SetGameSoundVolume");
		}

		public static void SetMicEnable(bool _enabled)
		{
			Log("SetMicEnable");
		}

		public static void SetMicVolume(float _volume)
		{
			Log("SetMicVolume");
		}

		public static void PresentLobiPlay()
		{
			Log("PresentLobiPlay");
		}

		public static void PresentLobiPost(string _title, string _description, long _score, string _category, string _metaJson)
		{
			Log("PresentLobiPost");
		}

		static void Log(string _call)
		{
			Debug.Log("LobiRecBridge." + _call + ": recording unsupported here");
		}
	}
}
