/*
 * Shows one temporary-equipment entry with its name, description and button label. While server
 * time is before the user's "te_ended_at" and the entry is not "selectable", the update button is
 * disabled and a red countdown is shown. The countdown callback unlocks the row once it reaches
 * zero. Clicking spawns a modal from the list's prefab for this entry.
 */
using UnityEngine;


public class TemporaryEquipmentsListRow : ListRowBase
{
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UILabel timeTitleLabel;
	public CountDownLabel timeLabel;
	public UIImageButton updateButton;

	public override void UpdateContents()
	{
		nameLabel.text = document.s("name", string.Empty);
		descriptionLabel.text = document.s("description", string.Empty);
		updateButton.GetComponentInChildren<UILabel>().text = document.s("btn_label", string.Empty);
		
		// Reset to the unlocked state first, so a reused row does not keep an old lock once the
		// condition no longer holds.
		timeTitleLabel.gameObject.SetActive(false);
		timeLabel.gameObject.SetActive(false);
		updateButton.isEnabled = true;

		// A missing "te_ended_at" reads as 0, which leaves the button enabled whenever server time
		// is positive.
		if(Common.GetServerTime() < Common.instance.user.l("te_ended_at", 0L) && !document.b("selectable", false))
		{
			updateButton.isEnabled = false;
			timeTitleLabel.gameObject.SetActive(true);
			timeLabel.gameObject.SetActive(true);
			timeLabel.label.color = new Color(1.0f, 0.0f, 0.0f);
			timeLabel.callback = delegate(long _timeDiff)
			{
				// At zero or less remaining, this undoes the lock and turns the label colour back
				// to black.
				if(_timeDiff <= 0)
				{
					updateButton.isEnabled = true;
					timeTitleLabel.gameObject.SetActive(false);
					timeLabel.gameObject.SetActive(false);
					timeLabel.label.color = new Color(0.0f, 0.0f, 0.0f);
				}		
			};
			timeLabel.SetTime(Common.instance.user.l("te_ended_at", 0L), string.Empty, "24hours");
		}
	}
	
	void UpdateClick()
	{
		GameObject modal = (GameObject)Instantiate(((TemporaryEquipmentListParts)list).temporaryEquipmentModalPrefab);
		// The modal is parented to this row so it lives under the row's transform.
		modal.transform.parent = transform;

		TemporaryEquipmentModal temporaryEquipmentModal = modal.GetComponent<TemporaryEquipmentModal>();
		temporaryEquipmentModal.Init(document);
		temporaryEquipmentModal.Show();
	}
}
