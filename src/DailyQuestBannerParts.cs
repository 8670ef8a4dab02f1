/*
 * Loads the "common/daily-N" asset bundle for today's weekday, polling every 0.1 s, and puts its
 * texture on the child UITexture unless this part was destroyed during the wait. BannerClick
 * stacks the DailyQuestSelect page and plays a sound.
 */
using UnityEngine;
using System.Collections;

public class DailyQuestBannerParts : PagePartsBase {
	
	public override IEnumerator OnPrepare () {
		// DayOfWeek casts to 0 for Sunday through 6 for Saturday, e.g. Wednesday gives
		// "common/daily-3".
		string wday = ((int)Common.Now.DayOfWeek).ToString("d");
		string name = string.Format("common/daily-{0}", wday);
		AssetResources.instance.LoadAssetBundleByName(name);
		while (!AssetResources.instance.IsRequestDone(name)) {
			yield return new WaitForSeconds(0.1f);
		}
		
		if(hasBeenDestroyed) {
			yield break;
		}
		
		GetComponentInChildren<UITexture>().mainTexture = AssetResources.instance.GetContents<Texture>(name, string.Empty);
	}
	
	void BannerClick () {
		Common.instance.ShowPage("name=DailyQuestSelect&method=Stack");
		Common.instance.audioManager.PlaySE("sound/S-1");
	}
}
