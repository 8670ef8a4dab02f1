/*
 * Drives the raid page: a panel for the player's own raid monster, a raid condition panel, and a
 * tabbed list of raid monsters, all read from the Common cache. On the first show it restores the
 * last tab from PlayerPrefs, starts building that tab's rows and fills both panels. Later shows
 * only refresh the background mask. Tab clicks rebuild the list, and reloading shows the page
 * again while a static flag, polled in Update, keeps the reload button disabled for a configured
 * interval.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Raid : PageBase
{
	/// <summary>
	/// PlayerPrefs key for the last selected tab ("tab1" to "tab3"). CreateMonstersList writes it
	/// on every build and OnShow reads it.
	/// </summary>
	private const string _raidTabPlayerPrefsKey = "raidTabPlayerPrefsKey";
	public UIDraggablePanel draggablePanel;
	public UIGrid grid;
	public GameObject rowPrefab;
	public Document myRaidMonster;
	public string currentTab;
	/// <summary>
	/// Row objects from the previous build; CreateMonstersList destroys them all before it creates
	/// new rows.
	/// </summary>
	public List<GameObject> rowGos;
	public UIImageButton reloadButton;
	/// <summary>
	/// PlayerPrefs keys holding a raid monster id for a guild or community help call;
	/// UpdateMyRaidDisplay compares them with the own raid's id to choose between the members
	/// button and the help-call button.
	/// </summary>
	public const string GuildHelpCallRaidMonsterId = "guildHelpCallRaidMonsterId";
	public const string CommunityTopicsHelpCallRaidMonsterId = "communityTopicsHelpCallRaidMonsterId";
	/// <summary>
	/// Last transaction id handled by OnRequireDocumentUpdated, so a repeated notice carrying the
	/// same id is ignored.
	/// </summary>
	private string transactionId;

	public override IEnumerator OnShow()
	{
		// On later shows the rows already exist, so only the mask is moved using the
		// "mask_z_additional" offset.
		if (!firstTimeShow)
		{
			common.background.UpdateMaskTr(grid.transform, common.background.option.i("mask_z_additional"));
			yield break;
		}

		currentTab = PlayerPrefs.GetString(_raidTabPlayerPrefsKey);
		if (currentTab == null)
		{
			currentTab = "tab1";
		}
		string _tabName;
		// Maps the tab to a cache key: "tab2" gives community, "tab3" gives history, and any other
		// value, including an empty stored string, gives the guild list.
		switch (currentTab)
		{
		case "tab2":
			_tabName = "community_help_raid_monsters";
			break;
		case "tab3":
			_tabName = "my_history_raid_monsters";
			break;
		default:
			_tabName = "guild_help_raid_monsters";
			break;
		}
		// A duration of 0 places the selection marker at once instead of tweening it on entry.
		StartCoroutine(CreateMonstersList(_tabName, 0f));

		UpdateConditionDisplay();

		UpdateMyRaidDisplay();

		transform.Find("L6/Tab/Selected").gameObject.SetActive(true);
	}

	private void UpdateMyRaidDisplay()
	{
		// A Count of 0 means the player has no raid of their own, which selects the "No" panel.
		myRaidMonster = SingletonAppMonoBehaviour<Common>.instance.cache.Get("my_raid_monster");
		if (myRaidMonster.Count <= 0)
		{
			transform.Find("L5/MyRaid/No").gameObject.SetActive(true);
			transform.Find("L5/MyRaid/Has").gameObject.SetActive(false);
			transform.Find("L5/MyRaid/No/NothingLabelDetail").GetComponent<UILabel>().text = SingletonAppMonoBehaviour<Common>.instance.cache.Get("raid_condition").s("no_raid_label");
		}
		else
		{
			transform.Find("L5/MyRaid/No").gameObject.SetActive(false);
			transform.Find("L5/MyRaid/Has").gameObject.SetActive(true);
			transform.Find("L5/MyRaid/Has/Attr/LabelName").GetComponent<UILabel>().text = string.Format("{0}", myRaidMonster.doc("monster").s("name"));
			transform.Find("L5/MyRaid/Has/Attr/AttrSprite").GetComponent<UISprite>().spriteName = string.Format("attr-{0}", myRaidMonster.doc("monster").s("attr_id"));
			// The gauge fill is the remaining share of points, for example 250 / 1000 = 0.25.
			transform.Find("L5/MyRaid/Has/Attr/Gauge/BarSprite").GetComponent<UISprite>().fillAmount = myRaidMonster.f("point") / myRaidMonster.f("max_point");
			transform.Find("L5/MyRaid/Has/Attr/Gauge/ValueLabel").GetComponent<UILabel>().text = myRaidMonster.l("point").ToString("N0");
			CountDownLabel _countDownLabel = transform.Find("L5/MyRaid/Has/Labels/LabelContents").GetComponent<CountDownLabel>();
			transform.Find("L5/MyRaid/Has/Labels/LabelLv").GetComponent<UILabel>().text = myRaidMonster.i("level").ToString("N0");
			// When point is 0 or below the raid is cleared: attack is disabled, and the members
			// button replaces the help-call button.
			if (myRaidMonster.l("point") <= 0)
			{
				_countDownLabel.GetComponent<UILabel>().text = Localization.instance.Get("RAID_CLEARED");
				_countDownLabel.GetComponent<UILabel>().color = new Color(0.22f, 0.53f, 0.77f);
				transform.Find("L5/MyRaid/Has/Buttons/ButtonAttack").GetComponent<UIImageButton>().isEnabled = false;
				transform.Find("L5/MyRaid/Has/Buttons/ButtonMembers").gameObject.SetActive(true);
				transform.Find("L5/MyRaid/Has/Buttons/ButtonHelpCall").gameObject.SetActive(false);
			}
			else
			{
				// The countdown calls this with the remaining time. Once it reaches 0 or below the
				// label turns red and attack is disabled; nothing here enables it again.
				_countDownLabel.callback = delegate(long _timeDiff)
				{
					if (_timeDiff <= 0)
					{
						_countDownLabel.GetComponent<UILabel>().color = new Color(1f, 0.28f, 0.28f);
						transform.Find("L5/MyRaid/Has/Buttons/ButtonAttack").GetComponent<UIImageButton>().isEnabled = false;
					}
				};
				_countDownLabel.SetTime(myRaidMonster.l("expired_at"), Localization.instance.Get("RAID_TIME_EXPIRED"));
				string _id = myRaidMonster.s("id");
				// A help call counts as already made when the user has no guild and the community
				// key matches, or when both keys match. In that case members is shown; otherwise
				// help-call is shown.
				if (SingletonAppMonoBehaviour<Common>.instance.user.s("guild_id") == string.Empty && _id == PlayerPrefs.GetString(CommunityTopicsHelpCallRaidMonsterId))
				{
					transform.Find("L5/MyRaid/Has/Buttons/ButtonMembers").gameObject.SetActive(true);
					transform.Find("L5/MyRaid/Has/Buttons/ButtonHelpCall").gameObject.SetActive(false);
				}
				else if (_id == PlayerPrefs.GetString(GuildHelpCallRaidMonsterId) && _id == PlayerPrefs.GetString(CommunityTopicsHelpCallRaidMonsterId))
				{
					transform.Find("L5/MyRaid/Has/Buttons/ButtonMembers").gameObject.SetActive(true);
					transform.Find("L5/MyRaid/Has/Buttons/ButtonHelpCall").gameObject.SetActive(false);
				}
				else
				{
					transform.Find("L5/MyRaid/Has/Buttons/ButtonMembers").gameObject.SetActive(false);
					transform.Find("L5/MyRaid/Has/Buttons/ButtonHelpCall").gameObject.SetActive(true);
					// Help-call is enabled only after the player has attacked this raid monster.
					if (myRaidMonster.b("attacked"))
					{
						transform.Find("L5/MyRaid/Has/Buttons/ButtonHelpCall").GetComponent<UIImageButton>().isEnabled = true;
					}
					else
					{
						transform.Find("L5/MyRaid/Has/Buttons/ButtonHelpCall").GetComponent<UIImageButton>().isEnabled = false;
					}
				}
			}
			// Loads the large monster texture by monster id through a page coroutine.
			SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(this.SetTexture("monster/monster_large_ns_" + myRaidMonster.doc("monster").s("id"), transform.Find("L5/MyRaid/Has/Texture").GetComponent<UITexture>()));
		}
	}

	private void UpdateConditionDisplay()
	{
		Document _condition = SingletonAppMonoBehaviour<Common>.instance.cache.Get("raid_condition");
		transform.Find("L5/Condition/Lv").GetComponent<UILabel>().text = _condition.s("lv");
		transform.Find("L5/Condition/Pt").GetComponent<UILabel>().text = _condition.s("pt");
	}

	/// <summary>
	/// Rebuilds the list for a cache key. It saves the tab, tweens the marker (0.05 s by default),
	/// destroys the old rows, waits one frame, then builds rows from the cached documents.
	/// </summary>
	private IEnumerator CreateMonstersList(string type, float _duration = 0.05f)
	{
		PlayerPrefs.SetString(_raidTabPlayerPrefsKey, currentTab);
		// Marker x positions: community -45, history 12, and -100 for the guild list and any other
		// key.
		switch (type)
		{
		case "community_help_raid_monsters":
			TweenPosition.Begin(transform.Find("L6/Tab/Selected").gameObject, _duration, new Vector3(-45f, 29f, -1f));
			break;
		case "my_history_raid_monsters":
			TweenPosition.Begin(transform.Find("L6/Tab/Selected").gameObject, _duration, new Vector3(12f, 29f, -1f));
			break;
		default:
			TweenPosition.Begin(transform.Find("L6/Tab/Selected").gameObject, _duration, new Vector3(-100f, 29f, -1f));
			break;
		}
		foreach (GameObject _obj in rowGos)
		{
			Object.DestroyImmediate(_obj);
		}
		yield return 0;
		List<Document> _rows = SingletonAppMonoBehaviour<Common>.instance.cache.Get(type).docList;
		transform.Find("L6/BasePanel/NoRecordLabel").gameObject.SetActive(false);
		transform.Find("L6/BasePanel/NoGuildGo").gameObject.SetActive(false);
		// For "raid_monsters" a user without a guild gets the no-guild notice instead of the empty
		// message. Every other key shows the empty message when there are no rows.
		if (type == "raid_monsters")
		{
			if (SingletonAppMonoBehaviour<Common>.instance.user.s("guild_id") == string.Empty)
			{
				transform.Find("L6/BasePanel/NoGuildGo").gameObject.SetActive(true);
			}
			else if (_rows.Count <= 0)
			{
				ShowNoRecordLabelGo();
			}
		}
		else if (_rows.Count <= 0)
		{
			ShowNoRecordLabelGo();
		}
		int _i = 0;
		Transform _transform = null;
		rowGos = new List<GameObject>();
		foreach (Document _document in _rows)
		{
			GameObject _obj2 = (GameObject)common.InstantiateByRatio(rowPrefab);
			// Zero-padded names ("009" before "010") keep creation order when the grid sorts its
			// children by name.
			_obj2.name = (_i++).ToString("D3");
			_obj2.transform.parent = grid.transform;
			_obj2.transform.localPosition = Vector3.zero;
			_obj2.transform.localScale = Vector3.one;
			CountDownLabel _countDownLabel = _obj2.transform.Find("time").GetComponent<CountDownLabel>();
			_countDownLabel.GetComponent<UILabel>().color = new Color(0.22f, 0.53f, 0.77f);
			_obj2.SetActive(true);
			RaidRow _raidRow = _obj2.GetComponent<RaidRow>();
			// Each row gets its document and this page; RaidRow.Init fills its labels and
			// countdown.
			_raidRow.Init(_document, this);
			rowGos.Add(_obj2);
			_transform = _obj2.transform;
		}
		grid.sorted = true;
		grid.repositionNow = true;
		draggablePanel.ResetPosition();
		// _transform holds the last row and stays null when the list is empty, which skips the
		// mask update.
		if (_transform != null)
		{
			common.background.UpdateMaskTr(_transform, 0f);
		}
	}

	private void ShowNoRecordLabelGo()
	{
		// The history tab gets its own empty message; the guild and community tabs share the help
		// message.
		if (currentTab == "tab3")
		{
			transform.Find("L6/BasePanel/NoRecordLabel").GetComponent<UILabel>().text = Localization.instance.Get("RAID_NO_HISTORY_RECORD");
		}
		else
		{
			transform.Find("L6/BasePanel/NoRecordLabel").GetComponent<UILabel>().text = Localization.instance.Get("RAID_NO_HELP_RECORD");
		}
		transform.Find("L6/BasePanel/NoRecordLabel").gameObject.SetActive(true);
	}

	public override void OnRequireDocumentUpdated(string _transactionId, string _key)
	{
		// The id is stored for every key, so a later "raid_condition" notice with the same
		// transaction id is skipped.
		if (transactionId == _transactionId)
		{
			return;
		}
		transactionId = _transactionId;
		// Only the condition panel reacts to document updates; the list and the own raid panel do
		// not.
		if (_key == "raid_condition")
		{
			UpdateConditionDisplay();
		}
	}

	private void ClickTab1()
	{
		// Clicking the tab that is already selected does nothing; otherwise the list is rebuilt
		// with the default tween.
		if (!(currentTab == "tab1"))
		{
			currentTab = "tab1";
			StartCoroutine(CreateMonstersList("guild_help_raid_monsters"));
		}
	}

	private void ClickTab2()
	{
		if (!(currentTab == "tab2"))
		{
			currentTab = "tab2";
			StartCoroutine(CreateMonstersList("community_help_raid_monsters"));
		}
	}

	private void ClickTab3()
	{
		if (!(currentTab == "tab3"))
		{
			currentTab = "tab3";
			StartCoroutine(CreateMonstersList("my_history_raid_monsters"));
		}
	}

	private void BattleClick()
	{
		// Stacks the quest select page, passing the own raid id in an escaped data path so the
		// page can fetch that raid monster.
		string _url = "name=RaidQuestSelect&type=raid&method=Stack&additional_require_data_path=" + WWW.EscapeURL("/raid_monsters/show?id=" + myRaidMonster.s("id"));
		SingletonAppMonoBehaviour<Common>.instance.ShowPage(_url);
	}

	private IEnumerator ReloadButtonEnable()
	{
		// Waits "raid_reload_interval" seconds from consts, defaulting to 1, before allowing
		// reload again.
		yield return new WaitForSeconds(SingletonAppMonoBehaviour<Common>.instance.cache.consts.f("raid_reload_interval", 1f));
		reloadable = true;
	}

	/// <summary>
	/// The flag is static, so it is shared by every Raid instance, including the page that
	/// ReloadClick shows.
	/// </summary>
	private static bool reloadable = true;

	private void Update()
	{
		// Copies the flag to the button each frame, but writes only when the two differ.
		if (reloadButton.isEnabled != reloadable)
		{
			reloadButton.isEnabled = reloadable;
		}
	}

	private void ReloadClick()
	{
		// The flag is cleared before the page is shown again; ReloadButtonEnable sets it back
		// after the interval.
		reloadable = false;
		SingletonAppMonoBehaviour<Common>.instance.TouchDisable();
		string _url = "name=Raid&base=Common/Pages/Raid";
		PageMessage pageMessage = new PageMessage(_url);
		SingletonAppMonoBehaviour<Common>.instance.ShowPage(pageMessage);
		// Runs as a page coroutine rather than on this component.
		SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(ReloadButtonEnable());
		SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
	}

	private void HelpMemberClick()
	{
		// Opens RaidMembers stacked, passing the own raid's "member_option" document as page data.
		Document _member_option = myRaidMonster.doc("member_option");
		string _url = "name=RaidMembers&method=Stack";
		PageMessage pageMessage = new PageMessage(_url);
		SingletonAppMonoBehaviour<Common>.instance.ShowPage(pageMessage, _member_option);
	}

	private void HelpCallClick()
	{
		RaidHelpModal _raidHelpModal = transform.Find("HUD0/RaidHelpModal").GetComponent<RaidHelpModal>();
		// After the help modal's callback, the own raid panel is redrawn so the help-call or
		// members button matches the new state.
		_raidHelpModal.callback = delegate
		{
			UpdateMyRaidDisplay();
		};
		StartCoroutine(_raidHelpModal.Show());
	}
}
