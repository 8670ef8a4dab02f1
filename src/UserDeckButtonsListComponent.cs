/*
 * Handles taps on deck slot rows. A tap opens the unit list in single-select mode. When a unit or
 * the remove row is picked, it sends an on or off request for that party slot to the server and
 * then goes back to the previous page. A long press on a filled slot opens that unit's detail
 * page. Both handlers return false.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// デッキ リストのボタン コンポーネント
/// </summary>
public class UserDeckButtonsListComponent :
	ButtonsListComponentBase
{

	/// <summary>
	/// リスト行がクリックされた
	/// </summary>
	/// <param name="_row">Row.</param>
	public override bool RowClick(ListRowBase _row)
	{
		string url;

		//SE (デッキ選択音)
		Common.instance.audioManager.PlaySE("sound/S-1", 1.0f, 0f, 1f);
		// Concatenating a bool writes "True" or "False", so show_remove_row is "True" only when
		// the slot's document is non-empty, meaning the slot already holds a unit.
		PageMessage _rootMessage = new PageMessage(
			"name=UserUnits&method=Stack&mode=select&count=1&show_remove_row=" +
			(_row.document.Count > 0)
		);
		var _page = list.common.ShowPage(_rootMessage);
		if (_page != null) {
			bool _selected = false;
			_page.SetCallback("select", (_object) => {
				// The flag makes the callback act on the first selection only; any later call
				// returns at once.
				if (_selected) { return; }
				_selected = true;
				ListRowBase _row2 = ((ListRowBase)_object);
				// Removing sends the slot's own unit id, while assigning sends the id of the row
				// that was picked.
				if (_row2 is RemoveDeckListRow) {
					url = Setting.getBaseURL() +
						string.Format(
							"/user_decks/off?party_id={0}&party_index={1}&unit_id={2}",
							_row.vals["party_id"],
							_row.vals["party_index"],
							_row.document.s("id")
						);
				} else {
					url = Setting.getBaseURL() +
						string.Format(
							"/user_decks/on?party_id={0}&party_index={1}&unit_id={2}",
							_row.vals["party_id"],
							_row.vals["party_index"],
							_row2.document.s("id")
						);
				}
				// Touch stays disabled until the server responds, so no second request can start
				// before the page closes.
				Common.instance.TouchDisable();
				JSONRequester.GetFromServer(url, (_json) => {
					Common.instance.TouchEnable();
					list.common.ResponseFilter(_json);
					list.common.CurrentPageCloseAndBack();
				});
			});
		}
		return false;
	}

	/// <summary>
	/// リスト行で長押しされた
	/// </summary>
	/// <param name="_row">Row.</param>
	public override bool RowLongPress(ListRowBase _row)
	{
		// An empty slot has no unit id, so there is no detail page to open.
		if (_row.document.Count <= 0) {
			return false;
		}
		//SE
		list.common.audioManager.PlaySE("sound/S-1", 1.0f, 0f, 1f);

		PageMessage _rootMessage = new PageMessage(
			"name=UserUnitDetail&base=Common/Pages/UserUnitDetail&method=Stack&id=" +
			_row.document.s("id")
		);
		list.common.ShowPage(_rootMessage);
		return false;
	}
}
