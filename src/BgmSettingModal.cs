/*
 * Lists the fixed BGM categories as rows. Show destroys old rows in grid and instantiates prefab
 * for each entry. It hands each row its entry and this modal through BgmSettingRow.Show, hides the
 * last row's line, then repositions the grid and zooms in. CloseClick zooms the modal out.
 */
using UnityEngine;
using System.Collections.Generic;

public class BgmSettingModal : MonoBehaviour
{
	public class SettingEntry
	{
		public string Title;
		public string Description;
		public string SaveKey;
		public string DefaultBgmAssetName;
		public System.Action Callback;

		/// <summary>
		/// Title and description are localized here, and because entries is static this happens at
		/// type initialization, so Localization.instance must be usable by then.
		/// </summary>
		public SettingEntry (string title, string description, string savekey, string defaultBgmAssetName, System.Action callback = null)
		{
			this.Title = Localization.instance.Get(title);
			this.Description = Localization.instance.Get(description);
			this.SaveKey = savekey;
			this.Callback = callback;
			this.DefaultBgmAssetName = defaultBgmAssetName;
		}
	}

	public UIGrid grid;
	public GameObject prefab;

	public SelectModal selectModal;

	/// <summary>
	/// SaveKey names the PlayerPrefs key for a chosen asset; the default asset path plays when none
	/// is chosen.
	/// </summary>
	public static List<SettingEntry> entries = new List<SettingEntry>() {
		new SettingEntry("BGM_SETTING_REGULAR_TITLE", "BGM_SETTING_REGULAR_DESC", "Bgm_B2", "sound/B-2"),
		new SettingEntry("BGM_SETTING_QUEST_TITLE", "BGM_SETTING_QUEST_DESC", "Bgm_B4", "sound/B-4"),
		new SettingEntry("BGM_SETTING_QUEST_BOSS_TITLE", "BGM_SETTING_QUEST_BOSS_DESC", "Bgm_B5", "sound/B-5"),
		new SettingEntry("BGM_SETTING_GUILD_TITLE", "BGM_SETTING_GUILD_DESC", "Bgm_B3", "sound/B-3"),
		new SettingEntry("BGM_SETTING_GUILD_BATTLE_TITLE", "BGM_SETTING_GUILD_BATTLE_DESC", "Bgm_B6", "sound/B-6"),
	};

	public void Show()
	{
		foreach (Transform tr in grid.transform)
		{
			Destroy(tr.gameObject);
		}

		int cnt = 0;

		foreach(SettingEntry entry in entries)
		{
			GameObject clone = (GameObject)GameObject.Instantiate(prefab);
			clone.transform.parent = grid.transform;
			clone.transform.localPosition = Vector3.zero;
			clone.transform.localScale = Vector3.one;
			// Names 000, 001 and so on keep the sorted grid in list order. cnt is already
			// incremented when compared, so the last entry is the one where it equals
			// entries.Count.
			clone.name = (cnt++).ToString("D3");
			clone.SetActive(true);

			BgmSettingRow bgmSettingRow = clone.GetComponent<BgmSettingRow>();
			bgmSettingRow.Show(entry, this);

			if (cnt == entries.Count)
			{
				bgmSettingRow.HideLine();
			}
		}

		grid.sorted = true;
		grid.repositionNow = true;
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomIn(this.gameObject);
	}

	void CloseClick ()
	{
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomOut(this.gameObject);
	}
}
