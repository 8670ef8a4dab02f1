// SDK stand-in: the Metaps offerwall SDK; calls are logged and do nothing, it never finishes initializing.
using UnityEngine;

public static class MetapsPluginAndroid
{
	public static int SdkModeProduction()
	{
		return 0;
	}

	public static void Initialize(string _appId, bool _debug, int _sdkMode)
	{
		Debug.Log("MetapsPluginAndroid.Initialize: no ad SDK here");
	}

	public static bool IsInitializationFinished()
	{
		return false;
	}

	public static void LaunchOfferWall(string _userId, string _scenario)
	{
		Debug.Log("MetapsPluginAndroid.LaunchOfferWall: no ad SDK here");
	}
}
