/*
 * Shows one BGM category and lets the user pick its track from the cached "user_bgm_options" list,
 * where the option with id -1 stands for the category default. Show resolves the current choice
 * from PlayerPrefs. ButtonClick opens the shared select modal with three callbacks. The preview
 * callback plays a track and marks its playing icon. The confirm callback saves or clears the
 * PlayerPrefs key and restores the page's BGM, and the cancel callback restores the page's BGM.
 */
using UnityEngine;

public class BgmSettingRow : MonoBehaviour
{
	public BgmSettingModal modal;

	private BgmSettingModal.SettingEntry entry;

	private Document selectedOption;
	private Document bgmOptions;

	public void Show(BgmSettingModal.SettingEntry entry, BgmSettingModal modal)
	{
		this.modal = modal;
		this.entry = entry;

		transform.Find("Title").GetComponent<UILabel>().text = entry.Title;
		transform.Find("Desc").GetComponent<UILabel>().text = entry.Description;
		
		bgmOptions = SingletonAppMonoBehaviour<Common>.instance.cache.Get("user_bgm_options");

		string saveKey = PlayerPrefs.GetString(entry.SaveKey);
		// A saved asset that is not in the options leaves selectedOption null; ButtonClick then
		// checks no row.
		if (saveKey != string.Empty)
		{
			// If several options share the asset id, the last match wins.
			foreach (Document doc in bgmOptions.docs("options"))
			{
				if (doc.s("asset_id") == saveKey)
				{
					selectedOption = doc;
					transform.Find("Select/Label").GetComponent<UILabel>().text = doc.s("name");
				}
			}
		}
		else
		{
			// With no saved key, the id -1 option is treated as selected.
			foreach (Document doc in bgmOptions.docs("options"))
			{
				if (doc.i("id") == -1)
				{
					selectedOption = doc;
					transform.Find("Select/Label").GetComponent<UILabel>().text = doc.s("name");
				}
			}
		}
	}

	void ButtonClick()
	{
		modal.selectModal.Init(
			SingletonAppMonoBehaviour<Common>.instance.cache.Get("user_bgm_options"),
			delegate(Document doc)
			{
				// Preview ignores options carrying a page_message.
				if (doc.has("page_message"))
				{
					return;
				}
				if (doc.i("id") == -1)
				{
					SingletonAppMonoBehaviour<Common>.instance.audioManager.WaitAndPlayBgm(entry.DefaultBgmAssetName);
					foreach (SelectModalRow row in modal.selectModal.rows)
					{
						Transform iconTr = row.transform.Find("PlayingIconTexture");
						if (iconTr != null)
						{
							iconTr.gameObject.SetActive(false);
						}
					}
					// The default track's display name is looked up in default_track_names by
					// asset path, for example "sound/B-2".
					modal.transform.Find("SelectModal/PlayingLabel").GetComponent<UILabel>().text = "♪ " + bgmOptions.doc("default_track_names").s(entry.DefaultBgmAssetName);
				}
				else
				{
					// Asset ids are prefixed with "sound/", like the default paths.
					SingletonAppMonoBehaviour<Common>.instance.audioManager.WaitAndPlayBgm("sound/" + doc.s("asset_id"));
					foreach (SelectModalRow row in modal.selectModal.rows)
					{
						// Ids are compared as strings here but as ints in the preselection loop
						// below.
						if (row.option.s("id") == doc.s("id"))
						{
							row.transform.Find("PlayingIconTexture").gameObject.SetActive(true);
							modal.transform.Find("SelectModal/PlayingLabel").GetComponent<UILabel>().text = "♪ " + doc.s("name");
						}
						else
						{
							Transform iconTr = row.transform.Find("PlayingIconTexture");
							if (iconTr != null)
							{
								iconTr.gameObject.SetActive(false);
							}
						}
					}
				}
			},
			delegate(Document doc)
			{
				if (doc.i("id") == -1)
				{
					// Choosing the default deletes the key, so the next Show falls back to the id
					// -1 option.
					PlayerPrefs.DeleteKey(entry.SaveKey);
				}
				else
				{
					PlayerPrefs.SetString(entry.SaveKey, doc.s("asset_id"));
				}
				selectedOption = doc;
				transform.Find("Select/Label").GetComponent<UILabel>().text = doc.s("name");
				// After a confirm, the current page's own BGM replaces the preview.
				SingletonAppMonoBehaviour<Common>.instance.audioManager.WaitAndPlayBgm(SingletonAppMonoBehaviour<Common>.instance.currentPage.GetOptionBgm());
			},
			delegate(Document doc)
			{
				SingletonAppMonoBehaviour<Common>.instance.audioManager.WaitAndPlayBgm(SingletonAppMonoBehaviour<Common>.instance.currentPage.GetOptionBgm());
			}
		);
		modal.selectModal.Show();

		// 選択しているものにチェック
		foreach (SelectModalRow row in modal.selectModal.rows)
		{
			// The preselection runs after Show and marks the saved option's row.
			if (selectedOption != null && row.option.i("id") == selectedOption.i("id"))
			{
				modal.selectModal.RowClick(selectedOption, row);
			}
		}
	}

	public void HideLine()
	{
		transform.Find("Line").gameObject.SetActive(false);
	}
}
