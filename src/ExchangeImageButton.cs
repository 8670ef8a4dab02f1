/*
 * Drives a medal-exchange button from its item document. Init enables or disables the button and
 * sets its label by comparing the item's price or p_price with the cached user's medal balances
 * and the cached list of exchanged ids. Click opens a yes/no confirmation that carries the
 * exchange path for the item. The confirmation's callback calls UpdateAllExchangeButtonDisplay,
 * which re-runs that check on every exchange button and unit list row under the page root so they
 * all show the new state.
 */
using UnityEngine;
using System;

public class ExchangeImageButton : CommonImageButton
{
	private GameObject labelObject { get { return SingletonAppMonoBehaviour<Common>.instance.whiteLabelPrefab; } }
	private GameObject textureObject { get { return SingletonAppMonoBehaviour<Common>.instance.commonTexturePrefab; } }

	public override void Init()
	{
		var user = SingletonAppMonoBehaviour<Common>.instance.cache.Get("user");

		// Example: a price of 500 with a medal balance of 300 disables the button and shows the
		// short-of-medals label. A user record without a medal key leaves the button enabled.
		if (0 < document.i("price")) {
			if (user.has("medal") == true && document.i("price") > user.l("medal")) {
				gameObject.GetComponent<UIImageButton>().isEnabled = false;
				label.text = Localization.instance.Get("COMMON_BTN_SHORT_MEDAL");
			}
			else {
				gameObject.GetComponent<UIImageButton>().isEnabled = true;
				label.text = Localization.instance.Get("COMMON_BTN_EXCHANGE");
			}
		}

		// The already-exchanged test comes before the balance test, so an exchanged item stays
		// disabled whatever the balance. When price and p_price are both positive, this block runs
		// second and its state is the one that remains. When neither is positive, Init leaves the
		// button untouched.
		if (0 < document.i("p_price")) {
			if (SingletonAppMonoBehaviour<Common>.instance.cache.Get("exchanged_item_ids").strs().Contains(document.s("id")) == true) {
				gameObject.GetComponent<UIImageButton>().isEnabled = false;
				label.text = Localization.instance.Get("COMMON_BTN_EXCHANGED");
			}
			else if (user.has("medal") == true && document.i("p_price") > user.l("p_medal")) {
				gameObject.GetComponent<UIImageButton>().isEnabled = false;
				label.text = Localization.instance.Get("COMMON_BTN_EXCHANGE");
			}
			else {
				gameObject.GetComponent<UIImageButton>().isEnabled = true;
				label.text = Localization.instance.Get("COMMON_BTN_EXCHANGE");
			}
		}

		return;
	}

	public static void UpdateAllExchangeButtonDisplay()
	{
		// Passing true includes inactive children, so hidden buttons and rows are refreshed too.
		foreach (var button in SingletonAppMonoBehaviour<Common>.instance.pageBaseTr.GetComponentsInChildren<ExchangeImageButton>(true)) {
			button.Init();
		}

		foreach (var row in SingletonAppMonoBehaviour<Common>.instance.pageBaseTr.GetComponentsInChildren<UnitListRow>(true)) {
			row.UpdateExchangeButtonDisplay();
		}
	}

	public override void Click()
	{
		// Without an id there is no exchange path to send, so the click is ignored.
		if(!document.has("id")) {
			return;
		}
		
		if (0 < document.i("price")) {
			
			// N0 formats the balance with group separators and no decimals for the confirmation
			// message.
			var medal_amount = SingletonAppMonoBehaviour<Common>.instance.cache.Get("user").l("medal").ToString("N0");
			
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowYesNoModal(Localization.instance.Get("COMMON_TITLE_CONFIRM"), String.Format(Localization.instance.Get("C_EXCHANGEIMAGEBUTTON_INFO_EXCHANGE_MEDAL_CONF"), document.i("price").ToString(), document.s("name"), medal_amount), "/medal_items/exchange?id=" + document.s("id"), (JSONObject json) => {
				UpdateAllExchangeButtonDisplay();
			}, null);
		}
		
		if (0 < document.i("p_price")) {
			
			var medal_amount = SingletonAppMonoBehaviour<Common>.instance.cache.Get("user").l("p_medal").ToString("N0");
			
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowYesNoModal(Localization.instance.Get("COMMON_TITLE_CONFIRM"),  String.Format(Localization.instance.Get("C_EXCHANGEIMAGEBUTTON_INFO_EXCHANGE_P_MEDAL_CONF"), document.i("p_price").ToString(), document.s("name"), medal_amount), "/medal_items/exchange?id=" + document.s("id"), (JSONObject json) => {
				UpdateAllExchangeButtonDisplay();
			}, null);
		}
		
	}
}
