/*
 * A menu page whose button handlers mostly open pages by a descriptor string such as
 * "name=UserUnits". A per-button key in common.cache.consts can replace that string before it
 * reaches common.ShowPage. It also builds the settings panel. CreateSettingEntries assembles
 * titled groups of entries whose getters read UserInfo.Instance and whose setters write back to
 * it, and ShowSetting hands them to settingParts. Some groups appear only when their consts keys
 * exist. The gutsup value slider appears only while its toggle is on, so that toggle's setter
 * rebuilds the whole entry set. While common.IsRecording is true, three handlers show a modal
 * instead of navigating.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu : PageBase
{
	public UIImageButton settingButton;
  public SettingParts settingParts;
	public GameObject overlayGo;
	public GameObject campaignButtonGo;

  /// <summary>
  /// Starts false and is set only by the first ShowSetting call, which creates the panel; every
  /// later call just re-shows the panel that already exists.
  /// </summary>
  protected bool isSettingShowed;

	public override IEnumerator OnPrepare()
	{
    // キャンペーンボタン表示
    if (common.cache.consts.b("campaign_disable", false))
    {
      campaignButtonGo.SetActive(false);
    }

		yield break;
	}

	public override IEnumerator OnShow()
	{
		yield break;
	}

  /// <summary>
  /// Builds fresh lists and closures on each call. Getters read UserInfo.Instance when they run,
  /// not when they are built, so any panel fed from this method shows current values.
  /// </summary>
  Dictionary<string, List<SettingParts.SettingEntry>> CreateSettingEntries()
  {
    Dictionary<string, List<SettingParts.SettingEntry>> entries = new Dictionary<string, List<SettingParts.SettingEntry>>();
    // サウンド設定
    entries.Add("MENU_TITLE_SOUND_SETTING", new List<SettingParts.SettingEntry>()
    {
      new SettingParts.SettingEntry("COMMON_LABEL_BGM", "MENU_LABEL_BGM_DESCRIPTION", null, () => { return UserInfo.Instance.BGMVolume; }, (float val) =>
        {
          // Writes the new volume, then plays a short sound at 0.333 volume so the player hears
          // the effect of the change.
          UserInfo.Instance.BGMVolume = val;
          common.audioManager.PlaySE ("sound/S-5", 0.333f);
        }
      ),
      new SettingParts.SettingEntry("COMMON_LABEL_SE", "MENU_LABEL_SE_DESCRIPTION", null, () => { return UserInfo.Instance.SoundVolume; }, (float val) =>
        {
          UserInfo.Instance.SoundVolume = val;
          common.audioManager.PlaySE ("sound/S-5", 0.333f);
        }
      )
    });

    // アプリ設定
    entries.Add("MENU_TITLE_COMMON_SETTING", new List<SettingParts.SettingEntry>
    {
      new SettingParts.SettingEntry("MENU_LABEL_DISP_ROTATE", "MENU_LABEL_ROTATE_DESCRIPTION", null, () => { return UserInfo.Instance.DisplayRotateEnable; }, MenuSettingPopup.DisplayRotateToggle),
      new SettingParts.SettingEntry("MENU_LABEL_OFF_TAP_EFFECT", "MENU_LABEL_TAP_DESCRIPTION", null, () => { return UserInfo.Instance.TapEffect; }, MenuSettingPopup.TapEffectToggle ),
      new SettingParts.SettingEntry("MENU_LABEL_MESSAGE_FAST", "MENU_LABEL_MESSAGE_DESCRIPTION", null, () => { return UserInfo.Instance.MessageFast; }, MenuSettingPopup.MessageFastToggle ),
      new SettingParts.SettingEntry("MENU_LABEL_FPS_DOWN", "MENU_LABEL_FPS_DOWN_DESCRIPTION", null, () => { return UserInfo.Instance.FpsDown; }, MenuSettingPopup.FpsDownToggle ),
      new SettingParts.SettingEntry("MENU_LABEL_SCROLLBAR_JUMP", "MENU_LABEL_SCROLLBAR_JUMPDESCRIPTION", null, () => { return UserInfo.Instance.ScrollJumpEnable; }, MenuSettingPopup.ScrollJumpEnable ),
    });

    // 降臨・武勇記録設定
    entries.Add("MENU_TITLE_QUEST_SETTING", new List<SettingParts.SettingEntry>
    {
      new SettingParts.SettingEntry("MENU_LABEL_STORY_HELP", "MENU_LABEL_STORY_HELP_DESCRIPTION", null, () => { return UserInfo.Instance.StoryHelpEnable; }, MenuSettingPopup.StoryHelpToggle ),
      new SettingParts.SettingEntry("MENU_LABEL_UNIT_HELP", "MENU_LABEL_UNIT_HELP_DESCRIPTION", null, () => { return UserInfo.Instance.QuestUnitHelpEnable; }, MenuSettingPopup.UnitHelpToggle ),
      new SettingParts.SettingEntry("MENU_LABEL_USER_HELP", "MENU_LABEL_USER_HELP_DESCRIPTION", null, () => { return UserInfo.Instance.QuestUserHelpEnable; }, MenuSettingPopup.UserHelpToggle ),
      new SettingParts.SettingEntry("MENU_LABEL_QUEST_AUTO_DASH", "MENU_LABEL_QUEST_FAST_DESCRIPTION", null, () => { return UserInfo.Instance.AutoDashQuestEnable; }, MenuSettingPopup.AutoDashQuestToggle ),
      new SettingParts.SettingEntry("MENU_LABEL_LOW_EFFECT", "MENU_LABEL_ATTACK_EFFECT_DESCRIPTION", null, () => { return UserInfo.Instance.QuestEffectCut; }, MenuSettingPopup.QuestEffectCutToggle ),
      new SettingParts.SettingEntry("MENU_LABEL_CONTINUITY_HELP_CALL", "MENU_LABEL_CONTINUITY_HELP_CALL_DESCRIPTION", null, () => { return UserInfo.Instance.ContinuityHelpCall; }, MenuSettingPopup.ContinuityHelpCallToggle ),
      new SettingParts.SettingEntry("MENU_LABEL_CONTINUITY_GUTSUP", "MENU_LABEL_CONTINUITY_GUTSUP_DESCRIPTION", null, () => { return UserInfo.Instance.ContinuityGutsUp; }, (bool val) =>
      {
        // The entries are rebuilt only on a real change, because the slider block near the end
        // depends on ContinuityGutsUp. The flag is stored first so that the rebuild sees the new
        // value and adds or drops the slider.
        if (val != UserInfo.Instance.ContinuityGutsUp)
        {
          UserInfo.Instance.ContinuityGutsUp = val;
          settingParts.SetEntries(CreateSettingEntries());
        }
      }),
    });

		// 聖戦設定
		entries.Add("MENU_TITLE_GUILD_BATTLE_SETTING", new List<SettingParts.SettingEntry>
		{
			new SettingParts.SettingEntry("MENU_LABEL_BATTLE_AUTO_DASH", "MENU_LABEL_BATTLE_FAST_DESCRIPTION", null, () => { return UserInfo.Instance.AutoDashBattleEnable; }, MenuSettingPopup.AutoDashBattleToggle ),
			new SettingParts.SettingEntry("MENU_LABEL_SKIP_GUILD_BATTLE_ANIMATION", "MENU_LABEL_SKIP_GUILD_BATTLE_ANIMATION_DESCRIPTION", null, () => { return UserInfo.Instance.BattleAnimationSkip; }, MenuSettingPopup.BattleAnimationSkipToggle ),
		});

    // 通知設定
    entries.Add("MENU_TITLE_NOTIFICATION_SETTING", new List<SettingParts.SettingEntry>
    {
      new SettingParts.SettingEntry("MENU_LABEL_AP_NOTIFICATION", "MENU_LABEL_AP_NOTIFICATION_DESCRIPTION", null, () => { return UserInfo.Instance.ApNotification; }, MenuSettingPopup.ApNotificationToggle ),
      new SettingParts.SettingEntry("MENU_LABEL_BATTLE_NOTIFICATION", "MENU_LABEL_BATTLE_NOTIFICATION_DESCRIPTION", null, () => { return UserInfo.Instance.BattleNotification; }, MenuSettingPopup.BattleNotificationToggle ),
    });

    // 自動売却設定
    if (common.cache.consts.has ("skill_categories"))
    {
      // Builds one entry per category from the consts document "skill_categories" and adds the
      // group only when that key exists.
      List<SettingParts.SettingEntry> list = new List<SettingParts.SettingEntry> ();
      SettingParts.SettingEntry entry = null;
      foreach (var category in common.cache.consts.docHash("skill_categories"))
      {
        // Name and description fall back to empty strings. The third argument joins a prefix and
        // the category key; for example, key "2" gives "skillAutoSellL2". The getter and setter
        // are null here, unlike the entries above, and the final argument is true.
        entry = new SettingParts.SettingEntry (category.Value.s ("name", string.Empty), category.Value.s ("desc", string.Empty), "skillAutoSellL" + category.Key, null, null, true);
        list.Add (entry);
      }
      entries.Add ("MENU_TITLE_SKILL_AUTO_SELL", list);
    }
    // Works the same way as the skill block, but uses "monster_rarities" and the prefix
    // "monsterAutoSellR".
    if (common.cache.consts.has ("monster_rarities"))
    {
      List<SettingParts.SettingEntry> list = new List<SettingParts.SettingEntry> ();
      SettingParts.SettingEntry entry = null;
      foreach (var rarity in common.cache.consts.docHash("monster_rarities"))
      {
        entry = new SettingParts.SettingEntry (rarity.Value.s ("name", string.Empty), rarity.Value.s ("desc", string.Empty), "monsterAutoSellR" + rarity.Key, null, null, true);
        list.Add (entry);
      }
      entries.Add ("MENU_TITLE_MONSTER_AUTO_SELL", list);
    }
    // The slider is appended after the gutsup toggle at the end of the quest group. That group is
    // always added earlier in this method, so the indexer lookup cannot miss.
    if (UserInfo.Instance.ContinuityGutsUp)
    {
      // The setter stores the float and plays the same feedback sound as the volume sliders.
      entries["MENU_TITLE_QUEST_SETTING"].Add(new SettingParts.SettingEntry("MENU_LABEL_CONTINUITY_GUTSUP_VALUE", "MENU_LABEL_CONTINUITY_GUTSUP_VALUE_DESCRIPTION", null, () => { return UserInfo.Instance.ContinuityGutsUpValue; }, (float val) =>
      {
        UserInfo.Instance.ContinuityGutsUpValue = val;
        common.audioManager.PlaySE("sound/S-5", 0.333f);
      }
      ));
    }

    return entries;
  }

  void ShowSetting()
  {
    // The entries are built on every call, but they are passed on only the first time; later calls
    // keep the panel's current entries.
    Dictionary<string, List<SettingParts.SettingEntry>> entries = CreateSettingEntries();

    if (! isSettingShowed)
    {
      // The overlay is handed to settingParts before CreateAndShow, so the panel has it when it is
      // first created.
      settingParts.overlayGo = this.overlayGo;
      settingParts.CreateAndShow("MENU_TITLE_VARIOUS_SETTING", entries);
      isSettingShowed = true;
    }
    else
    {
      settingParts.Show();
    }
  }

	// 光の神殿
	void ShopClick()
	{
		// This string is the fallback. If consts holds "menu_btn_shop", that value is passed to
		// ShowPage instead; if not, ShowPage receives "name=CoinShop". The other navigation
		// handlers below follow this same pattern with their own keys.
		var url = "name=CoinShop" ;
		url = common.cache.consts.s( "menu_btn_shop", url ) ;
		common.ShowPage( url ) ;
	}
	
	// 光の神殿
	void UnitClick()
	{
		var url = "name=UserUnits" ;
    url = common.cache.consts.s( "menu_btn_unit", url ) ;
    common.ShowPage( url ) ;
	}
	
	// 扉の先に見えるもの
	void MonsterClick()
	{
		var url = "name=UserMonsters" ;
    url = common.cache.consts.s( "menu_btn_monster", url ) ;
    common.ShowPage( url ) ;
	}
	
	// 秘伝書の謎
	void SkillClick()
	{
		var url = "name=UserSkills" ;
    url = common.cache.consts.s( "menu_btn_skill", url ) ;
    common.ShowPage( url ) ;
	}
	
	// もしかして…
	void DecksClick()
	{
		var url = "name=UserDecks" ;
    url = common.cache.consts.s( "menu_btn_deck", url ) ;
    common.ShowPage( url ) ;
	}
	
	// 王道を征く者
	void AlbumClick()
	{
		var url = "name=UserAlbum" ;
    url = common.cache.consts.s( "menu_btn_album", url ) ;
    common.ShowPage( url ) ;
	}
	
	// 彷徨する者
	void MonsterAlbumClick()
	{
		var url = "name=UserMonsterAlbum" ;
    url = common.cache.consts.s( "menu_btn_monster_album", url ) ;
    common.ShowPage( url ) ;
	}
	
	// 紲士の祭殿
	void CommunityClick()
	{
		// 録画中なら届かない
		if (common.IsRecording)
		{
			// The modal has a null callback, and the return keeps the page descriptor from ever
			// reaching ShowPage while recording.
			common.modal.ShowOkModal(
			  Localization.instance.Get("COMMON_TITLE_SORRY"),
			  Localization.instance.Get("LOBI_CANNOT_ACCESS_ON_RECORDING"),
			  null);
			return;
		}
		
		var url = "name=CommunityTopicsAlbum" ;
    url = common.cache.consts.s( "menu_btn_community", url ) ;
    common.ShowPage( url ) ;
	}
	
	// 魔神の遺産
	void ItemClick()
	{
		var url = "name=UserItemsV2" ;
    url = common.cache.consts.s( "menu_btn_item", url ) ;
    common.ShowPage( url ) ;
	}
	
	// 輝かしき記録
	void MedalClick()
	{
    // The default carries a base path as well as a page name, so this page loads from
    // Common/Pages/TabList.
    var url = "name=MedalExchange&base=Common/Pages/TabList" ;
    url = common.cache.consts.s( "menu_btn_medal_exchange_shop", url ) ;
    common.ShowPage( url ) ;
	}
	
	// 灯火が刻みし道
	void StoryClick()
	{
		var url = "name=ChaptersAndStories" ;
    url = common.cache.consts.s( "menu_btn_story", url ) ;
    common.ShowPage( url ) ;
	}
	
	// 碑文
	void MyUserPageClick()
	{
		// The user id, or an empty string if it is missing, is placed in a "/users/show?id=" path.
		// That path is escaped so its "?" and "=" stay inside the additional_require_data_path
		// value and do not split the outer descriptor. For example, id 42 gives
		// "/users/show?id=42" in escaped form.
		var url = "name=UserPage&base=Common/Pages/UserPage&additional_require_data_path=" + WWW.EscapeURL("/users/show?id=" + common.user.s("id", string.Empty));
    url = common.cache.consts.s( "menu_btn_user_page", url ) ;
    common.ShowPage( url ) ;
	}

	void InviteClick()
	{
		// 録画中なら届かない
		if (common.IsRecording)
		{
			common.modal.ShowOkModal(
			  Localization.instance.Get("COMMON_TITLE_SORRY"),
			  Localization.instance.Get("LOBI_CANNOT_ACCESS_ON_RECORDING"),
			  null);
			return;
		}

    // Reaches the campaign page; OnPrepare may have hidden its button through "campaign_disable".
    var url = "name=Campaigns";
    url = common.cache.consts.s( "menu_btn_campaign", url ) ;
    common.ShowPage( url ) ;
	}
	
	void LoadClick()
	{
		// The default asks for the Top page with advance=true; "menu_btn_load" can replace the
		// whole string.
		var url = "name=Top&base=Common/Pages/Top&advance=true";
    url = common.cache.consts.s( "menu_btn_load", url ) ;
    common.ShowPage( url ) ;
	}
	
	void HelpClick()
	{
		// The address comes only from consts "help_address". There is no built-in default beyond
		// an empty string, which is passed to OpenURL as is.
		var url = common.cache.consts.s("help_address", string.Empty);
		Application.OpenURL ( url );
	}
	
	void AchiveClick()
	{
	}
	
	void LobiClick()
	{
		// 録画中なら届かない
		if (common.IsRecording)
		{
			common.modal.ShowOkModal(
			  Localization.instance.Get("COMMON_TITLE_SORRY"),
			  Localization.instance.Get("LOBI_CANNOT_ACCESS_ON_RECORDING"),
			  null);
			return;
		}
		// This handler is guarded by the same recording check as the community and campaign
		// handlers, with the same modal text.
		var url = "name=Lobi&base=Common/Pages/Lobi";
    url = common.cache.consts.s( "menu_btn_lobi", url ) ;
    common.ShowPage( url ) ;
	}
}
