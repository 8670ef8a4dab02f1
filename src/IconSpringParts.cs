/*
 * Shows a login-bonus notice once the server time reaches the user's receivable time, checking
 * again after document updates; a click opens the login bonus page.
 */
using UnityEngine;
using System.Collections;

public class IconSpringParts : PagePartsBase {
	
	public GameObject noticeGo;
	public long loginBonusReceivableSec;
	
	public override void OnLoadOption ()
	{
		var userDocument = common.cache.Get ("user");
		// A missing value reads as 0, which shows the notice whenever the server time is not
		// negative.
		loginBonusReceivableSec = userDocument.l ("login_bonus_receivable_sec", 0);

		if (loginBonusReceivableSec <= Common.GetServerTime ()) {
						noticeGo.SetActive (true);
				} else {
						noticeGo.SetActive (false);
				}
	}
	public override IEnumerator OnRequireDocumentUpdated(string _transactionId, string _key)
	{
		OnLoadOption();
		yield return true;
	}

	void OnClick(){
		SingletonAppMonoBehaviour<Common>.
		instance.ShowPage("name=LoginBonus&base=Common/Pages/LoginBonus&method=Stack");
	}
}
