/*
 * Makes the player pick an age bracket and then limits which buy buttons can be used. When the
 * part loads, it first checks PlayerPrefs for a stored purchase. If one is there, it sends that
 * purchase through the server purchase flow with touch disabled, and only then opens the age
 * modal. The modal's callback saves the chosen limit. For two specific age buttons it also asks
 * for consent. A yes enables only the buy buttons that the limit still covers, and a no disables
 * every buy button. UpdateContents reruns whenever a required document is updated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AgeConfirmOpenParts : PagePartsBase
{
	public GameObject selectModalPrefab;

	private int limit;
	private int monthlyCoin;
	private bool isUserAllowed;

	public override void OnLoad()
	{
		if(PlayerPrefs.GetString("ProductId") != string.Empty)
		{
			Document doc = new Document();
			doc.AddField("sku", PlayerPrefs.GetString("ProductId"));
			doc.AddField("orderId", PlayerPrefs.GetString("OrderId"));
			doc.AddField("purchaseTime", PlayerPrefs.GetString("PurchaseTime"));
			doc.AddField("originalJson", PlayerPrefs.GetString("SignedData"));
			doc.AddField("signature", PlayerPrefs.GetString("Signature"));

			common.TouchDisable();

			PurchaseButtonParts.ProceedServerPurchaseFlow(doc, delegate
			{
				common.TouchEnable();
				OpenAgeConfirm();
			});

		}
		else
		{
			OpenAgeConfirm();
		}
	}

	public void OpenAgeConfirm()
	{
		// Consent is reset on every opening, so an earlier yes is never reused for a new choice.
		isUserAllowed = false;

		GameObject go = common.InstantiateByRatio(selectModalPrefab) as GameObject;
		go.transform.parent = common.selectModal.transform.parent;
		Vector3 localPosition = go.transform.localPosition;
		localPosition.z = 0f;
		go.transform.localPosition = localPosition;
		go.name = "AgeSelectModal";

		SelectModal selectModal = go.GetComponent<SelectModal>();

		Document doc = option.doc("SelectModal");

		selectModal.Init(doc, delegate(Document _doc) {
			if (_doc.has("limit")) {
				limit = _doc.i("limit");
				// Only these two buttons ask for consent. Any other choice still stores its limit,
				// but consent stays false, so a later UpdateContents run with a positive limit
				// disables every buy button.
				if (_doc.s("name") == "AgeButton_16" || _doc.s("name") == "AgeButton_19") {
					SingletonAppMonoBehaviour<Common>.instance.modal.ShowYesNoModal(
						Localization.instance.Get("C_AGECONFIRMOPENPARTS_TITLE_OPEN_AGE_CONF"),
						Localization.instance.Get("C_AGECONFIRMOPENPARTS_INFO_OPEN_AGE_CONF"),
						delegate {
							isUserAllowed = true;
							StartCoroutine(UpdateContents());
						},
						delegate {
							isUserAllowed = false;
							StartCoroutine(DisableAllButton());
							SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
								Localization.instance.Get("C_AGECONFIRMOPENPARTS_TITLE_OPEN_AGE_CONF"),
								Localization.instance.Get("C_AGECONFIRMOPENPARTS_INFO_OPEN_AGE_NO_CONF"),
								null);
						});
				}
			}
			// The modal is closed and the limit saved whatever was chosen. If the chosen document
			// has no "limit", the field's previous value is saved, which is 0 until a limit has
			// been read.
			selectModal.Hide();
			Destroy(selectModal.gameObject);
			PlayerPrefs.SetInt("SELECTED_AGE_LIMIT", this.limit);
			PlayerPrefs.Save();
		});


		selectModal.Show();
	}

	public override IEnumerator OnRequireDocumentUpdated(string _transactionId, string _key)
	{
		StartCoroutine(UpdateContents());

		yield return true;
	}

	private IEnumerator UpdateContents()
	{
		// A limit of 0 or below leaves every button as it is.
		if(0 < limit)
		{
			string yyyymm = common.cache.Get("user_coin").s("last_purchased_yyyymm");
			monthlyCoin = 0;

			// Spending counts only when the last purchase falls in the current month; otherwise
			// this month's total is treated as 0.
			if (yyyymm == Common.Now.ToString("yyyyMM"))
			{
				monthlyCoin = common.cache.Get("user_coin").i("monthly_amount");
			}

			foreach (PagePartsBase _parts in page.pagePartsList)
			{
				if(_parts is ListParts)
				{
					ListParts _list = (ListParts) _parts;
					foreach(ListRowBase _row in _list.rows)
					{
						// Rows build their widgets later, so the loop polls every 0.1 seconds of
						// unscaled time until they exist.
						while(_row.widgetGoArr == null)
						{
							yield return StartCoroutine(WaitForSecondsIgnoreTimeScale(0.1f));
						}

						GameObject _go = _row.widgetGoArr["buy_button"];
						UIImageButton _button = _go.GetComponentInChildren<UIImageButton>();

						if(_button != null)
						{
							// For example, a price of 500 with 1200 already spent against a limit
							// of 1500 gives 1700, so the button is disabled.
							if(_row.document.i("price", 0) + monthlyCoin <= limit && isUserAllowed)
							{
								_button.isEnabled = true;
							}
							else
							{
								_button.isEnabled = false;
							}
						}
					}
				}
			}
		}

		yield break;
	}

	public IEnumerator DisableAllButton()
	{
		foreach (PagePartsBase _parts in page.pagePartsList)
		{
			if(_parts is ListParts)
			{
				ListParts _list = (ListParts) _parts;
				foreach(ListRowBase _row in _list.rows)
				{
					while(_row.widgetGoArr == null)
					{
						yield return StartCoroutine(WaitForSecondsIgnoreTimeScale(0.1f));
					}

					GameObject _go = _row.widgetGoArr["buy_button"];
					UIImageButton _button = _go.GetComponentInChildren<UIImageButton>();

					_button.isEnabled = false;
				}
			}
		}
		// isUserAllowed is false on this path, so the rerun keeps every button disabled whenever
		// the limit is positive.
		StartCoroutine(UpdateContents());
	}
}
