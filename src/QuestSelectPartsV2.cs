/*
 * Runs the daily quest difficulty picker with four buttons, normal, hard, very hard and
 * impossible. A cached condition document can disable any of them. OnPrepare picks each button's
 * asset from its enabled state, then loads the weekday's daily quest list from "/quests/daily"
 * unless a "quests_key" option or a cached entry supplies it. It then restores the saved
 * difficulty, moving it to the first enabled one when needed. dailyQuests.docList is indexed by
 * the difficulty's integer value, and OnShow, DifficultyClick and StartClickCore all read their
 * quest entries from it.
 */
using UnityEngine;
using System.Collections;

public class QuestSelectPartsV2 : QuestSelectPartsBase
{
	// =================================================================================
	// data member
	// =================================================================================

	public int currentQuestId = 0;

	/// <summary>
	/// Cached document named by option "condition_key"; its asset_N_enable flags default to true
	/// when missing.
	/// </summary>
	Document conditionDoc = null;

	/// <summary>
	/// The entries are expected in button order: index 0 normal, 1 hard, 2 very hard, 3 impossible.
	/// </summary>
	public Document dailyQuests = null;

	/// <summary>
	/// All four stay enabled unless OnPrepare finds a condition document.
	/// </summary>
	bool normalEnable = true;
	bool hardEnable = true;
	bool veryHardEnable = true;
	bool impossibleEnable = true;

	// =================================================================================
	// event handler
	// =================================================================================

	public override IEnumerator OnPrepare()
	{
		while (!page.requireDataLoaded)
		{
			yield return 0;
		}
		
		if (option.has("condition_key"))
		{
			conditionDoc = Common.instance.cache.Get(option.s("condition_key"));
			normalEnable = conditionDoc.b("asset_1_enable", true);
			hardEnable = conditionDoc.b("asset_2_enable", true);
			veryHardEnable = conditionDoc.b("asset_3_enable", true);
			impossibleEnable = conditionDoc.b("asset_4_enable", true);
		}

		var _asset1 = string.Empty;
		var _asset2 = string.Empty;
		var _asset3 = string.Empty;
		var _asset4 = string.Empty;

		// A disabled button reads its asset from the "_disable" option key. Both keys fall back to
		// the same default daily asset when the option lacks them.
		_asset1 = normalEnable ? "asset_1" : "asset_1_disable";
		_asset2 = hardEnable ? "asset_2" : "asset_2_disable";
		_asset3 = veryHardEnable ? "asset_3" : "asset_3_disable";
		_asset4 = impossibleEnable ? "asset_4" : "asset_4_disable";

		yield return StartCoroutine(normalButton.OnPrepare(option.s(_asset1, "common/mode-normal_daily")));
		yield return StartCoroutine(hardButton.OnPrepare(option.s(_asset2, "common/mode-hard_daily")));
		yield return StartCoroutine(veryHardButton.OnPrepare(option.s(_asset3, "common/mode-veryHard_daily")));
		yield return StartCoroutine(impossibleButton.OnPrepare(option.s(_asset4, "common/mode-extraHard2_daily")));

		normalButton.questSelectParts = this;
		hardButton.questSelectParts = this;
		veryHardButton.questSelectParts = this;
		impossibleButton.questSelectParts = this;

		while (!page.requireDataLoaded)
		{
			yield return 0;
		}

		var _dataKey = option.s("quests_key", string.Empty);
		if (_dataKey == string.Empty)
		{
			// DayOfWeek counts from Sunday as 0, so a Wednesday gives the key "daily_quests_3".
			var _wday = ((int)Common.Now.DayOfWeek).ToString("d");
			_dataKey = "daily_quests_" + _wday;
			if (!Common.instance.cache.Has(_dataKey))
			{
				bool _useCache = true;
				bool _clearCache = false;
				var _request = Common.instance.cache.DataLoad(
					_dataKey,
					"/quests/daily",
					_useCache,
					_clearCache);

				// Polls once per frame. It leaves the loop when the request is prepared and
				// successful, and cancels the page as soon as IsRequestSuccess reports false.
				while (true)
				{
					if (_request.IsPrepared() && _request.IsRequestSuccess())
					{
						break;
					}
					else if (!_request.IsRequestSuccess())
					{
						Common.instance.CancelShowPage();
						yield break;
					}

					yield return 0;
				}
			}
		}

		dailyQuests = Common.instance.cache.Get(_dataKey);

		originalDifficulty = (Difficulty)PlayerPrefs.GetInt(option.s("prefs_key", "DailyQuestDifficulty"), (int)Difficulty.NORMAL);
		// A saved difficulty that is now disabled is replaced by the first enabled one in button
		// order. If none is enabled, the saved value is kept.
		if (!DifficultyEnable(originalDifficulty))
		{
			if (normalEnable)
			{
				originalDifficulty = Difficulty.NORMAL;
			}
			else if (hardEnable)
			{
				originalDifficulty = Difficulty.HARD;
			}
			else if (veryHardEnable)
			{
				originalDifficulty = Difficulty.VERY_HARD;
			}
			else if (impossibleEnable)
			{
				originalDifficulty = Difficulty.IMPOSSIBLE;
			}
		}
		difficulty = originalDifficulty;

		// The list must hold an entry at the difficulty's index; for example, a difficulty value
		// of 2 needs at least 3 entries, or the page fails with a modal.
		if (dailyQuests.docList.Count < ((int)difficulty + 1))
		{
			common.modal.ShowPageFailedModal();
			Common.instance.CancelShowPage();
			yield break;
		}

		yield break;
	}

	/// <summary>
	/// Any difficulty outside the four listed counts as disabled.
	/// </summary>
	private bool DifficultyEnable(Difficulty difficulty)
	{
		switch (difficulty)
		{
		case Difficulty.NORMAL:
			return normalEnable;
		case Difficulty.HARD:
			return hardEnable;
		case Difficulty.VERY_HARD:
			return veryHardEnable;
		case Difficulty.IMPOSSIBLE:
			return impossibleEnable;
		}

		return false;
	}

	public override IEnumerator OnShow()
	{
		// Any value not listed falls back to the normal button.
		switch (difficulty)
		{
		case Difficulty.NORMAL:
			DifficultyClick(normalButton.gameObject);
			break;
		case Difficulty.HARD:
			DifficultyClick(hardButton.gameObject);
			break;
		case Difficulty.VERY_HARD:
			DifficultyClick(veryHardButton.gameObject);
			break;
		case Difficulty.IMPOSSIBLE:
			DifficultyClick(impossibleButton.gameObject);
			break;
		default:
			DifficultyClick(normalButton.gameObject);
			break;
		}

		var _ap = Common.instance.cache.Get("user").i("ap");
		// All four entries are indexed directly, each giving its AP cost, clear count and the
		// user's current AP.
		normalButton.UpdateContents(dailyQuests.docList[0].i("use_ap"), dailyQuests.docList[0].i("clear_count"), _ap);
		hardButton.UpdateContents(dailyQuests.docList[1].i("use_ap"), dailyQuests.docList[1].i("clear_count"), _ap);
		veryHardButton.UpdateContents(dailyQuests.docList[2].i("use_ap"), dailyQuests.docList[2].i("clear_count"), _ap);
		impossibleButton.UpdateContents(dailyQuests.docList[3].i("use_ap"), dailyQuests.docList[3].i("clear_count"), _ap);

		yield break;
	}

	// =================================================================================
	// function
	// =================================================================================

	public virtual void StartClick()
	{
		// Blocks a second start until the next page's OnCancelPrepare clears the flag.
		if (startClicked)
		{
			return;
		}
		startClicked = true;

		StartClickCore();
	}
	
	void StartClickCore()
	{
		startClicked = true;

		// The selected difficulty's integer value picks the quest entry; the message sends only
		// its id and no difficulty.
		var doc = dailyQuests.docList[(int)difficulty];

		string msg = "name=Quest&base=Quest/Quest&mode=quest&tipsLoading=true&id=" + doc.s("id");
		msg += page.CreatePartsMessageQuery();

		StartClickCoreInternal(msg);
	}
	
	void StartClickCoreInternal(string _msg)
	{
		var nextMessage = new PageMessage(_msg);

		var nextPage = Common.instance.ShowPage(nextMessage);
		nextPage.SetCallback("OnCancelPrepare", delegate(System.Object _object)
		{
			startClicked = false;
		});

		// Saved only when the pick differs from what OnPrepare restored.
		if (originalDifficulty != difficulty)
		{
			PlayerPrefs.SetInt(option.s("prefs_key", "DailyQuestDifficulty"), (int)difficulty);
			PlayerPrefs.Save();
		}
	}
	
	public void DifficultyClick(GameObject go)
	{
		var duration = 0.15f;

		selectedGo.SetActive(true);

		// Clicking a disabled button returns after the highlight is activated but before it moves,
		// so difficulty and currentQuestId keep their values.
		if (go == normalButton.gameObject)
		{
			if (!normalEnable)
			{
				return;
			}
			difficulty = Difficulty.NORMAL;
			ShowWeaponRateLabels(dailyQuests.docList[0], "normal");
			// currentQuestId always follows the selected entry's id.
			currentQuestId = dailyQuests.docList[0].i("id");
		}
		else if (go == hardButton.gameObject)
		{
			if (!hardEnable)
			{
				return;
			}
			difficulty = Difficulty.HARD;
			ShowWeaponRateLabels(dailyQuests.docList[1], "normal");
			currentQuestId = dailyQuests.docList[1].i("id");
		}
		else if (go == veryHardButton.gameObject)
		{
			if (!veryHardEnable)
			{
				return;
			}
			difficulty = Difficulty.VERY_HARD;
			ShowWeaponRateLabels(dailyQuests.docList[2], "normal");
			currentQuestId = dailyQuests.docList[2].i("id");
		}
		else if (go == impossibleButton.gameObject)
		{
			if (!impossibleEnable)
			{
				return;
			}
			difficulty = Difficulty.IMPOSSIBLE;
			ShowWeaponRateLabels(dailyQuests.docList[3], "normal");
			currentQuestId = dailyQuests.docList[3].i("id");
		}

		var pos = go.transform.localPosition;
		TweenPosition.Begin(selectedGo, duration, new Vector3(pos.x, pos.y, -3.0f));
	}
}
