/*
 * Drives a screen for choosing skills for one unit's numbered slots: it loads the unit and its
 * current skills from the cache, shows them in slot objects, and puts the tapped list row's skill
 * into the selected slot. It then marks every list row with an overlay saying whether it can go
 * into that slot. `currentRunes` and `currentIndex` are the shared state that all of these methods
 * read and write. OK sends the full slot set to the server through a confirm modal. A press held
 * on a list row shows that row's description in a popup that follows the touch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillWithUnitListComponent : ButtonsListComponentBase {
	public UITexture unitTexture;
	public UILabel unitNameLabel;
	public UILabel runeNameLabel;
	public UILabel runeLevelLabel;
	public GameObject runeDescriptionGo;
	public UILabel runeDescriptionLabel;
	public Transform selectedTr;
	public List<GameObject> skillGoList;

	protected Document unitDocument;
	protected Document[] currentRunes;
	protected int currentIndex = 0;
	protected bool isLocked = false;
	private int firstEmptyIndex = 0;
	private bool isShown = false;
	private Document popupDocument;
	private Vector2? beforePosition;
	private float lastPressedTime;
	private Vector2 currentPosition;

	public override void OnLoadOption() {
		// The unit comes from the cache by the page message's "unit_id". The skills array is sized
		// by "skill_slot_count", and the unit's skills are copied into it in order, so the unit
		// may not hold more skills than slots. Example: with 3 slots and 2 skills,
		// `firstEmptyIndex` becomes 2; with 3 skills it stays 0.
		this.unitDocument = Common.instance.cache.FindByKey("user_units", "id", this.list.page.pageMessage.data["unit_id"]);

		this.currentRunes = new Document[this.unitDocument.i("skill_slot_count")];
		if (this.unitDocument.has("skills")) {
			int i = 0;
			foreach (Document doc in this.unitDocument.doc("skills").docList) {
				this.currentRunes[i] = Common.instance.cache.FindByKey("user_skills", "uuid", doc.s("uuid"));
				i++;
			}
			if (i < this.currentRunes.Length) {
				this.firstEmptyIndex = i;
			}
		}
		this.SelectRune(this.firstEmptyIndex);
		this.selectedTr.localPosition = this.GetSelectedTrPos(this.firstEmptyIndex);
	}

	public override void AfterLoadListRows() {
		this.StartPopup();
		this.UpdateDisplay();
		this.CreateRemoveDeckListRow();
	}

	/// <summary>
	/// Always returns false. A normal row is refused when it is bound to another weapon, when it is
	/// the same uuid already in the slot, or when a skill with the same "id" sits in another slot.
	/// The remove row skips these checks and its document is written into the slot as is.
	/// </summary>
	public override bool RowClick(ListRowBase _row) {
		// 選択できない場合チェック
		if (!(_row is RemoveDeckListRow)) {
			Document currentRune = this.currentRunes[this.currentIndex];

			// 似たようなスキル専用かどうか
			if (_row.document.has("equipable_weapon_id")) {
				if (_row.document.i("equipable_weapon_id") != this.unitDocument.i("weapon_id")) {
					return false;
				}
			}

			// 同じものが現在セットされている
			if (currentRune != null) {
				if (currentRune.s("uuid") == _row.document.s("uuid")) {
					return false;
				}
			}

			// If the selected slot already holds a skill with the same "id" as the row, the loop
			// stops at once. This lets a copy of that skill replace it instead of being refused as
			// a duplicate.
			foreach (Document checkRune in this.currentRunes) {
				if (currentRune != null) {
					if (currentRune.i("id") == _row.document.i("id")) {
						break;
					}
				}

				// 他のところで同じ種類のものがセットされている
				if (checkRune != null) {
					if (checkRune.i("id") == _row.document.i("id")) {
						return false;
					}
				}
			}
		}

		this.list.common.audioManager.PlaySE("sound/S-3");
		this.UpdateRuneGo(this.currentIndex, _row.document);
		this.UpdateRows();
		return false;
	}

	/// <summary>
	/// Slots at or beyond "skill_slot_count" are hidden, so `skillGoList` needs at least that many
	/// entries. Slots past the unit's saved skills get the blank texture, and filled slots get
	/// their collider enabled. Each slot's image is then redrawn from `currentRunes`.
	/// </summary>
	protected void UpdateDisplay() {
		this.unitNameLabel.text = this.unitDocument.s("name");
		Common.instance.StartPageCoroutine(this.SetImageAsset("unit/unit_square_" + this.unitDocument.s("id"), this.unitTexture));

		int i = 0;
		foreach (GameObject skillGo in this.skillGoList) {
			if (i >= this.unitDocument.i("skill_slot_count")) {
				skillGo.SetActive(false);
			} else {
				if (i >= this.unitDocument.docs("skills").Count) {
					skillGo.SetActive(true);
					UITexture runeTexture = skillGo.transform.Find("RuneTexture").GetComponent<UITexture>();
					runeTexture.mainTexture = Common.instance.blankTexture;
				} else {
					skillGo.SetActive(true);
					skillGo.collider.collider.enabled = true;
				}
			}
			i++;
		}

		i = 0;
		foreach (Document doc in this.currentRunes) {
			this.UpdateRuneGo(i, doc);
			i++;
		}
	}

	/// <summary>
	/// Overlay rules are checked in order and the first match wins. A weapon mismatch shows "not
	/// settable". The exact uuid in the selected slot shows "set". The same "id" as the selected
	/// slot gets no overlay, so it can replace that skill. The same "id" in any other slot shows
	/// "same skill". Otherwise the overlay is cleared.
	/// </summary>
	protected virtual void UpdateRows() {
		Document selectedRune = this.currentRunes[this.currentIndex];
		foreach (ListRowBase row in this.list.rows) {
			// remove listは無視
			if (row is RemoveDeckListRow) {
				continue;
			}

			// セットできないもの
			if (row.document.has("equipable_weapon_id")) {
				if (row.document.i("equipable_weapon_id") != this.unitDocument.i("weapon_id")) {
					row.UpdateOverlayCondition(true, Localization.instance.Get("C_SKILLBUTTONSLISTCOMPONENT_STATE_NOT_SETTABLE"), 1f, true);
					continue;
				}
			}

			// 現在セットされている場合
			if (selectedRune != null) {
				if (selectedRune.s("uuid") == row.document.s("uuid")) {
					row.UpdateOverlayCondition(true, Localization.instance.Get("C_SKILLBUTTONSLISTCOMPONENT_STATE_SET"), 1f, true);
					continue;
				}

				// selectedとanotherが同一
				if (selectedRune.i("id") == row.document.i("id")) {
					row.UpdateOverlayCondition(false, string.Empty, 1f, true);
					continue;
				}
			}

			bool isSameSkillSet = false;
			foreach (Document checkRune in this.currentRunes) {
				if (checkRune != null) {
					if (checkRune.i("id") == row.document.i("id")) {
						row.UpdateOverlayCondition(true, Localization.instance.Get("C_SKILLBUTTONSLISTCOMPONENT_STATE_NOT_SET_SAME_SKILL"), 1f, true);
						isSameSkillSet = true;
						break;
					}
				}
			}

			if (!isSameSkillSet) {
				row.UpdateOverlayCondition(false, string.Empty, 1f, true);
			}
		}
		this.UpdateDescription();
	}

	/// <summary>
	/// Stores the document in the slot and redraws its icon. With no document the slot is emptied
	/// and shows the blank texture. Otherwise the icon "skill/skill_&lt;id&gt;" is loaded by a page
	/// coroutine.
	/// </summary>
	private void UpdateRuneGo(int _index, Document _document = null) {
		this.currentRunes[_index] = _document;
		GameObject runeGo = this.skillGoList[_index];
		UITexture runeTexture = runeGo.transform.Find("RuneTexture").GetComponent<UITexture>();
		if (_document == null) {
			runeTexture.mainTexture = Common.instance.blankTexture;
		} else {
			Common.instance.StartPageCoroutine(this.SetTexture("skill/skill_" + _document.i("id"), runeTexture, delegate() {}));
		}
	}

	protected void UpdateDescription() {
		Document rune = this.currentRunes[this.currentIndex];
		if (rune != null) {
			this.runeNameLabel.text = rune.s("name");
			// Example: level 3 and category "A" give "(3.00/A)".
			this.runeLevelLabel.text = "(" + rune.f("level").ToString("N2") + "/" + rune.s("category") + ")";
		} else {
			this.runeNameLabel.text = string.Empty;
			this.runeLevelLabel.text = string.Empty;
		}
	}

	/// <summary>
	/// Click1 to Click6 select slots 0 to 5.
	/// </summary>
	private void Click1() {
		this.SelectRune(0);
	}

	private void Click2() {
		this.SelectRune(1);
	}

	private void Click3() {
		this.SelectRune(2);
	}

	private void Click4() {
		this.SelectRune(3);
	}

	private void Click5() {
		this.SelectRune(4);
	}

	private void Click6() {
		this.SelectRune(5);
	}

	/// <summary>
	/// Does nothing while `isLocked` is set. The index passes through `AdjustIndex` so a subclass
	/// can redirect the selection, and the row overlays are refreshed for the new slot.
	/// </summary>
	protected void SelectRune(int _i) {
		if (this.isLocked) {
			return;
		}

		this.currentIndex = this.AdjustIndex(_i);
		TweenPosition.Begin(this.selectedTr.gameObject, 0.05f, this.GetSelectedTrPos(_i));
		this.UpdateRows();
	}

	/// <summary>
	/// Slots lie in a grid of three columns. Column `_i % 3` gives x = -10, 30 or 70, and row `_i /
	/// 3` gives y = 50 for the first row and 10 after, or 53/13 on the "UserSkillsWithUnit2" page.
	/// Example: slot 4 gives x 30, y 10.
	/// </summary>
	private Vector3 GetSelectedTrPos(int _i) {
		Vector3 selectedPos = this.selectedTr.localPosition;
		switch (_i % 3) {
		case 0:
			selectedPos.x = -10;
			break;
		
		case 1:
			selectedPos.x = 30;
			break;

		case 2:
			selectedPos.x = 70;
			break;
		}
		if (Common.instance.currentPage.type == "UserSkillsWithUnit2") {
			selectedPos.y = (_i / 3 == 0) ? 53 : 13;
		} else {
			selectedPos.y = (_i / 3 == 0) ? 50 : 10;
		}
		return selectedPos;
	}

	protected virtual int AdjustIndex(int _index) {
		return _index;
	}

	protected virtual void OkClick() {
		Modal modal = Common.instance.modal;
		modal.Init(Localization.instance.Get("COMMON_TITLE_CONFIRM"), true);
		modal.SetBody(Localization.instance.Get("C_SKILLBUTTONSLISTCOMPONENT_CONFIRM_BODY"));
		// Empty slots are skipped, so the uuids are listed in slot order without gaps, and the
		// trailing "&" is cut off. Example: unit 7 with two skills gives
		// "/user_skills/set_all?unit_id=7&uuids[]=a&uuids[]=b". The URL goes to the modal with a
		// callback that closes the page.
		string url = string.Format("/user_skills/set_all?unit_id={0}&", this.unitDocument.s("id"));
		foreach (Document doc in this.currentRunes) {
			if (doc == null) {
				continue;
			}
			url += string.Format("uuids[]={0}&", doc.s("uuid"));
		}
		url = url.Substring(0, url.Length - 1);
		modal.SetCallback(url, delegate(JSONObject _json) {
			Common.instance.CurrentPageCloseAndBack();
		});
		modal.ShowYesNoModal();
	}

	/// <summary>
	/// Calls `UpdateRuneGo` without a document, which empties every slot.
	/// </summary>
	private void RemoveClick() {
		for (int i = 0; i < this.currentRunes.Length; i++) {
			this.UpdateRuneGo(i);
		}
		this.UpdateRows();
	}

	/// <summary>
	/// The camera's message target is set to this object only when a description popup exists, so
	/// tap and drag messages reach this component only then.
	/// </summary>
	private void StartPopup() {
		if (this.runeDescriptionGo != null) {
			AppCamera.instance.sendMessageTarget = this.gameObject;
		} else {
			AppCamera.instance.sendMessageTarget = null;
		}
	}

	/// <summary>
	/// Position and text are refreshed on every call, but the zoom-in runs only once per showing.
	/// </summary>
	private void ShowPopup() {
		this.Reposition();
		this.UpdatePopupDisplay();

		if (this.isShown) {
			return;
		}

		Common.instance.TweenZoomIn(this.runeDescriptionGo);
		this.isShown = true;
	}

	private void HidePopup() {
		this.Reposition();

		if (!this.isShown) {
			return;
		}

		Common.instance.TweenZoomOut(this.runeDescriptionGo);
		this.popupDocument = null;
		this.isShown = false;
	}

	/// <summary>
	/// Places the popup at the touch's world point, 50 units to the left, keeping its own depth.
	/// </summary>
	private void Reposition() {
		Vector3 targetPos = AppCamera.instance.camera.ScreenToWorldPoint(this.currentPosition);
		targetPos.x -= 50;
		targetPos.z = this.runeDescriptionGo.transform.position.z;
		this.runeDescriptionGo.transform.position = targetPos;
	}

	private void UpdatePopupDisplay() {
		this.runeDescriptionLabel.text = this.popupDocument.s("description");
	}

	/// <summary>
	/// Ignored unless the list is fully shown. A press records where and when it began and starts
	/// polling. A release stops polling by the coroutine's name, which works because it was started
	/// by name, and hides the popup.
	/// </summary>
	private void OnAppCameraTap(bool _pressed) {
		if (this.list.status != PageBase.Status.Shown) {
			return;
		}

		if (_pressed) {
			this.beforePosition = UICamera.lastTouchPosition;
			this.lastPressedTime = Time.time;
			this.StartCoroutine("OnPressCoroutine", UICamera.currentTouch.pos);
		} else {
			this.StopCoroutine("OnPressCoroutine");
			this.beforePosition = null;
			this.HidePopup();
		}
	}

	private IEnumerator OnPressCoroutine(Vector2 _pos) {
		this.currentPosition = _pos;
		while (true) {
			this.ShowHidePopup();
			yield return new WaitForSeconds(0.1f);
		}
	}

	private void OnAppCameraDrag() {
		this.StopCoroutine("OnPressCoroutine");
		this.currentPosition = UICamera.currentTouch.pos;
		this.ShowHidePopup();
	}

	/// <summary>
	/// Nothing happens until the press has lasted over 0.5 s. If the touch has moved more than 30
	/// on x or 20 on y from the press point, `beforePosition` is cleared, and the popup stays
	/// hidden until the next press.
	/// </summary>
	private void ShowHidePopup() {
		if (this.beforePosition == null || this.list.status != PageBase.Status.Shown || (Time.time - this.lastPressedTime) <= 0.5f) {
			return;
		}

		Vector2 mouseMovement = UICamera.lastTouchPosition - this.beforePosition.Value;
		if (Mathf.Abs(mouseMovement.x) > 30 || Mathf.Abs(mouseMovement.y) > 20) {
			this.beforePosition = null;
			this.HidePopup();
			return;
		}

		this.popupDocument = this.IsTouchOverPanel();
		if (this.popupDocument != null) {
			this.ShowPopup();
		} else {
			this.HidePopup();
		}
	}

	/// <summary>
	/// Raycasts from the touch point and returns the document of the first hit that is a row of
	/// this list, skipping the remove row; it returns null when nothing matches.
	/// </summary>
	private Document IsTouchOverPanel() {
		Ray ray = AppCamera.instance.camera.ScreenPointToRay(this.currentPosition);
		RaycastHit[] hits = Physics.RaycastAll(ray);
		foreach (RaycastHit rayHit in hits) {
			ListRowBase row = rayHit.transform.gameObject.GetComponent<ListRowBase>();
			if (this.list.rows.Contains(row) && !(row is RemoveDeckListRow)) {
				return rayHit.transform.gameObject.GetComponent<ListRowBase>().document;
			}
		}
		return null;
	}

	public override Document BeforeLoadListRows(Document _listDocument) {
		foreach (Document doc in _listDocument.docList) {
			// A missing "equipable" counts as true, so only rows explicitly marked not equipable
			// get the filter flag.
			doc.AddField("filtered_by_button_component", !doc.b("equipable", true));
		}
		return _listDocument;
	}
}
