/*
 * Holds one shared instance that wraps Android ad SDK calls. Init sets up AppDriver, GreeAdsReward
 * and Metaps, and the Show and Send methods call into those SDKs, passing UserInfo.Instance.UUID
 * as the user ID where one is needed.
 */
using UnityEngine;

public class BoostPromoter
{
	private BoostPromoter ()
	{
	}

	/// <summary>
	/// Created when the class initialises; the private constructor leaves GetInstance as the only
	/// way to reach it.
	/// </summary>
	private static BoostPromoter _instance = new BoostPromoter ();

	public static BoostPromoter GetInstance ()
	{
		return _instance;
	}

	public void Init ()
	{
		// Builds a Java-side option object through JNI and sets its mode field before it is passed
		// to setup.
		AndroidJavaObject option = new AndroidJavaObject ("net.adways.appdriver.sdk.ADAServiceOption");
		option.Set<int> ("mode", AppDriver.Android.AppDriverTracker.MODE_REWORD);
		AppDriver.Android.AppDriverTracker.setup (0, "YOUR_APPDRIVER_SITE_KEY", option);
		
		GreeAdsReward.setAppInfo ("YOUR_GREE_APP_ID", "YOUR_GREE_SITE_KEY", false);
		
		MetapsPluginAndroid.Initialize ("YOUR_METAPS_APP_ID", false, MetapsPluginAndroid.SdkModeProduction ());
	}

	public void ShowGreeOfferwall ()
	{
		GreeAdsReward.showOfferwall (1303, UserInfo.Instance.UUID);
	}

	public void ShowGreeInterstitial (CampaignType campaignType, string listener)
	{
		GreeAdsReward.showInterstitial (1098, UserInfo.Instance.UUID, campaignType, listener);
	}

	public void SendGreeAction (string campaignID, string advertisement)
	{
		GreeAdsReward.sendAction (campaignID, advertisement, "appmercstoria://");
	}

	public void ShowGreeCampaign (int mediaID, int campaignID)
	{
		GreeAdsReward.showCampaign (mediaID, UserInfo.Instance.UUID, campaignID);
	}

	public void ShowAppDriverOfferwall ()
	{		
		AppDriver.Android.AppDriverTracker.openOfferWall (3180, UserInfo.Instance.UUID);		
	}

	public void ShowMetapsOfferwall ()
	{				
		MetapsPluginAndroid.LaunchOfferWall (UserInfo.Instance.UUID, string.Empty);		
	}
}
