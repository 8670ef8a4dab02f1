/*
 * Runs the battle quest difficulty picker. OnPrepare restores the last difficulty from PlayerPrefs
 * and prepares three buttons. OnShow sets the header title and per-difficulty labels, depending on
 * whether the parent page is GuildTop (a battle against the selected guilds) or a GuildDeck (a
 * self battle). DifficultyClick moves the selection marker, and StartClick builds a query message
 * and opens the Quest page. guildTop or guildDeck is assigned only in OnShow and read in
 * StartClick, so OnShow must run first. startClicked blocks repeat taps until the opened page
 * reports OnCancelPrepare.
 */
using UnityEngine;
using System;
using System.Collections;

public class BattleQuestSelectParts : QuestSelectPartsBase
{
	public GameObject arrowGo;
	private GuildTop guildTop;
	private GuildDeck guildDeck;

	public override IEnumerator OnPrepare()
	{
		// The PlayerPrefs key can be overridden by the option "prefs_key". A stored value outside
		// the enum reaches the default case in OnShow and selects normal.
		originalDifficulty = (Difficulty)PlayerPrefs.GetInt(option.s("prefs_key", "BattleQuestDifficulty"), 0);
		difficulty = originalDifficulty;

		yield return StartCoroutine(normalButton.OnPrepare("common/mode-normal"));
		yield return StartCoroutine(hardButton.OnPrepare("common/mode-hard"));
		yield return StartCoroutine(veryHardButton.OnPrepare("common/mode-veryHard"));
		// The back-references are set only after all three prepares have completed.
		normalButton.questSelectParts = this;
		hardButton.questSelectParts = this;
		veryHardButton.questSelectParts = this;
	}

	public override IEnumerator OnShow()
	{
		string title;

		// Any parent that is not a GuildTop is cast to GuildDeck; the cast throws for any other
		// page type.
		if (page.parentPage is GuildTop)
		{
			guildTop = (GuildTop)page.parentPage;
			// At least one guild must be selected. With 3 selected, the title gets the extra
			// format applied to 2.
			title = guildTop.SelectedGuilds[0].document.s("name");
			int selectedCount = guildTop.SelectedGuilds.Count;
			if (selectedCount > 1)
			{
				title += string.Format(Localization.instance.Get("C_GUILDHOMEICON_INFO_GUILD_BATTLE_OTHER_FORMAT"),
										selectedCount - 1);
			}
		}
		else
		{
			guildDeck = (GuildDeck)page.parentPage;
			title = Localization.instance.Get("C_BATTLE_SELECT_TRY_HEADER_TITLE");
		}

	    SingletonAppMonoBehaviour<Common>.instance.header.UpdateTitleLabel(title, "- Battle -");

		// Clicking the stored difficulty's button places the marker; it re-assigns the same
		// difficulty.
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

		Document received;

		if (page.parentPage is GuildTop)
		{
			// The guild battle format takes interval and rate, while the self-try format takes
			// interval only.
			string stateFormat = Localization.instance.Get("C_BATTLEQUESTSELECTPARTS_STATE_BATTLE_QUEST_INFO");
			received = SingletonAppMonoBehaviour<Common>.instance.cache.consts.doc("battle_difficulty").doc("normal");
			normalButton.apLabel.text = string.Format(stateFormat, received.s("interval"), received.s("rate"));
			received = SingletonAppMonoBehaviour<Common>.instance.cache.consts.doc("battle_difficulty").doc("hard");
			hardButton.apLabel.text = string.Format(stateFormat, received.s("interval"), received.s("rate"));
			received = SingletonAppMonoBehaviour<Common>.instance.cache.consts.doc("battle_difficulty").doc("very_hard");
			veryHardButton.apLabel.text = string.Format(stateFormat, received.s("interval"), received.s("rate"));
		}
		else
		{
			string stateFormat = Localization.instance.Get("C_BATTLEQUESTSELECTPARTS_STATE_BATTLE_QUEST_INFO_FOR_SELF_TRY");
			received = SingletonAppMonoBehaviour<Common>.instance.cache.consts.doc("battle_difficulty").doc("normal");
			normalButton.apLabel.text = string.Format(stateFormat, received.s("interval"));
			received = SingletonAppMonoBehaviour<Common>.instance.cache.consts.doc("battle_difficulty").doc("hard");
			hardButton.apLabel.text = string.Format(stateFormat, received.s("interval"));
			received = SingletonAppMonoBehaviour<Common>.instance.cache.consts.doc("battle_difficulty").doc("very_hard");
			veryHardButton.apLabel.text = string.Format(stateFormat, received.s("interval"));
		}

		ShowWeaponRateLabels(SingletonAppMonoBehaviour<Common>.instance.cache.Get("battle_weapon_rate"));

		yield break;
	}

	public void StartClick()
	{
		// startClicked is reset only by the opened page's OnCancelPrepare callback.
		if (startClicked) { return; }
		startClicked = true;

		Document guildDocument;
		string message;

		if (page.parentPage is GuildTop)
		{
			guildDocument = guildTop.SelectedGuilds[0].document;
			message = string.Format("name=Quest&base=Quest/Quest&tipsLoading=true&difficulty_id={0}&mode=battle", difficultyToString);
		}
		else
		{
			guildDocument = SingletonAppMonoBehaviour<Common>.instance.cache.Get("guild");
			message = string.Format("name=Quest&base=Quest/Quest&tipsLoading=true&difficulty_id={0}&mode=self_battle", difficultyToString);
		}

		string guildId = guildDocument.s("id");
		if (guildId == string.Empty) { return; }	// ギルドに入っていない
		message += string.Format("&guild_id={0}", guildId);

		// The first guild goes in guild_id and the others are numbered from 1. Selected ids A, B,
		// C give guild_id=A&guild_id_1=B&guild_id_2=C, and entries with id A are skipped.
		int index = 1;
		if (page.parentPage is GuildTop)
		{
			foreach (GuildHomeIcon guild in guildTop.SelectedGuilds)
			{
				if (guild.document.s("id") == guildId)
				{
					continue;
				}

				message += string.Format("&guild_id_{0}={1}", index++, guild.document.s("id"));
			}
		}
		else
		{
			// Commas are stripped, and "%" too for the pray value, so "1,200" becomes 1200 and
			// "15%" becomes 15.
			message += string.Format("&h={0}", guildDeck.helpList.selectedTitle.Replace(",", string.Empty));
			message += string.Format("&p={0}", guildDeck.prayList.selectedTitle.Replace("%", string.Empty).Replace(",", string.Empty));
		}

		message += page.CreatePartsMessageQuery();

		StartClickCoreInternal(message);
	}

	private void StartClickCoreInternal(string _msg)
	{
		PageMessage message = new PageMessage(_msg);
		PageBase page = common.ShowPage(message);
		page.SetCallback("OnCancelPrepare", delegate(object _object) {
			startClicked = false;
		});

		// The difficulty is saved only when it differs from the loaded one, right after the page
		// is shown.
		if (originalDifficulty != difficulty)
		{
			PlayerPrefs.SetInt(option.s("prefs_key", "BattleQuestDifficulty"), (int)difficulty);
			PlayerPrefs.Save();
		}
	}

	public void DifficultyClick(GameObject go)
	{
		const float duration = 0.150f;

		// The marker tweens over 0.15 s to the clicked button's x and y at z -3. An unrecognized
		// object still moves the marker but leaves difficulty unchanged.
		selectedGo.SetActive(true);
		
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
		
		Vector3 vec = go.transform.localPosition;
		TweenPosition.Begin(selectedGo, duration, new Vector3(vec.x, vec.y, -3));
	}
}
