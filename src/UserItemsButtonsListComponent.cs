/*
 * Drives a five-tab list of owned items. The mode string, "list1" to "list5", decides three
 * things: which sub-document ("1" to "5") of the cached "user_items_hash" is loaded, which tab
 * button gets false as its last SetButtonState argument, and which empty-list message is used. The
 * mode comes from the page message's "mode" entry when the page loads and is applied again
 * whenever a required document updates. Each tab handler also sets it. Item rows reach
 * bgmSettingModal through this component.
 */
using UnityEngine;
using System;

/// <summary>
/// ボタン所持リストのボタン
/// </summary>
public class UserItemsButtonsListComponent :
	ButtonsListComponentBase
{

	/// <summary>
	/// タブボタン 1
	/// </summary>
	public UIImageButton list1Button;

	/// <summary>
	/// タブボタン 2
	/// </summary>
	public UIImageButton list2Button;

	/// <summary>
	/// タブボタン 3
	/// </summary>
	public UIImageButton list3Button;

	/// <summary>
	/// タブボタン 4
	/// </summary>
	public UIImageButton list4Button;

	/// <summary>
	/// タブボタン 5
	/// </summary>
	public UIImageButton list5Button;

	/// <summary>
	/// BGM設定 モーダル
	/// </summary>
	public BgmSettingModal bgmSettingModal;
	/// <summary>
	/// アイテムなし表示ラベル
	/// </summary>
	public UILabel noRecordLabel;

	/// <summary>
	/// 読み込まれたとき
	/// </summary>
	public override void OnLoadOption()
	{
		// A page message with no "mode" entry opens on the first tab.
		if (list.page.pageMessage.data.ContainsKey("mode")) {
			mode = list.page.pageMessage.data["mode"];
		} else {
			mode = "list1";
		}

		OnModeChanged();
	}

	/// <summary>
	/// ドキュメント更新時のフック
	/// </summary>
	/// <param name="_key">Key.</param>
	public override void OnRequireDocumentUpdated(string _transactionId, string _key)
	{
		// Applying the current mode again reloads that tab's rows from the cache and resets the
		// buttons and label.
		OnModeChanged();
	}

	/// <summary>
	/// モードが変更された
	/// </summary>
	public override void OnModeChanged()
	{
		// Each case passes false as the last argument only for the current tab's button and true
		// for the other four. A mode outside "list1" to "list5" matches no case, so no rows are
		// loaded, but the fade and label visibility below still run.
		switch (mode) {
		case "list1":
			SetButtonState(list1Button, true, false);
			SetButtonState(list2Button, true, true);
			SetButtonState(list3Button, true, true);
			SetButtonState(list4Button, true, true);
			SetButtonState(list5Button, true, true);
			list.LoadListRows(
				Common.instance.cache.Get("user_items_hash").doc("1")
			);
			noRecordLabel.text = Localization.instance.Get("C_NO_USER_ITEM_1");
			break;
		case "list2":
			SetButtonState(list1Button, true, true);
			SetButtonState(list2Button, true, false);
			SetButtonState(list3Button, true, true);
			SetButtonState(list4Button, true, true);
			SetButtonState(list5Button, true, true);
			list.LoadListRows(
				Common.instance.cache.Get("user_items_hash").doc("2")
			);
			noRecordLabel.text = Localization.instance.Get("C_NO_USER_ITEM_2");
			break;
		case "list3":
			SetButtonState(list1Button, true, true);
			SetButtonState(list2Button, true, true);
			SetButtonState(list3Button, true, false);
			SetButtonState(list4Button, true, true);
			SetButtonState(list5Button, true, true);
			list.LoadListRows(
				Common.instance.cache.Get("user_items_hash").doc("3")
			);
			noRecordLabel.text = Localization.instance.Get("C_NO_USER_ITEM_3");
			break;
		case "list4":
			SetButtonState(list1Button, true, true);
			SetButtonState(list2Button, true, true);
			SetButtonState(list3Button, true, true);
			SetButtonState(list4Button, true, false);
			SetButtonState(list5Button, true, true);
			list.LoadListRows(
				Common.instance.cache.Get("user_items_hash").doc("4")
			);
			noRecordLabel.text = Localization.instance.Get("C_NO_USER_ITEM_4");
			break;
		case "list5":
			SetButtonState(list1Button, true, true);
			SetButtonState(list2Button, true, true);
			SetButtonState(list3Button, true, true);
			SetButtonState(list4Button, true, true);
			SetButtonState(list5Button, true, false);
			list.LoadListRows(
				Common.instance.cache.Get("user_items_hash").doc("5")
			);
			noRecordLabel.text = Localization.instance.Get("C_NO_USER_ITEM_5");
			break;
		}

		// This runs for every mode, after the rows for the chosen tab are loaded.
		list.ChangeFadeInPanels(1f);

		// The label shows only when the list holds no rows after loading. For example, "list3"
		// with no rows shows the C_NO_USER_ITEM_3 text.
		noRecordLabel.gameObject.SetActive(list.rows.Count <= 0);
	}

	/// <summary>
	/// タブ 1 ボタンが押された
	/// </summary>
	void List1Button()
	{
		// OnModeChanged runs first so the draggable panel is reset over the newly loaded rows.
		mode = "list1";
		OnModeChanged();
		list.InitDraggablePanel();
	}

	/// <summary>
	/// タブ 2 ボタンが押された
	/// </summary>
	void List2Button()
	{
		mode = "list2";
		OnModeChanged();
		list.InitDraggablePanel();
	}

	/// <summary>
	/// タブ 3 ボタンが押された
	/// </summary>
	void List3Button()
	{
		mode = "list3";
		OnModeChanged();
		list.InitDraggablePanel();
	}

	/// <summary>
	/// タブ 4 ボタンが押された
	/// </summary>
	void List4Button()
	{
		mode = "list4";
		OnModeChanged();
		list.InitDraggablePanel();
	}

	/// <summary>
	/// タブ 5 ボタンが押された
	/// </summary>
	void List5Button()
	{
		mode = "list5";
		OnModeChanged();
		list.InitDraggablePanel();
	}

}
