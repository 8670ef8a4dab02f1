// SDK stand-in: the AppDriver ad tracking SDK; calls are logged and do nothing, the offerwall never opens.
using UnityEngine;

namespace AppDriver.Android
{
	public static class AppDriverTracker
	{
		public const int MODE_REWORD = 1;

		public static void setup(int _siteId, string _siteKey, AndroidJavaObject _option)
		{
			Debug.Log("AppDriverTracker.setup: no ad SDK here");
		}

		public static void openOfferWall(int _mediaId, string _identifier)
		{
			Debug.Log("AppDriverTracker.openOfferWall: no ad SDK here");
		}
	}
}
