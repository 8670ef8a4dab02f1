/*
 * Shows one owned item and acts on its use button. UpdateContents fills the labels, the button
 * state and the icon from the row's document. When no_item is set, it also turns the row into a
 * centered message. UseClick chooses an action from the item's code. A boost item opens a unit
 * picker filtered by rarity and confirms use on the chosen unit. A ticket confirms and runs a
 * gacha, and a powerup_item opens an exchange modal. A bgm item opens the list's BGM modal. Any
 * other item is sent to the use or detach endpoint, and the BGM is reloaded when the response asks
 * for it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
public class UserItemsListRow :
	ListRowBase
{
	/// <summary>
	/// 名前を表示するラベル
	/// </summary>
	[SerializeField] public UILabel nameLabel;

	/// <summary>
	/// 説明を表示するラベル
	/// </summary>
	[SerializeField] public UILabel messageLabel;

	/// <summary>
	/// アイテムの個数を表示するラベル
	/// </summary>
	[SerializeField] public UILabel countLabel;
	[SerializeField] public UILabel countTitleLabel;

	/// <summary>
	/// アイテムのアイコンを表示するテクスチャ
	/// </summary>
	[SerializeField] public UITexture iconTexture;

	public UIImageButton useButton;
	public UISprite bgSprite;

	/// <summary>
	/// 行に配置されるコンテンツを初期化する
	/// </summary>
	public override void UpdateContents()
	{

		if (document.has("no_item") && document.b("no_item")) {
			NoItems();
		}

		nameLabel.text = document.s("name");

		if (document.has("description")) {
			messageLabel.text = document.s("description");
		} else {
			// With no description the message label is hidden rather than keeping older text.
			messageLabel.gameObject.SetActive(false);
		}

		countLabel.gameObject.SetActive(true);
		countLabel.text = document.s("count_label");
		countTitleLabel.text = document.s("count_title_label");
		// The button is enabled only while stock_count is above zero.
		if (document.l("stock_count") > 0) {
			useButton.isEnabled = true;
		} else {
			useButton.isEnabled = false;
		}
		useButton.transform.Find("Label").GetComponent<UILabel>().text = document.s("btn_label", Localization.instance.Get("USERITEMLISTROW_BTN_USE"));
		// Rows flagged hide_button lose the button entirely, and UseClick also ignores them.
		if ( document.has("hide_button") && document.b("hide_button") )
		{
			useButton.gameObject.SetActive(false);
		}
		// A powerup item stays disabled while its stock is below the count in "upper". For
		// example, stock 3 against an upper count of 5 disables the button even though stock is
		// positive.
		if(document.s("code") == "powerup_item" && document.i("stock_count") < document.doc("upper").i("count"))
		{
			useButton.isEnabled = false;
		}

		string _assetName = document.s("asset_name");
		// The icon loads asynchronously through a coroutine started on Common.instance.
		Common.instance.StartCoroutine(this.SetTexture(_assetName, iconTexture));

	}


	/// <summary>
	/// Turns the row into a single centered message. It hides the name, count, button and icon,
	/// centers the description horizontally, sets the grid's local y to 5 and stretches the
	/// background sprite to height 350.
	/// </summary>
	private void NoItems()
	{
		nameLabel.gameObject.SetActive(false);
		countLabel.gameObject.SetActive(false);
		useButton.gameObject.SetActive(false);
		iconTexture.gameObject.SetActive(false);
		messageLabel.text = document.s("description");
		messageLabel.pivot = UIWidget.Pivot.Center;
		messageLabel.transform.localPosition = new Vector3(0, messageLabel.transform.localPosition.y, messageLabel.transform.localPosition.z);
		Vector3 _vector = list.grid.transform.localPosition;
		_vector.y = 5;
		list.grid.transform.localPosition = _vector;
		bgSprite.transform.localScale = new Vector3(bgSprite.transform.localScale.x, 350, bgSprite.transform.localScale.z);
	}


	/// <summary>
	/// 使うボタンが押された
	/// </summary>
	void UseClick()
	{
		if ( document.has("hide_button") && document.b("hide_button") )
		{
			return;
		}

		if (document.s("code") == "boost") {
			// The item id picks the rarity filter. Ids 2, 24, 28, 32, 36 and 40 give "30"; 3, 25,
			// 29, 33, 37 and 41 give "40"; 4, 26, 30, 34, 38 and 42 give "50". Any id not listed
			// keeps "20", so id 28 becomes "30" and id 99 stays "20".
			string _filterValue = "20";
			int _id = document.i("id");
			switch (_id) {
			case 1:
			case 23:
			case 27:
			case 31:
			case 35:
			case 39: _filterValue = "20"; break; //N:20
			case 2:
			case 24:
			case 28:
			case 32:
			case 36:
			case 40: _filterValue = "30"; break; //R:30
			case 3:
			case 25:
			case 29:
			case 33:
			case 37:
			case 41: _filterValue = "40"; break; //SR:40
			case 4:
			case 26:
			case 30:
			case 34:
			case 38:
			case 42: _filterValue = "50"; break; //SSR:50
			}
			string _url;
			// With attr_id present, the picker filters by rarity and by that attribute
			// (filterId2); otherwise it filters by rarity alone.
			if ( document.has("attr_id") ) {
				string _attrIdValue = document.s("attr_id");
				_url = "name=UserUnits&method=Stack&mode=select&count=1&filterMode=rareAndAttrType&filterId=" + _filterValue + "&filterId2=" + _attrIdValue;
			} else {
				_url = "name=UserUnits&method=Stack&mode=select&count=1&filterMode=rareType&filterId=" + _filterValue;
			}
			var _page = Common.instance.ShowPage(_url);
			if (_page != null) {
				// The flag guards only the callback's own run. It is cleared once the modal is
				// shown, so a later selection is handled again.
				bool _selected = false;
				_page.SetCallback("select", (_object) => {
					if (_selected) { return; }
					_selected = true;
					ListRowBase _row = ((ListRowBase)_object);
					Modal _modal = Common.instance.modal;
					_modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"), true);

					int _duplicated_count = _row.document.i("duplicated_count");
					// The body gets the unit name, its duplicated_count and that count plus one,
					// for example 2 and 3.
					_modal.SetBody(string.Format(Localization.instance.Get("C_USERITEMLISTROW_INFO_DUPLICATE_RANK_UP_CONF"), _row.document.s("name"), _duplicated_count, _duplicated_count + 1));

					string _requestUrl2 = "/user_items/use/?";
					_requestUrl2 += System.String.Format("id={0}&count={1}&unit_id={2}",
					                                     document.s("id"), 1, _row.document.i("id")
					                                    );
					// The modal is given the relative request path and, on its response, closes
					// the picker page and goes back.
					_modal.SetCallback(_requestUrl2, (_json) => {
						Common.instance.CurrentPageCloseAndBack();
					});

					_modal.ShowYesNoModal();
					_selected = false;

				});
			}
			return;
		}

		if (document.s("code") == "ticket") {
			// Both cached gacha entries are expired before the ticket draw is requested.
			Common.instance.cache.Expire("temp_gacha_result");
			Common.instance.cache.Expire("temp_gacha_reward");

			var _title = Localization.instance.Get("COMMON_TITLE_CONFIRM");
			var _body = string.Format(Localization.instance.Get("ITEM_TICKET_USE_CONFIRM_BODY"), document.s("name"));
			string _url = string.Format("/gachas/execute?id={0}", document.s("id"));

			Common.instance.modal.ShowYesNoModal(_title, _body, _url, (_json) => {
				// An error shows the error modal. A "success" status plays the unit get animation.
				// Any other status shows the title and body from the response's "modal" document.
				if (JSONRequester.HasLastError()) {
					Common.instance.modal.ShowErrorModal(JSONRequester.lastError);
				} else {
					Document _gacha_document = new Document(_json);
					if (_gacha_document.s("status") == "success") {
						Common.instance.ShowUnitGetAnimation(_json);
					} else {
						Common.instance.modal.ShowOkModal(
							_gacha_document.doc("modal").s("title"),
							_gacha_document.doc("modal").s("body")
						);
					}
				}
			});
			return;
		}

		if (document.s("code") == "powerup_item") {
			// The modal prefab is instantiated under the page's "L6" child and gets this row's
			// document and page before Show.
			GameObject _prefab = (GameObject)Resources.Load("Common/PageParts/List/ItemExchangeModal");
			GameObject _item_exchange_modal = (GameObject)Instantiate(_prefab);
			_item_exchange_modal.transform.parent = list.page.transform.Find("L6");
			ItemExchangeModal _iem = _item_exchange_modal.GetComponent<ItemExchangeModal>();
			_iem.Init(document, list.page);
			_iem.Show();
			return;
		}

		if (document.b("bgm")) {
			// The BGM modal belongs to the list component found under the page, not to this row.
			var iowl = list.page.GetComponentInChildren<UserItemsButtonsListComponent>();
			iowl.bgmSettingModal.Show();
			return;
		}

		// Touch is re-enabled only inside whichever response callback runs, after ResponseFilter.
		Common.instance.TouchDisable();

		// Attached items are detached and all others are used, one unit per request (count=1).
		if (document.b("attached")) {
			string _dettachRequestUrl = Setting.getBaseURL() + "/user_items/dettach/?";
			_dettachRequestUrl += System.String.Format("id={0}&count={1}",
												 document.s("id"), 1);
			JSONRequester.GetFromServer(_dettachRequestUrl, (_dettachJson) => {
				Common.instance.ResponseFilter(_dettachJson);

				Common.instance.TouchEnable();
				Document doc = new Document(_dettachJson);
				// A bgm_reload key in the response starts the BGM reload coroutine.
				if (doc.has("bgm_reload")) {
					Common.instance.StartPageCoroutine(ReloadBgmDelay());
				}
			});
		} else {
			string _useRequestUrl = Setting.getBaseURL() + "/user_items/use/?";
			_useRequestUrl += System.String.Format("id={0}&count={1}",
			                                       document.s("id"), 1);
			JSONRequester.GetFromServer(_useRequestUrl, (_useJson) => {
				Common.instance.ResponseFilter(_useJson);

				Common.instance.TouchEnable();
				Document doc = new Document(_useJson);
				if (doc.has("bgm_reload")) {
					Common.instance.StartPageCoroutine(ReloadBgmDelay());
				}
			});
		}
	}

	private IEnumerator ReloadBgmDelay()
	{
		string _name = list.page.GetOptionBgm();
		// The page's option BGM bundle is loaded and awaited before playback starts, and the name
		// is read again from the page when playing.
		yield return Common.instance.StartPageCoroutine(Common.instance.asset.LoadAssetBundleByNameCoroutine(_name));
		Common.instance.audioManager.PlayBGM(list.page.GetOptionBgm(),
											 true, 1.0f, 0, 1);
		yield break;
	}

}
