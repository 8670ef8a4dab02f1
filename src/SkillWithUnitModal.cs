/*
 * Reuses the slot screen as a modal that places one given skill, taken from the page message's
 * "skill_uuid", into one of a unit's slots. When the unit already has a skill with the same
 * "skill_id", that slot is selected and locked; otherwise the first empty slot is chosen. OK
 * writes the skill into the selected slot and sends the whole slot set straight to the server.
 */
using UnityEngine;

public class SkillWithUnitModal : SkillWithUnitListComponent {
	public ButtonsListComponentBase listComponent;
	public GameObject baseGo;
	public GameObject overlayGo;
	private Document replaceRune;

	public void Show(Document _unitDocument) {
		this.unitDocument = _unitDocument;
		this.OnShow();
		// The modal takes the depth of the page's "HUD2" object so it draws at that layer.
		this.transform.position = new Vector3(0, 0, this.listComponent.list.page.transform.Find("HUD2").transform.position.z);
		Common.instance.TweenZoomIn(this.baseGo, this.overlayGo);
	}

	private void OnShow() {
		this.isLocked = false;
		this.replaceRune = Common.instance.cache.FindByKey("user_skills", "uuid", this.listComponent.list.page.pageMessage.data["skill_uuid"]);

		int firstEmptyIndex = 0;
		this.currentRunes = new Document[this.unitDocument.i("skill_slot_count")];
		if (this.unitDocument.has("skills")) {
			int i = 0;
			foreach (Document doc in this.unitDocument.doc("skills").docList) {
				this.currentRunes[i] = Common.instance.cache.FindByKey("user_skills", "uuid", doc.s("uuid"));
				if (this.replaceRune != null && this.replaceRune.i("skill_id") == doc.i("skill_id")) {
					// `SelectRune` runs before `isLocked` is set, so this selection goes through,
					// and later taps are ignored.
					this.SelectRune(i);
					this.isLocked = true;
				}
				i++;
			}
			if (!this.isLocked && i < this.currentRunes.Length) {
				firstEmptyIndex = i;
			}
		}
		if (!this.isLocked) {
			this.SelectRune(firstEmptyIndex);
		}

		this.UpdateDisplay();
	}

	public void Hide() {
		Common.instance.TweenZoomOut(this.baseGo, this.overlayGo);
	}

	/// <summary>
	/// While a slot holds a skill of the same "skill_id" as the one being placed, that slot wins over
	/// whatever slot was tapped.
	/// </summary>
	protected override int AdjustIndex(int _index) {
		int i = 0;
		foreach (Document doc in this.currentRunes) {
			if (doc != null) {
				if (doc.i("skill_id") == this.replaceRune.i("skill_id")) {
					return i;
				}
			}
			i++;
		}
		return _index;
	}

	protected override void OkClick() {
		// Overwrites whatever sits in the selected slot. The URL then lists the uuids the same way
		// as the base class and is sent without a confirm step.
		this.currentRunes[this.currentIndex] = this.replaceRune; 

		string url = string.Format("/user_skills/set_all?unit_id={0}&", this.unitDocument.s("id"));
		foreach (Document doc in this.currentRunes) {
			if (doc == null) {
				continue;
			}
			url += string.Format("uuids[]={0}&", doc.s("uuid"));
		}
		url = url.Substring(0, url.Length - 1);

		JSONRequester.GetFromServer(Setting.getBaseURL() + url, delegate(JSONObject _json) {
			Common.instance.ResponseFilter(_json, false, true);
			this.Hide();
			Common.instance.CurrentPageCloseAndBack();
		});
	}

	/// <summary>
	/// Only the description is refreshed; row overlays are not updated here.
	/// </summary>
	protected override void UpdateRows() {
		this.UpdateDescription();
	}
}
