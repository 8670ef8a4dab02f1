/*
 * A list row that draws up to four guild equipment slots. UpdateContents collects the ids from
 * `documents` and then calls UpdateDisplay. UpdateDisplay fills each slot from the cached "guild"
 * document's equipments entry for that id. The "temporary" slot shows a countdown to the user's
 * te_ended_at; other slots show level, effect and points to the next level, or MAX. OnClick finds
 * the slot under the touch and opens either the temporary-equipment page or the invest modal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildEquipmentListRows : ListRowBase
{
	public const int EQUIPMENT_COUNT = 4;

	public List<Document> documents = new List<Document>();

	public List<UILabel> descriptionLabels;

	public List<UILabel> pointLabels;

	public List<UILabel> effectLabels;

	public List<UILabel> nameLabels;

	public List<UILabel> restPointLabels;

	public List<GameObject> equipments;
	public List<GameObject> equipmentRibbons;
	public List<GameObject> equipmentBackgrounds;
	public List<string> equipmentTypeIds;

	public int selectedIndex;

	private Document current;

	public List<UITexture> bgTextures;

	private UILabel _temporaryEquipmentRestPointLabel;

	public override void UpdateContents()
	{
		foreach (Document doc in documents) {
			// Ids are appended in document order; UpdateDisplay indexes this list by position.
			equipmentTypeIds.Add(doc.s("id"));
		}
		UpdateDisplay();
	}

	public void UpdateAllButtonEnable(bool _enable)
	{
		// Covers every image button under the parent, which includes sibling rows, not only this
		// one.
		UIImageButton[] buttons = transform.parent.GetComponentsInChildren<UIImageButton>();
		foreach (UIImageButton button in buttons) {
			button.isEnabled = _enable;
		}
	}

	public void UpdateDisplay()
	{
		int rows = 0;
		foreach (Document doc in documents) {
			// Each slot's data comes from the cache by the id at the same index; `doc` itself only
			// drives the count.
			Document guildEquipment = list.common.cache.Get("guild").doc("equipments").doc(equipmentTypeIds[rows]);
			current = guildEquipment.doc("current");
			string asset_name = guildEquipment.s("asset_name");
			StartCoroutine(this.SetTexture(asset_name, bgTextures[rows]));
			GuildEquipmentListRow e = equipments[rows].GetComponent<GuildEquipmentListRow>();
			e.equipmentTypeId = equipmentTypeIds[rows];
			e.list = list;
			// Always 0 to 3 here because the loop stops at EQUIPMENT_COUNT; the asset modal uses
			// it for its horizontal offset.
			e.rowIndex = rows % 4;
			if (equipmentTypeIds[rows] == "temporary") {
				// A dashed clock string, shown when the temporary equipment has expired or its
				// countdown finishes.
				string endLabelText = string.Format(Localization.Localize("C_CLOCK_FORMAT"), "--", "--", "--");
				nameLabels[rows].text = guildEquipment.s("name");
				long endTime = SingletonAppMonoBehaviour<Common>.instance.user.l("te_ended_at");
				// Kept in a field so the countdown callback can reach the label after this call
				// returns.
				_temporaryEquipmentRestPointLabel = restPointLabels[rows];
				if (SingletonAppMonoBehaviour<Common>.instance.CurrentServerTime() <= endTime) {
					restPointLabels[rows].text = string.Format(Localization.Localize("GUILDTOPNOTJOIND_BTN_TEMPORARY_USING"), SingletonAppMonoBehaviour<Common>.instance.user.s("te_level"));
					CountDownLabel _countDownLabel = pointLabels[rows].gameObject.GetComponent<CountDownLabel>();
					// The countdown component is added once; later redraws reuse it and only reset
					// its end time.
					if (_countDownLabel == null) {
						_countDownLabel = pointLabels[rows].gameObject.AddComponent<CountDownLabel>();
						_countDownLabel.label = pointLabels[rows];
						_countDownLabel.label.color = new Color(1f, 0.28f, 0.28f);
						_countDownLabel.afterFinishString = endLabelText;
						_countDownLabel.callback = ((long _timeDiff) => {
							// When the remaining time reaches zero or less, the rest label
							// switches to "none" and the text turns black.
							if (_timeDiff <= 0) {
								if (_temporaryEquipmentRestPointLabel != null) {
									_temporaryEquipmentRestPointLabel.text = Localization.Localize("COMMON_STATE_NONE");
								}
								_countDownLabel.label.color = new Color(0f, 0f, 0f);
							}
						});
					}
					_countDownLabel.SetTime(SingletonAppMonoBehaviour<Common>.instance.user.l("te_ended_at"));
				} else {
					restPointLabels[rows].text = Localization.Localize("COMMON_STATE_NONE");
					pointLabels[rows].text = endLabelText;
				}
			} else {
				descriptionLabels[rows].text = guildEquipment.s("description");
				restPointLabels[rows].text = Localization.Localize("GUILDEQUIPMENTLISTROW_LABEL_NEXT_LEVEL");
				bool end = current.b("end");
				if (end) {
					// A maxed slot loses its collider, so OnClick's raycast can no longer hit it;
					// the NGUI color tag draws MAX in red.
					equipments[rows].GetComponent<BoxCollider>().enabled = false;
					pointLabels[rows].text = "[ff4848]MAX[-]";
				} else {
					// Points still needed: with until 12,000 and point 9,500 the label shows
					// 2,500.
					int point = current.i("until") - guildEquipment.i("point");
					pointLabels[rows].text = string.Format("{0}", point.ToString("N0"));
				}
				effectLabels[rows].text = guildEquipment.s("effect");
				nameLabels[rows].text = string.Format("{0} Lv.{1}", guildEquipment.s("name"), current.s("level"));
			}

			rows++;
			if (rows >= EQUIPMENT_COUNT) {
				break;
			}
		}
		// Hides slots from the id count onward; with three ids only slot 3 is hidden.
		rows = equipmentTypeIds.Count;
		for (; rows < EQUIPMENT_COUNT; rows++) {
			equipments[rows].SetActive(false);
			equipmentRibbons[rows].SetActive(false);
			equipmentBackgrounds[rows].SetActive(false);
		}
	}


	void OnClick()
	{
		// The touch point is placed at this row's depth and cast one unit toward the camera side;
		// every hit carrying a slot component is handled.
		Vector3 touchPos = SingletonAppMonoBehaviour<AppCamera>.instance.camera.ScreenToWorldPoint(UICamera.lastTouchPosition);
		touchPos.z = this.transform.position.z;
		RaycastHit[] hits = Physics.RaycastAll(touchPos, Vector3.back, 1);
		foreach (var hit in hits) {
			GuildEquipmentListRow row = hit.transform.gameObject.GetComponent<GuildEquipmentListRow>();
			if (row != null) {
				// if _equipmentTypeId == "temporary" show temporary_equipment page decide by Title
				if (row.equipmentTypeId == "temporary") {
					PageMessage pageMessage = new PageMessage(string.Format("name=GuildTemporaryEquipments&method=Stack"));
					SingletonAppMonoBehaviour<Common>.instance.ShowPage(pageMessage);
					SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-2");
				} else {
					row.InvestButtonClick();
				}
			}
		}
	}
}
