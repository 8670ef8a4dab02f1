/*
 * Builds a menu of buttons for LobiRecBridge and opens its play, post and settings screens.
 * SetMenu runs on show and again every frame from Update, so the buttons shown track whether
 * recording is supported and whether a movie exists. The settings popup is built once through the
 * page's SettingParts and only reshown after that.
 */
using Kayac.Lobi.SDK;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LobiPage : PageBase {
	[SerializeField]UITable menu;
	[SerializeField]GameObject LobiPostButton;
	[SerializeField]GameObject LobiPlayButton;
	[SerializeField]GameObject LobiSettingButton;
	[SerializeField]GameObject AlertLabel;
	bool settingPopupCreated = false;

	public override System.Collections.IEnumerator OnShow ()
	{
		common.footer.UpdateDescription("Lobiを利用して、メルストのプレイ動画をみんなと共有する事が出来ます。", 450f, 32f);
		SetMenu();
		yield return null;
	}

	void Update()
	{
		SetMenu();
	}

	void SetMenu()
	{
		LobiPlayButton.SetActive(true);
		LobiSettingButton.SetActive(LobiRecBridge.IsSupported());
		LobiPostButton.SetActive(LobiRecBridge.HasMovie());
		AlertLabel.SetActive(!LobiRecBridge.IsSupported());
		menu.Reposition();
		// Offsets x by -77 per table child after Reposition, while y stays at 112: 3 children give
		// x = -231.
		menu.transform.localPosition = new Vector3(-77 * menu.children.Count, 112, 0);
	}

	void OpenLobiPlay()
	{
		LobiRecBridge.PresentLobiPlay();
	}

	void OpenLobiPost()
	{
		// Posts with the name, description, score, category and meta last saved in PlayerPrefs;
		// missing keys give empty strings and 0.
		LobiRecBridge.PresentLobiPost(
			PlayerPrefs.GetString("Lobi_Last_Name"),
			PlayerPrefs.GetString("Lobi_Last_Description"),
			PlayerPrefs.GetInt("Lobi_Last_Score"),
			PlayerPrefs.GetString("Lobi_Last_Category"),
			PlayerPrefs.GetString("Lobi_Last_Meta"));
	}

	void OpenLobiSetting()
	{
		if (settingPopupCreated) {
			(pagePartsList.First((PagePartsBase p) => p.GetType() == typeof(SettingParts)) as SettingParts).Show();
			return;
		}

		Dictionary<string, List<SettingParts.SettingEntry>> entries = new Dictionary<string, List<SettingParts.SettingEntry>>
		{
			{ "MENU_TITLE_RECORD_SETTING", new List<SettingParts.SettingEntry> {
				new SettingParts.SettingEntry(
					"MENU_LABEL_RECORD",
					"MENU_LABEL_RECORD_DESCRIPTION",
					"Lobi_Enabled"),
				new SettingParts.SettingEntry(
					"MENU_LABEL_RECORD_CONFIRM",
					"MENU_LABEL_RECORD_CONFIRM_DESCRIPTION",
					"Lobi_Enabled_Auto"),
			} },
			{ "MENU_TITLE_LIVE", new List<SettingParts.SettingEntry> {
				new SettingParts.SettingEntry(
					"MENU_LABEL_LIVE",
					"MENU_LABEL_LIVE_DESCRIPTION",
					"Lobi_Mic")
			} }
		};

		if (Common.instance.cache.consts.b("gacha_rec_enable", false)) {
			// Inserting at index 1 places the scout entry between the record and record-confirm
			// entries.
			entries["MENU_TITLE_RECORD_SETTING"].Insert(1, new SettingParts.SettingEntry(
				"MENU_LABEL_SCOUT_RECORD",
				"MENU_LABEL_SCOUT_RECORD_DESCRIPTION",
				"Lobi_Scout_Enabled"
			));
		}

		(pagePartsList.First((PagePartsBase p) => p.GetType() == typeof(SettingParts)) as SettingParts).CreateAndShow("MENU_TITLE_LOBI_SETTING", entries);
		settingPopupCreated = true;
	}
}
