/*
 * Runs the difficulty picker for a quest or a raid, with three buttons whose assets depend on the
 * mode. OnPrepare restores the last difficulty from PlayerPrefs, finds the quest document,
 * prepares the buttons and waits for page data. OnShow selects the restored difficulty through
 * DifficultyClick and fills the labels from either the raid document or the quest document.
 * StartClick may ask for confirmation first, then StartClickCore builds a Quest page message, and
 * StartClickCoreInternal opens the page and saves the difficulty if it changed. Shared state such
 * as difficulty, originalDifficulty and startClicked comes from QuestSelectPartsBase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class QuestSelectParts : QuestSelectPartsBase
{
	// =================================================================================
	// data member
	// =================================================================================

	Document questDoc_ = null;
	protected Document questDoc { get { return questDoc_; } set { questDoc_ = value; } }
	/// <summary>
	/// Raid data read from the "temp_raid_monster" cache entry in OnPrepare and again in OnShow;
	/// OnClose expires that entry.
	/// </summary>
	Document raidDocument = null;


	// =================================================================================
	// property
	// =================================================================================

	public bool isRaid { get { return page.pageMessage.Get("name") == "RaidQuestSelect"; } }


	// =================================================================================
	// event handler
	// =================================================================================

	public override IEnumerator OnPrepare()
	{
		if (isRaid)
		{
			// The option "prefs_key" overrides the default key, and NORMAL is used when nothing is
			// saved; StartClickCoreInternal writes back under the same key.
			originalDifficulty = (Difficulty)PlayerPrefs.GetInt(option.s("prefs_key", "RaidQuestDifficulty"), (int)Difficulty.NORMAL);
		}
		else
		{
			originalDifficulty = (Difficulty)PlayerPrefs.GetInt(option.s("prefs_key", "QuestDifficulty"), (int)Difficulty.NORMAL);
		}
		difficulty = originalDifficulty;

		// Searches the cache collection named by option "data_key" for the entry whose "id" equals
		// option "id".
		questDoc = common.cache.FindByKey(option.s("data_key", string.Empty), "id", option.s("id", string.Empty));

		// isHardMode is tested before isRaid, so the hard-mode short assets win even on a raid
		// page.
		if (isHardMode)
		{
			yield return StartCoroutine(normalButton.OnPrepare("common/mode-normal_short"));
			yield return StartCoroutine(hardButton.OnPrepare("common/mode-hard_short"));
			yield return StartCoroutine(veryHardButton.OnPrepare("common/mode-veryHard_short"));
		}
		else if (isRaid)
		{
			yield return StartCoroutine(normalButton.OnPrepare("common/mode-normal_raid_short"));
			yield return StartCoroutine(hardButton.OnPrepare("common/mode-hard_raid_short"));
			yield return StartCoroutine(veryHardButton.OnPrepare("common/mode-veryHard_raid_short"));
		}
		else
		{
			yield return StartCoroutine(normalButton.OnPrepare("common/mode-normal"));
			yield return StartCoroutine(hardButton.OnPrepare("common/mode-hard"));
			yield return StartCoroutine(veryHardButton.OnPrepare("common/mode-veryHard"));
		}

		normalButton.questSelectParts = this;
		hardButton.questSelectParts = this;
		veryHardButton.questSelectParts = this;

		if (isRaid)
		{
			// The raid document is read from the cache, so page data must be loaded before it is
			// read.
			while (!page.requireDataLoaded)
			{
				yield return 0;
			}

			raidDocument = Common.instance.cache.Get("temp_raid_monster");
			// An empty raid document cancels showing the page.
			if (raidDocument.Count <= 0)
			{
				Common.instance.CancelShowPage();
			}
		}
		while (!page.requireDataLoaded)
		{
			yield return 0;
		}
		yield break;
	}

	public override void OnClose()
	{
		Common.instance.cache.Expire("temp_raid_monster");
	}

	public override IEnumerator OnShow()
	{
		// DifficultyClick both sets difficulty and moves the highlight; any value not listed falls
		// back to the normal button.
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
		default:
			DifficultyClick(normalButton.gameObject);
			break;
		}

		if (isRaid)
		{
			raidDocument = Common.instance.cache.Get("temp_raid_monster");
			Common.instance.header.UpdateTitleLabel(raidDocument.s("header_str"));
			transform.Find("StartButton/Label").GetComponent<UILabel>().text = Localization.instance.Get("BATTLEQUESTSELECTPARTS_BTN_RAID_QUEST_START"); 

			// The same format string gets each difficulty option's time_limit and cost, from
			// "normal", "hard" and "very_hard".
			var format = Localization.instance.Get("C_BATTLEQUESTSELECTPARTS_STATE_BATTLE_QUEST_INFO_FOR_RAID");
			var doc = raidDocument.doc("difficulty_options").doc("normal");
			normalButton.apLabel.text = string.Format(format, doc.s("time_limit"), doc.s("cost"));
			doc = raidDocument.doc("difficulty_options").doc("hard");
			hardButton.apLabel.text = string.Format(format, doc.s("time_limit"), doc.s("cost"));
			doc = raidDocument.doc("difficulty_options").doc("very_hard");
			veryHardButton.apLabel.text = string.Format(format, doc.s("time_limit"), doc.s("cost"));

			// MEMO: 全部のweaponRateLabelsを表示
			ShowWeaponRateLabels(Common.instance.cache.Get("battle_weapon_rate"));

			// クエストの制限テキスト
			transform.Find("QuestLimitBase/Gauge/BarSprite").GetComponent<UISprite>().fillAmount = raidDocument.f("point") / raidDocument.f("max_point");
			transform.Find("QuestLimitBase/Gauge/ValueLabel").GetComponent<UILabel>().text = raidDocument.l("point").ToString("N0");

			// MEMO: 1個目、挑戦ユーザー名
			var label = questLimitLabels[0];
			label.text = string.Format(Localization.instance.Get("RAID_QUEST_SELECT_PARTS_NAME_HEADER"), raidDocument.s("user_name"));
			var initialPower = raidDocument.i("initial_power");
			// When initial_power is zero or less, the second limit label is left unchanged.
			if (0 < initialPower)
			{
				// MEMO: 2個目、初期戦力
				label = questLimitLabels[1];
				label.text = string.Format(Localization.instance.Get("RAID_QUEST_SELECT_PARTS_SP_HEADER"), initialPower.ToString("N0"));
			}
			// MEMO: 3個目、残り時間 or クリア済み
			label = questLimitLabels[2];
			// A point total of zero or less counts as cleared: the label turns red and the start
			// button is disabled.
			if (raidDocument.l("point") <= 0)
			{
				label.text = Localization.instance.Get("RAID_CLEARED");
				label.color = new Color(1.0f, 0.28f, 0.28f);
				// MEMO: クリア済みならクエスト開始ボタンを無効にする
				startButton.isEnabled = false;
			}
			else
			{
				var countDownLabel = label.gameObject.AddComponent<CountDownLabel>();

				// The countdown runs toward expired_at; once the remaining time reaches zero or
				// below, the label turns red and starting is blocked.
				countDownLabel.callback = delegate(long _timeDiff)
				{
					if (_timeDiff <= 0)
					{
						label.color = new Color(1.0f, 0.28f, 0.28f);
						// MEMO: クエスト期間外ならクエスト開始ボタンを無効にする
						startButton.isEnabled = false;
					}
				};
				countDownLabel.SetTime(raidDocument.l("expired_at"), Localization.instance.Get("RAID_TIME_EXPIRED"));
			}
		}
		else
		{
			// Each button gets its AP cost from use_ap_map, its clear count and the user's current
			// AP.
			var _ap = Common.instance.cache.Get("user").i("ap");
			var _apDoc = questDoc.doc("use_ap_map");
			normalButton.UpdateContents(_apDoc.i("normal"), questDoc.i("normal_clear"), _ap);
			hardButton.UpdateContents(_apDoc.i("hard"), questDoc.i("hard_clear"), _ap);
			veryHardButton.UpdateContents(_apDoc.i("very_hard"), questDoc.i("very_hard_clear"), _ap);

			ShowWeaponRateLabels(questDoc, difficultyToString);
			ShowQuestLimitLabels(questDoc);
			SetQuestLimitModal(questDoc);
		}

		yield break;
	}

	// =================================================================================
	// function
	// =================================================================================

	public virtual void StartClick()
	{
		// Nothing starts until a difficulty has a non-empty string form, and startClicked blocks a
		// second start while one is in progress.
		if (difficultyToString == string.Empty)
		{
			return;
		}

		if (startClicked)
		{
			return;
		}

		// over_difficulty_try_confirm
		if (!isRaid)
		{
			// A normal quest not yet cleared on NORMAL asks the player to confirm a harder try,
			// and StartClickCore runs only from the modal's yes. Any other difficulty leaves the
			// name empty.
			if (questDoc.i("normal_clear") <= 0 && difficulty != Difficulty.NORMAL)
			{
				var _difficultyName = string.Empty;
				switch (difficulty)
				{
				case Difficulty.HARD:
					_difficultyName = Localization.instance.Get("C_QUESTSELECTPARTS_CONST_DIFFICULTY_HARD");
					break;
				case Difficulty.VERY_HARD:
					_difficultyName = Localization.instance.Get("C_QUESTSELECTPARTS_CONST_DIFFICULTY_VERY_HARD");
					break;
				}
				var confirmMessage = string.Format(Localization.instance.Get("C_QUESTSELECTPARTS_INFO_OVER_DIFFICULTY_TRY_CONF"), _difficultyName);
				Common.instance.modal.ShowYesNoModal(Localization.instance.Get("COMMON_TITLE_CONFIRM")
					, confirmMessage
					, StartClickCore);
				return;
			}
		}

		StartClickCore();
	}

	void StartClickCore()
	{
		// The flag is cleared only by the next page's OnCancelPrepare callback below.
		startClicked = true;

		string msg;
		if (isRaid)
		{
			// A raid message carries mode=raid and the raid document's id instead of the quest id.
			msg = "name=Quest&base=Quest/Quest&tipsLoading=true&difficulty_id=" + difficultyToString + "&mode=raid&id=" + raidDocument.s("id");
		}
		else
		{
			msg = "name=Quest&base=Quest/Quest&mode=quest&tipsLoading=true&id=" + questDoc.s("id") + "&difficulty_id=" + difficultyToString;
			msg += page.CreatePartsMessageQuery();
		}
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

		// Saves only when the pick differs from the value loaded in OnPrepare, and uses the same
		// key it was loaded from.
		if (originalDifficulty != difficulty)
		{
			if (isRaid)
			{
				PlayerPrefs.SetInt(option.s("prefs_key", "RaidQuestDifficulty"), (int)difficulty);
			}
			else
			{
				PlayerPrefs.SetInt(option.s("prefs_key", "QuestDifficulty"), (int)difficulty);
			}
			PlayerPrefs.Save();
		}
	}

	public void DifficultyClick(GameObject go)
	{
		var duration = 0.15f;

		selectedGo.SetActive(true);

		// If go matches no button, difficulty stays as it was but the highlight still moves to go.
		if (go == normalButton.gameObject)
		{
			difficulty = Difficulty.NORMAL;
		}
		else if (go == hardButton.gameObject)
		{
			difficulty = Difficulty.HARD;
		}
		else if (go == veryHardButton.gameObject)
		{
			difficulty = Difficulty.VERY_HARD;
		}

		if (!isRaid)
		{
			// Normal quests refresh the weapon rates for each difficulty, while raids show all
			// rates once in OnShow.
			ShowWeaponRateLabels(questDoc, difficultyToString);
		}

		var pos = go.transform.localPosition;
		// The highlight slides to the button's x and y over 0.15 seconds, with z fixed at -3.
		TweenPosition.Begin(selectedGo, duration, new Vector3(pos.x, pos.y, -3.0f));
	}

	/// <summary>
	/// Opens the RaidMembers page with method=Stack and passes the raid's member_option document to
	/// it.
	/// </summary>
	void RaidHelpClicked()
	{
		var document = raidDocument.doc("member_option");
		var message = "name=RaidMembers&method=Stack";
		var nextMessage = new PageMessage(message);

		Common.instance.ShowPage(nextMessage, document);
	}
}
