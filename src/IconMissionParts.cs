/*
 * Toggles a mission notice badge from the cached user document and checks it again after each
 * required document update; a click opens the missions page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IconMissionParts : PagePartsBase {

	public GameObject noticeGo;

	public override void OnLoadOption ()
	{
		var cache = common.cache.Get ("user");
		// Only the exact string 1 shows the badge; a missing field reads as empty and hides it.
		if (cache.s ("mission_recievable_status", string.Empty) == "1") {
			noticeGo.SetActive (true);
		} else {
			noticeGo.SetActive (false);
		}

	}

	public override IEnumerator OnRequireDocumentUpdated (string _transactionId, string _key)
	{
		OnLoadOption();
		yield return true;
	}

	private void OnClick(){
		SingletonAppMonoBehaviour<Common>.instance.ShowPage("name=Missions&base=Common/Pages/Mission&method=Stack");
	}

}
