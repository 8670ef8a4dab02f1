/*
 * Shows a notice badge when the newest cached info entry has an id above the last-read id stored
 * in player preferences. It checks again whenever a required document updates.
 */
using UnityEngine;
using System;
using System.Collections;

public class IconInfoParts : PagePartsBase {
	
	public GameObject noticeGo;
	public long loginBonusReceivableSec;

	public override void OnLoadOption ()
	{
		var infos = common.cache.Get ("infos");
		if (infos.Count <= 0) {
			noticeGo.SetActive (false);
		} else {
			// Without a most_recently_info entry, the badge keeps whatever state it already had.
			if (!common.cache.Has ("most_recently_info"))
				return;
			
			var mostRecentlyInfo = common.cache.Get ("most_recently_info");
			var id = mostRecentlyInfo.i ("id", 0);

			// GetInt returns 0 when the key was never saved, so any positive id counts as unread.
			var info_last_read_id = PlayerPrefs.GetInt ("info_last_read_id");

			if (info_last_read_id < id) {
				noticeGo.SetActive (true);
			} else {
				noticeGo.SetActive (false);
			}
		}
	}
	public override void OnLoad(){}
	public override IEnumerator OnRequireDocumentUpdated(string _transactionId, string _key)
	{
		OnLoadOption();
		yield return true;
	}

	void OnClick(){
		var _page = new PageMessage("name=Infos&base=Common/Pages/Infos&method=Stack&overlayModal=show");
		common.ShowPage(_page);
	}
}
