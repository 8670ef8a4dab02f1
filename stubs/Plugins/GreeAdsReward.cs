// SDK stand-in: the GREE Ads Reward SDK; calls are logged and do nothing, offerwalls and campaigns never open.
using UnityEngine;

/// <summary>
/// Named only as a parameter type; no value is used.
/// </summary>
public enum CampaignType
{
}

public static class GreeAdsReward
{
	public static void setAppInfo(string _appId, string _siteKey, bool _debug)
	{
		Debug.Log("GreeAdsReward.setAppInfo: no ad SDK here");
	}

	public static void sendAction(string _campaignId, string _advertisement, string _urlScheme)
	{
		Debug.Log("GreeAdsReward.sendAction: no ad SDK here");
	}

	public static void showCampaign(int _mediaId, string _identifier, int _campaignId)
	{
		Debug.Log("GreeAdsReward.showCampaign: no ad SDK here");
	}

	public static void showInterstitial(int _mediaId, string _identifier, CampaignType _campaignType, string _listener)
	{
		Debug.Log("GreeAdsReward.showInterstitial: no ad SDK here");
	}

	public static void showOfferwall(int _mediaId, string _identifier)
	{
		Debug.Log("GreeAdsReward.showOfferwall: no ad SDK here");
	}
}
