/*
 * Shows the cached count of pending presents on a badge, refreshed after document updates; a click
 * opens the presents page.
 */
using UnityEngine;
using System.Collections;

public class IconPresentParts : PagePartsBase {

	public GameObject noticeGo;
	public UILabel countLabel;

	public override void OnLoadOption ()
	{
		var userPresents = common.cache.Get ("user_presents");
		var count = userPresents.docList.Count;

		if (count > 0) {
			gameObject.SetActive(true);
			// The count is capped at 99, so 150 presents show as 99.
			count = count <=99 ? count : 99;
			countLabel.text = string.Format ("{0}", count);
			noticeGo.SetActive(true);
		} else {
			// At zero only the badge is hidden; the icon keeps its current active state.
			noticeGo.SetActive(false);
		}
	}

	public override IEnumerator OnRequireDocumentUpdated (string _transactionId, string _key)
	{
		OnLoadOption();
		yield return true;
	}

	private void OnClick(){
		var _page = new PageMessage("name=UserPresents&method=Stack");
		common.ShowPage(_page);
	}

}
