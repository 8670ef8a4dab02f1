/*
 * Daily quest screen with four difficulty buttons. OnPrepare loads each button's texture in turn
 * and waits for the page's required data. Without a quests_key it loads today's daily quest list
 * into the cache, then restores the last difficulty from PlayerPrefs. OnShow selects that
 * difficulty and fills each button from docList entries 0 to 3. StartClick opens the Quest page
 * for the selected entry and saves the difficulty if it changed.
 */
using UnityEngine;
using System.Collections;

public class DailyQuestSelectParts : QuestSelectPartsBase {
	public Document dailyQuests;

	public override IEnumerator OnPrepare () {
		yield return StartCoroutine(normalButton.OnPrepare("common/mode-normal_daily"));
		yield return StartCoroutine(hardButton.OnPrepare("common/mode-hard_daily"));
		yield return StartCoroutine(veryHardButton.OnPrepare("common/mode-veryHard_daily"));
		yield return StartCoroutine(impossibleButton.OnPrepare("common/mode-extraHard2_daily"));
		
		normalButton.questSelectParts = this;
		hardButton.questSelectParts = this;
		veryHardButton.questSelectParts = this;
		impossibleButton.questSelectParts = this;

		// The quest request waits until the page's required data has loaded.
		while (!page.requireDataLoaded) {
			yield return 0;
		}

		string dataKey = option.s("quests_key");
		if (dataKey == string.Empty) {
			// E.g. on a Wednesday the cache key is "daily_quests_3"; an existing cached entry is
			// reused without a request.
			string wday = ((int)Common.Now.DayOfWeek).ToString("d");
			dataKey = "daily_quests_" + wday;
			if (!Common.instance.cache.Has(dataKey)) {
				Document request = Common.instance.cache.DataLoad(dataKey, "/quests/daily");
				while (true) {
					// Stops polling once the request is prepared and successful; a poll where it
					// is not successful cancels the page and ends preparation.
					if (request.IsPrepared() && request.IsRequestSuccess()) {
						break;
					} else if (!request.IsRequestSuccess()) {
						Common.instance.CancelShowPage();
						yield break;
					}
					yield return 0;
				}
			}
		}
		
		dailyQuests = Common.instance.cache.Get(dataKey);
		
		// The stored int is cast to Difficulty, with 0 as the default when nothing was saved.
		originalDifficulty = (QuestSelectPartsBase.Difficulty)PlayerPrefs.GetInt(option.s("prefs_key", "DailyQuestDifficulty"), 0);
		difficulty = originalDifficulty;

		// The chosen difficulty needs a list entry; e.g. VERY_HARD at index 2 needs at least 3
		// quests, else the failure modal is shown and the page is cancelled.
		if(dailyQuests.docList.Count < (int)difficulty + 1) {
			common.modal.ShowPageFailedModal();
			common.CancelShowPage();
			yield break;
		}
	}
	
	public override IEnumerator OnShow () {
		// Any unknown stored value falls back to the normal button.
		switch (difficulty) {
		case QuestSelectPartsBase.Difficulty.NORMAL:
			DifficultyClick(normalButton.gameObject);
			break;
		case QuestSelectPartsBase.Difficulty.HARD:
			DifficultyClick(hardButton.gameObject);
			break;
		case QuestSelectPartsBase.Difficulty.VERY_HARD:
			DifficultyClick(veryHardButton.gameObject);
			break;
		case QuestSelectPartsBase.Difficulty.IMPOSSIBLE:
			DifficultyClick(impossibleButton.gameObject);
			break;
		default:
			DifficultyClick(normalButton.gameObject);
			break;
		}

		// The user's current AP from the cache decides each button's isEnable.
		int ap = Common.instance.cache.Get("user").i("ap");
		normalButton.UpdateContents(dailyQuests.docList[0].i("use_ap"), dailyQuests.docList[0].i("clear_count"), ap);
		hardButton.UpdateContents(dailyQuests.docList[1].i("use_ap"), dailyQuests.docList[1].i("clear_count"), ap);
		veryHardButton.UpdateContents(dailyQuests.docList[2].i("use_ap"), dailyQuests.docList[2].i("clear_count"), ap);
		impossibleButton.UpdateContents(dailyQuests.docList[3].i("use_ap"), dailyQuests.docList[3].i("clear_count"), ap);

		yield break;
	}
	
	public virtual void StartClick () {
		// Blocks repeated launches; the page's OnCancelPrepare callback clears the flag so the
		// user can try again.
		if (startClicked) {
			return;
		}
		
		startClicked = true;
		
		Document selectedDoc = dailyQuests.docList[(int)difficulty];
		string msg = "name=Quest&base=Quest/Quest&mode=quest&tipsLoading=true&id=" + selectedDoc.s("id");
		// Carries this page's parts query into the Quest page message.
		msg += page.CreatePartsMessageQuery();
		
		StartClickCoreInternal(msg);
	}
	
	private void StartClickCoreInternal (string _msg) {
		PageMessage msg = new PageMessage(_msg);
		PageBase p = common.ShowPage(msg);
		p.SetCallback("OnCancelPrepare", delegate(object _object) {
			startClicked = false;
		});
		
		// PlayerPrefs is written only when the choice differs from the value loaded in OnPrepare.
		if (originalDifficulty != difficulty) {
			PlayerPrefs.SetInt(option.s("prefs_key", "DailyQuestDifficulty"), (int)difficulty);
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Sets difficulty from the clicked button and tweens the selectedGo marker to its position at
	/// z -3 over 0.15 s. For an unknown object the difficulty stays unchanged but the marker still
	/// moves.
	/// </summary>
	public void DifficultyClick (GameObject go) {
		float duration = 0.15f;
		
		selectedGo.SetActive(true);
		
		if (go == normalButton.gameObject) {
			difficulty = QuestSelectPartsBase.Difficulty.NORMAL;
			ShowWeaponRateLabels(dailyQuests.docList[0], "normal");
		} else if (go == hardButton.gameObject) {
			difficulty = QuestSelectPartsBase.Difficulty.HARD;
			ShowWeaponRateLabels(dailyQuests.docList[1], "normal");
		} else if (go == veryHardButton.gameObject) {
			difficulty = QuestSelectPartsBase.Difficulty.VERY_HARD;
			ShowWeaponRateLabels(dailyQuests.docList[2], "normal");
		} else if (go == impossibleButton.gameObject) {
			difficulty = QuestSelectPartsBase.Difficulty.IMPOSSIBLE;
			ShowWeaponRateLabels(dailyQuests.docList[3], "normal");
		}
		
		Vector3 pos = go.transform.localPosition;
		TweenPosition.Begin(selectedGo, duration, new Vector3(pos.x, pos.y, -3));
	}
}
