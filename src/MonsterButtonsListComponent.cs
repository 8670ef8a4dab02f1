/*
 * Runs a monster list page through a string mode ("index", "sell", "off", "powerup", "select",
 * "select_for_share"). The mode is taken from the page message on load and changed by the four
 * private button handlers, each of which calls OnModeChanged to reset button states, row overlays
 * and footer text. RowClick branches on the same mode to open the detail page, toggle a sell
 * selection, confirm a release, open the powerup modal or pass the row back through the page
 * callback. In sell mode, selectedRowsCount tracks the selected rows, and DecidedButton turns them
 * into one sell request behind one or two yes/no confirmations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MonsterButtonsListComponent : ButtonsListComponentBase {
	public UIImageButton		indexButton;
	public UIImageButton		sellButton;
	public UIImageButton		offButton;
	public UIImageButton		powerupButton;
	public UIImageButton		decidedButton;
	public GameObject			buttonsGo;

	/// <summary>
	/// Number of selected rows while selling. OnModeChanged("sell") recounts it from list.rows and
	/// RowClick adjusts it by one per toggle. It is the value that enables or disables
	/// decidedButton.
	/// </summary>
	private int					selectedRowsCount	= 0;

	// プレハブ
	public GameObject monsterPowerupModalPrefab;

	// ロードオプション
	public override void OnLoadOption() {
		// A page message with no "mode" key opens the list in "index" mode.
		if (list.page.pageMessage.data.ContainsKey("mode")) {
			mode = list.page.pageMessage.data["mode"];
		} else {
			mode = "index";
		}

		OnModeChanged();
	}

	/**
	 * リロードの前
	 */
	public override void OnPrepareReshow() {
		list.common.header.UpdateLeftLabel(GetHeaderLeftLabelText());
		OnModeChanged();
	}

	/**
	 * リストの行をロードしたあと
	 */
	public override void AfterLoadListRows() {
		list.common.header.UpdateLeftLabel(GetHeaderLeftLabelText());
	}

	/**
	 * 行をセットした直後
	 */
	public override void AfterLoadListRow(ListRowBase _row) {
		// Every row handled here is cast to MonsterListRow.
		MonsterListRow row = (MonsterListRow)_row;

		// バッチを表示
		int index = 0;
		// Badges fill the two slots in order of display, since index only advances when a badge is
		// shown. For example, a row that is only protected gets "icon-lock" in batchSprite1, and a
		// row that is both set and protected gets "icon-set" in slot 1 and "icon-lock" in slot 2.
		// Slots with no badge are left as they were.
		foreach (var batchSpriteName in new string[] { "icon-set", "icon-lock" }) {
			var sprite = index == 1 ? row.batchSprite2 : row.batchSprite1;
			var isShow = false;
			switch (batchSpriteName) {
				case "icon-set":	isShow = _row.document.has("unit_id"); break;
				case "icon-lock":	isShow = _row.document.b("protected", false); break;
			}
			if (isShow) {
				sprite.spriteName = batchSpriteName;
				index += 1;
			}
		}

		// オーバーレイ表示
		row.UpdateOverlayCondition(mode);
	}

	/**
	 * 状態切り替え
	 */
	public override void OnModeChanged() {
		// The button bar is re-shown on every mode change because the select modes hide it.
		buttonsGo.SetActive(true);

		switch (mode) {
			// 一覧
			case "index": {
				foreach (var row in list.rows) {
					// A true result means the row's selection state changed, so its
					// selected-overlay texture is refreshed to match.
					var isChangeSelect = row.ChangeSelectCondition();
					if (isChangeSelect) {
						UpdateRowSelectCondition(row);
					}
					((MonsterListRow)row).UpdateOverlayCondition(mode);
				}
				// In each button mode, the button for the current mode gets false as the third
				// argument and the others get true.
				SetButtonState(indexButton,		true,	false);
				SetButtonState(sellButton,		true,	true);
				SetButtonState(offButton,		true,	true);
				SetButtonState(powerupButton,	true,	true);
				SetButtonState(decidedButton,	false,	false);
				list.common.footer.UpdateDescription(Localization.instance.Get("C_MONSTERBUTTONSLISTCOMPONENT_INFO_MONSTER_LIST"), 450, 32);
			} break;

			// 売却時
			case "sell": {
				SetButtonState(indexButton,		true,	true);
				SetButtonState(sellButton,		true,	false);
				SetButtonState(offButton,		true,	true);
				SetButtonState(powerupButton,	true,	true);
				SetButtonState(decidedButton,	true,	false);
				// The count is rebuilt from the rows rather than kept from before, so it matches
				// the actual selection whenever sell mode is re-entered, including after a sale
				// calls OnModeChanged again.
				selectedRowsCount = 0;
				foreach (var row in list.rows) {
					((MonsterListRow)row).UpdateOverlayCondition(mode);
					if (row.selected) {
						selectedRowsCount++;
					}
				}
				decidedButton.isEnabled = 0 < selectedRowsCount;
				list.common.footer.UpdateDescription(Localization.instance.Get("C_MONSTERBUTTONSLISTCOMPONENT_INFO_MONSTER_LIST_SELL"), 450, 32);
			} break;

			// 放出時
			case "off": {
				foreach (var row in list.rows) {
					var isChangeSelect = row.ChangeSelectCondition();
					if (isChangeSelect) {
						UpdateRowSelectCondition(row);
					}
					((MonsterListRow)row).UpdateOverlayCondition(mode);
				}
				SetButtonState(indexButton,   true, true);
				SetButtonState(sellButton,    true, true);
				SetButtonState(offButton,     true, false);
				SetButtonState(powerupButton, true, true);
				SetButtonState(decidedButton, false, false);
				list.common.footer.UpdateDescription(Localization.instance.Get("C_MONSTERBUTTONSLISTCOMPONENT_INFO_MONSTER_LIST_OFF"), 450, 32);
			} break;

			// 強化時
			case "powerup": {
				foreach (var row in list.rows) {
					var isChangeSelect = row.ChangeSelectCondition();
					if (isChangeSelect) {
						UpdateRowSelectCondition(row);
					}
					((MonsterListRow)row).UpdateOverlayCondition(mode);
				}
				SetButtonState(indexButton, true, true);
				SetButtonState(sellButton, true, true);
				SetButtonState(offButton, true, true);
				SetButtonState(powerupButton, true, false);
				SetButtonState(decidedButton, false, false);
				list.common.footer.UpdateDescription(Localization.instance.Get("C_MONSTERBUTTONSLISTCOMPONENT_INFO_MONSTER_LIST_POWERUP"), 450, 32);
			} break;

			// モンスター選択（シェア）
			case "select":
			case "select_for_share": {
				// The select modes hide all action buttons, resize the draggable panel and swap
				// the background mask.
				buttonsGo.SetActive(false);
				SetButtonState(indexButton, false, false);
				SetButtonState(sellButton, false, false);
				SetButtonState(offButton, false, false);
				SetButtonState(powerupButton, false, false);
				SetButtonState(decidedButton, false, false);
				foreach (var row in list.rows) {
					((MonsterListRow)row).UpdateOverlayCondition(mode);
				}
				list.common.footer.UpdateDescription(Localization.instance.Get("COMMON_INFO_SELECT_MONSTER"), 450, 32);
				ResizeDraggablePanel(true);
				SingletonAppMonoBehaviour<Common>.instance.background.ChangeBackgroundMask("Materials/gradation_list_select_mode");
			} break;
		}
	}

	/**
	 * 行の選択状態に合わせてテクスチャの表示
	 */
	private void UpdateRowSelectCondition(ListRowBase _row) {
		// A selected row shows the "common/list_selected" texture, loaded by coroutine, over its
		// contents. An unselected row hides that overlay and shows its covered objects again. The
		// row is cast to PieceListRowBase.
		if (_row.selected) {
			StartCoroutine(this.SetTexture("common/list_selected", _row.overlayTexture));
			_row.overlayTexture.gameObject.SetActive(true);
			((PieceListRowBase)_row).ShowHideGameObjectWhenOverlay(false);
		} else {
			_row.overlayTexture.gameObject.SetActive(false);
			((PieceListRowBase)_row).ShowHideGameObjectWhenOverlay(true);
		}
	}

	/**
	 * 行が押された時
	 * @param _row ListRowBase
	 */
	public override bool RowClick(ListRowBase _row) {
		switch (mode) {
			// 一覧
			case "index": {
				ShowDetailPage(_row);
			} break;

			// 売却時
			case	"sell": {
				// セット中・保護中は選択できない
				if (
					_row.document.s("unit_id", string.Empty) == string.Empty &&
					_row.document.b("protected", false) == false
				) {
					// The counter moves only when the toggle reports a change, so a refused toggle
					// never shifts the count. Set or protected rows skip the toggle but still
					// re-evaluate the button and play the sound.
					var isChangeSelect = _row.ChangeSelectCondition(!_row.selected);
					if (isChangeSelect) {
						UpdateRowSelectCondition(_row);
						if (_row.selected) {
							selectedRowsCount++;
						} else {
							selectedRowsCount--;
						}
					}
				}
				if (0 < selectedRowsCount) {
					decidedButton.isEnabled = true;
				} else {
					decidedButton.isEnabled = false;
				}
				list.common.audioManager.PlaySE("sound/S-3");
			} break;

			// 放出時
			case "off": {
				// Only rows with a unit_id react. The unit's name comes from the cached
				// "user_units" entry and goes into the confirmation text together with the
				// monster's name.
				if (_row.document.s("unit_id", string.Empty) != string.Empty) {
					var base_unit = SingletonAppMonoBehaviour<Common>.instance.cache.FindByKey("user_units", "id", _row.document.s("unit_id", string.Empty));
					Modal modal = list.common.modal;
					modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"), true);
					var name = string.Format(Localization.instance.Get("C_MONSTERBUTTONSLISTCOMPONENT_INFO_MONSTER_OFF_CONF"), base_unit.s("name", string.Empty), _row.document.s("name", string.Empty));
					modal.SetBody(name);
					
					var url = "/user_monsters/off?uuid=" + _row.document.s("uuid", string.Empty);
					// Runs after a Yes and the server request. It swaps in the refreshed cached
					// document when one is found by uuid, otherwise it keeps the old one, then
					// redraws the row with the "not set" overlay.
					modal.SetCallback(url, (_json) => {
						Document document = list.common.cache.FindByKey("user_monsters", "uuid", _row.document.s("uuid", string.Empty));
						if (document != null) {
							_row.document = document;
						}
						_row.UpdateContents();
						_row.UpdateOverlayCondition(true, Localization.instance.Get("COMMON_STATE_NOT_SET"), 1, true);
					});
					modal.ShowYesNoModal();
					list.common.audioManager.PlaySE("sound/S-2");
				}
			} break;

			// 強化時
			case "powerup": {
				// The powerup modal opens only when the monster is below max scale, but the sound
				// plays either way.
				if (!Monster.GetScaleCategory(_row.document).isMaxScale) {
					ShowPowerupModal(_row);
				}
				list.common.audioManager.PlaySE("sound/S-2");
			} break;

			// モンスター選択（シェア）
			case "select":
			case "select_for_share": {
				list.page.ExecCallback("select", _row);
				list.common.audioManager.PlaySE("sound/S-2");
			} break;
		}

		// Every branch returns false.
		return false;
	}

	/**
	 * 行長押した時
	 */
	public override bool RowLongPress(ListRowBase _row) {
		// Long presses on rows with an empty document do nothing.
		if (_row.document.Count <= 0) {
			return false;
		}

		ShowDetailPage(_row);
		
		return false;
	}

	/**
	 * パワーアップモーダル表示
	 */
	private void ShowPowerupModal(ListRowBase _row) {
		var go = (GameObject)Instantiate(monsterPowerupModalPrefab);
		// The modal is parented under this component so it lives in the list's hierarchy.
		go.transform.parent = this.transform;
		var powerupModal = go.GetComponent<MonsterPowerupModal>();
		powerupModal.Init(_row.document, list.page);
		powerupModal.Show(null);
	}

	/**
	 * 詳細表示
	 */
	private void ShowDetailPage(ListRowBase _row) {
		list.common.audioManager.PlaySE("sound/S-1");
		// Pushes the detail page onto the page stack, keyed by the row's uuid.
		var pageMessage	= new PageMessage("name=UserMonsterDetail&base=Common/Pages/UserMonsterDetail&method=Stack&uuid=" + _row.document.s("uuid", string.Empty));
		list.common.ShowPage(pageMessage);
	}

	/**
	 * 一覧ボタン
	 */
	private void IndexButton() {
		mode = "index";
		OnModeChanged();
	}

	/**
	 * 売却ボタン
	 */
	private void SellButton() {
		mode = "sell";
		OnModeChanged();
	}

	/**
	 * 放出ボタン
	 */
	private void OffButton() {
		mode = "off";
		OnModeChanged();
	}

	/**
	 * 強化ボタン
	 */
	private void PowerupButton() {
		mode = "powerup";
		OnModeChanged();
	}

	/**
	 * ヘッダーの左ラベルに表示するテキスト
	 */
	private string GetHeaderLeftLabelText() {
		// Shows the list's total against the "max_monsters_count" constant, which falls back to
		// 120 when absent.
		return string.Format(Localization.instance.Get("C_MONSTERBUTTONSLISTCOMPONENT_FORMAT_MONSTER_NUM"), ((MonsterListParts)list).totalCount, SingletonAppMonoBehaviour<Common>.instance.cache.consts.i("max_monsters_count", 120));
	}

	/**
	 * 売却を決定するボタン
	 */
	private void DecidedButton() {
		string url;
		bool isOverRareTypeId = false;
		Modal modal = SingletonAppMonoBehaviour<Common>.instance.modal;
		var uuids = new List<string>();
		var price = 0; // 合計金額
		// Collects uuids and sums prices over selected rows only, and flags the batch if any
		// selected row has rare_type_id of 30 or more.
		foreach (var row in list.rows) {
			if (row.selected) {
				uuids.Add(row.document.s("uuid", string.Empty));
				price += row.document.i("price", 0);

				if (30 <= row.document.i("rare_type_id", 0)) {
					isOverRareTypeId = true;
				}
			}
		}

		// With no rows selected, an OK-only error modal is shown and no request is built.
		if (uuids.Count <= 0) {
			modal.Init(Localization.instance.Get("COMMON_TITLE_ERR"), true);
			modal.SetBody(Localization.instance.Get("C_MONSTERBUTTONSLISTCOMPONENT_INFO_MONSTER_LIST_SELL_VERIFY"));
			modal.ShowOkModal();
		} else {
			modal.Init(Localization.instance.Get("COMMON_TITLE_SELL_CONF"), true);
			var description = string.Format(Localization.instance.Get("C_MONSTERBUTTONSLISTCOMPONENT_INFO_MONSTER_SELL_CONF"), uuids.Count.ToString("N0"));
			var gacha_point = list.common.cache.Get("user").i("gacha_point", 0);
			// The body states the count, the total price and the user's current gacha_point, all
			// formatted with thousands separators.
			description += string.Format(Localization.instance.Get("COMMON_INFO_SELL_CONF"), price.ToString("N0"), gacha_point.ToString("N0"));
			modal.SetBody(description);
			url = "/user_monsters/sell?";
			// Each uuid adds "uuids[]=X&". For uuids a and b this gives
			// "/user_monsters/sell?uuids[]=a&uuids[]=b&", and the next line trims the trailing
			// "&".
			foreach (var uuid in uuids) {
				url += string.Format("uuids[]={0}&", uuid);
			}
			url = url.Substring(0, url.Length - 1);
			// For a flagged batch, the first Yes only reopens the shared modal as a second yes/no
			// that carries the URL. Otherwise the first Yes sends it directly. After a sale, both
			// paths start the "WaitAndResetPosition" coroutine by name and rerun OnModeChanged to
			// recount.
			if (isOverRareTypeId) {
				modal.SetCallback(delegate() {
					modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"), true);
					modal.SetBody(Localization.instance.Get("C_MONSTERBUTTONSLISTCOMPONENT_INFO_MONSTER_SELL_OVER_RARE_TYPE"));
					modal.SetCallback(url, delegate(JSONObject _json) {
						StartCoroutine("WaitAndResetPosition");
						OnModeChanged();
						return;
					});
					modal.ShowYesNoModal();
					return;
				});
			} else {
				modal.SetCallback(url, delegate(JSONObject _json) {
					StartCoroutine("WaitAndResetPosition");
					OnModeChanged();
					return;
				});
			}
			// Shows the first confirmation in both branches; the callbacks set above decide what
			// Yes does.
			modal.ShowYesNoModal();
		}
	}
}
