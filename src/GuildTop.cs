/*
 * Drives the guild home screen. OnPrepare waits for required data and the shader bundle, sends
 * users with an empty guild document to the not-joined page, and loads the current field's
 * background. OnShow fills the guild labels, role-dependent buttons and battle state; battle state
 * includes the guilds dictionary that later lookups depend on. OnLoad replays queued battle
 * activities once, then starts two endless polling coroutines: one refreshes field state every 0.3
 * s and the other drains the activity queue to play effects. The current field is chosen by time
 * of day from the cached fields list, and isBattleOpened refreshes currentField as a side effect,
 * which other members then read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildTop : PageBase
{
	/// <summary>
	/// Hides the base member. It is assigned in OnShow from the "guild" cache and read by
	/// UpdateDisplayForGuildInfo, including when OnRequireDocumentUpdated calls it.
	/// </summary>
	private new Document document;
	/// <summary>
	/// Rebuilt from the "battle_condition" JSON each time UpdateDisplayForBattleCondition runs
	/// while a battle is open.
	/// </summary>
	private BattleDocument battleDoc;
	public Transform animationBaseTr;
	//
	public GameObject hasBattleGo;
	public GameObject hasBattleHeaderSwfGo;
	public GameObject noBattleSprite;
	public UITexture 	animationBgTexture;
	public GameObject hasGuildGo;
	public GameObject closerGo;
	/// <summary>
	/// Values come from the "guild_role" id cast directly. A missing id gives 0, which matches no
	/// member.
	/// </summary>
	public enum Role : int
	{
		User 		= 1,
		SubMaster	= 2,
		Master		= 3
	}
	public Transform 		guildsTr;
	public UIPanel			rightControllerPanel;
	public UIPanel			rightAttackPanel;
	public UIPanel			userDeckSelectListPanel;
	public UILabel			attackButtonLabel;
	public UIImageButton		memberButton;
	public UIImageButton		recruitButton;
	public UIImageButton		settingButton;
	public UIImageButton		assetButton;
	public UIImageButton		seedButton;
	public UIImageButton		searchButton;
	public UIImageButton		rankingButton;
	public UIImageButton		battleMessageButton;
	public GameObject		battleMessageNoticeGo;

	public UILabel			guildNameLabel;
	public UILabel			masterNameLabel;
	public UILabel			memberLabel;
	public UILabel			ratingLabel;
	public UILabel			grpLabel;
	public UILabel			rankingLabel;
	
	// Weapon Rate
	public List<UILabel> weaponRateLabels;
	
	// Guild Icon
	public GuildHomeIcon dlGuild;
	public GuildHomeIcon drGuild;
	public GuildHomeIcon ulGuild;
	public GuildHomeIcon urGuild;
	/// <summary>
	/// Keyed by guild id from the battle document, with one icon per slot. Message handlers index
	/// it with ids taken from message additions, so those ids must be present, or the indexer
	/// throws KeyNotFoundException.
	/// </summary>
	public Dictionary<string, GuildHomeIcon> guilds;
	public UILabel statusLabel;
	/// <summary>
	/// Set only when a battle guild's id equals the user's guild_id. The cooperative-battle monster
	/// walks toward it.
	/// </summary>
	public GuildHomeIcon	myGuildHome;
	/// <summary>
	/// The icon that the attack, select and cancel buttons act on.
	/// </summary>
	public GuildHomeIcon	targetGuildHome;
	public GameObject		overlayGo;
	public GameObject		myGuildModal;
	public GameObject		enemyGuildModal;
	/// <summary>
	/// Last seen value of HasNewGuildComment. The sound plays only when it moves from false to
	/// true.
	/// </summary>
	private bool hasNewGuildMessage = false;
	/// <summary>
	/// Refreshed only inside the isBattleOpened getter. isBattleActable and UpdateBattleField read
	/// it afterwards.
	/// </summary>
	public Document			currentField;
	/// <summary>
	/// Name of the background bundle already loaded, so the same bundle is not reloaded on every
	/// poll.
	/// </summary>
	public string			currentBgName;
	public UILabel			myModalTimeLabel;
	public UILabel			enemyModalTimeLabel;
	public UITexture		animationBackBgTexture;

	public bool isBattleOpened
	{
		get
		{
			// Reading this property updates currentField, so it must be evaluated before anything
			// that uses currentField.
			currentField = CurrentFieldDocument ();
			// An empty bg_name means the current field has no battle.
			if (currentField.s ("bg_name", "") == "")
				return false;

			if (common.cache.Get ("battle_condition").Count <= 0)
				return false;

			return true;
		}
	}

	public bool isBattleActable
	{
		get
		{
			// Uses the currentField cached by the last isBattleOpened read. It does not look the
			// field up again.
			return currentField.b ("actable", false);
		}
	}

	public bool isRegularBattle
	{
		get
		{
			// Any type other than "BattleCooperate" counts as regular, including a missing type.
			return common.cache.Get ("battle_condition").s ("type", "") != "BattleCooperate";
		}
	}

	private int PrayBp
	{
		get
		{
			Document field = CurrentFieldDocument ();
			// Falls back to 15 when the field has no pray_bp. HelpBp falls back to 25 the same
			// way.
			return field.i ("pray_bp", 15);
		}
	}

	private int HelpBp
	{
		get
		{
			Document field = CurrentFieldDocument ();
			return field.i ("help_bp", 25);
		}
	}

	/// <summary>
	/// Executed columns before starting of scene.
	/// </summary>
	public override IEnumerator OnPrepare ()
	{
		while (!requireDataLoaded)
		{
			yield return 0;
		}

		// The shader bundle must finish loading before the page continues. The loop polls once per
		// frame.
		AssetResources.instance.LoadAssetBundleByName ("common/ssshader");
		while (AssetResources.instance.IsRequestDone ("common/ssshader") == false)
		{
			yield return null;
		}

		Document doc = common.cache.Get ("guild");
		// An empty guild document means the user has no guild. The page is cancelled and the
		// not-joined page is shown instead.
		if (doc.Count <= 0)  // not joined
		{
			common.CancelShowPage (null);
			PageMessage pageMessage = new PageMessage ("name=GuildTopNotJoined&base=Common/Pages/GuildTopNotJoined");
			common.ShowPage (pageMessage);
			yield return false;
		}

		// The first refresh passes false, so it loads the background and sets the ranking button
		// but leaves visibility to the watcher.
		yield return StartCoroutine (UpdateBattleField (false));
		yield return false;
	}

	public override IEnumerator OnShow ()
	{
		// Re-reads the guild document so the labels reflect the cache at show time.
		document = common.cache.Get ("guild");
		hasGuildGo.SetActive (true);
		UpdateDisplayForGuildInfo ();
		UpdateDisplayForGuildRole ();
		UpdateDisplayForBattleCondition ();
		yield break;
	}

	public override IEnumerator OnLoad ()
	{
		// Started by name, which in Unity is what allows StopCoroutine with the same string.
		StartCoroutine ("WatchBattleField");

		// Activities that were already queued are replayed to completion before live messages are
		// watched.
		yield return common.StartPageCoroutine (ShowBattleMessages ());
		StartCoroutine ("WatchBattleMessages");
		yield break;
	}

	private IEnumerator UpdateBattleField (bool _showImmediately)
	{
		if (isBattleOpened) {
			string name = currentField.s ("bg_name", "");
			// The bundle is loaded only when the field's background name changes, polling every
			// 0.05 s until it is ready.
			if (currentBgName != name) {
				currentBgName = name;
				AssetResources.instance.LoadAssetBundleByName (name);
				while (AssetResources.instance.IsRequestDone (name) == false) {
					yield return new WaitForSeconds (0.05f);
				}
				animationBackBgTexture.mainTexture = AssetResources.instance.GetContents<Texture> (name, "");				
			}

			// Whichever modal is visible gets the countdown. If both are active, the enemy label
			// wins.
			UILabel label = null;
			if(myModalTimeLabel.gameObject.activeInHierarchy)
			{
				label = myModalTimeLabel;
			}

			if(enemyModalTimeLabel.gameObject.activeInHierarchy)
			{
				label = enemyModalTimeLabel;
			}

			if(null != label)
			{
				string end = currentField.s("end_hm", "");
				// Seconds left until end_hm, parsed as today's date, then wrapped by one day into
				// [0, 86400). For example, at 23:50 with an end of 00:10 the difference is -85200,
				// and adding 86400 gives 1200 s.
				long sec = Common.ChangeToServerTime (System.DateTime.Parse (end)) - Common.GetServerTime ();
				if (sec < 0) {
					sec += 24 * 60 * 60;
				} else if (sec >= 24 * 60 * 60) {
					sec -= 24 * 60 * 60;
				}

				// At 15 seconds or less the raw seconds format is used; above that, NiceTime
				// formats the value.
				if (sec <= 15) {
					label.text = string.Format (
						Localization.instance.Get ("C_GUILDTOP_FORMAT_LIMIT_TIME_SEC"),
						sec
					);
				} else {
					string limit = Common.NiceTime ((int)sec, "", false);
					label.text = string.Format (
						Localization.instance.Get ("C_GUILDTOP_FORMAT_LIMIT_TIME"),
						limit
					);
				}
			}

			// Visibility is switched only on watcher calls, not on the initial prepare call.
			if (_showImmediately) {
				animationBackBgTexture.gameObject.SetActive (true);
				hasBattleGo.SetActive (true);
				battleMessageButton.isEnabled = true;
				// The sound plays only on a false-to-true change and only if notifySe is set. The
				// stored flag then follows the current value.
				if(hasNewGuildMessage != common.HasNewGuildComment()) {
					if(hasNewGuildMessage == false) {
						if(common.message.notifySe) {
							common.audioManager.PlaySE ("sound/S-7", 1, 0, 1);
						}
					}

					hasNewGuildMessage = common.HasNewGuildComment();
				}

				if(hasNewGuildMessage)
				{
					// Both branches set the same button text; only the notice badge differs.
					battleMessageButton.UpdateTargetLabelText("ギルドバトル\nルーム");
					battleMessageNoticeGo.SetActive(true);
				}
				else
				{
					battleMessageButton.UpdateTargetLabelText("ギルドバトル\nルーム");
					battleMessageNoticeGo.SetActive(false);
				}
			}
		} else if (_showImmediately) {
			animationBackBgTexture.gameObject.SetActive (false);
			hasBattleGo.SetActive (false);
			battleMessageButton.isEnabled = false;
			battleMessageNoticeGo.SetActive(false);
		}

		// Runs whether or not a battle is open, using the field refreshed by isBattleOpened above.
		rankingButton.isEnabled = currentField.b ("ranking_enable", false);

		if (_showImmediately)
		{
			// When the field is not actable, open modals are closed so no attack, pray or help can
			// be issued from them.
			if (isBattleActable)
			{
				hasBattleHeaderSwfGo.SetActive (true);
				noBattleSprite.SetActive (false);
			} else 			
			{
				hasBattleHeaderSwfGo.SetActive (false);
				noBattleSprite.SetActive (true);

				if(myGuildModal.activeInHierarchy || enemyGuildModal.activeInHierarchy)
				{
					CloseAllModal();
				}
			}
		}
	}

	private IEnumerator ShowBattleMessages ()
	{
		if (isBattleOpened == false) {
			yield break;
		}

		// Iterates over a copy of the queue. Each message is marked as shown so the watcher skips
		// it if it also arrives through battleActivitiesForAnim.
		Queue<Message> activities = new Queue<Message> (common.message.GetQueue ("battle_activity"));
		if(activities.Count <= 0) {
			yield break;
		}

		foreach (Message message in activities)
		{
			message.guildTopShown = true;
			// Replays run one after another. Passing true advances each unit by the time elapsed
			// since its message was created.
			yield return StartCoroutine (ShowAttackerUnit (message, true));
		}
	}
	
	private IEnumerator WatchBattleMessages ()
	{
		while (true) {
			// Waits 0.5 s by default. Pray and help shorten the wait to 0.1 s so bursts drain
			// faster, while attack leaves it at 0.5 s and starts its animation without waiting.
			float waitSec = 0.5f;
			if (isBattleOpened == false) {
				yield return new WaitForSeconds (0.5f);
				continue;
			}

			if (0 < common.message.battleActivitiesForAnim.Count) {
				Message message = common.message.battleActivitiesForAnim.Dequeue ();
				if (message != null && message.guildTopShown == false) {
					message.guildTopShown = true;
					// addition is split on underscores: kind, source guild id, and for attacks the
					// target id and hit frame, e.g. "attack_12_34_20.5".
					string [] val = message.addition.Split ('_');

					switch (val [0]) {
					case "pray":
						{
							// The user's own pray or help does not flash the source icon.
							if (message.IsMine () == false)
							{
								GuildHomeIcon from = guilds [val[1]];
								from.ShowShinyEffect ();
							}
							waitSec = 0.1f;
							break;
						}
					case "help":
						{
							if (message.IsMine () == false)
							{
								GuildHomeIcon from = guilds [val[1]];
								from.ShowShinyEffect ();
							}
							waitSec = 0.1f;
							break;
						}
					case "attack":
						{
							// Not awaited, so several attack animations can overlap.
							StartCoroutine (ShowAttackerUnit (message, false));
							break;
						}
					}
				}
			}

			yield return new WaitForSeconds (waitSec);
		}
	}

	private IEnumerator WatchBattleField ()
	{
		while (true)
		{
			// Each refresh completes before the 0.3 s pause, so refreshes never overlap.
			yield return StartCoroutine (UpdateBattleField (true));
			yield return new WaitForSeconds (0.3f);
		}
	}

	private IEnumerator ShowAttackerUnit (Message _message, bool _preset)
	{
		string [] val = _message.addition.Split ('_');
		// Only attack activities produce a moving unit.
		if (val [0] != "attack") {
			yield break;
		}

		int diff = _message.DiffFromCreatedAt ();
		// Attacks 50 seconds old or older are skipped.
		if(50 <= diff) // message is more than 50 seconds ago.
		{
			yield break;
		}

		GuildHomeIcon from = guilds[val[1]];
		GuildHomeIcon to = guilds[val[2]];
		var hitFrame = float.Parse (val [3]);
		string unitId = _message.unitId;
		string name = "unit/unit_" + unitId;
		AssetResources.instance.LoadAssetBundleByName (name);
		// Polls every 0.01 s until the unit bundle is loaded.
		while (AssetResources.instance.IsRequestDone (name) == false) {
			yield return new WaitForSeconds (0.01f);
		}

		try
		{
			Dictionary<string, Object> bundleObjects = AssetResources.instance.GetAllContents (name);
			// The prefab inside bundle "unit/unit_<id>" must be named "unit_<id>".
			GameObject prefab = (GameObject)bundleObjects["unit_" + unitId];

			GameObject unitGo = new GameObject ();
			SSHelper ssHelper = SSHelper.InitAssetBundle (prefab, unitGo.transform);
			ssHelper.gameObject.SetActive (true);
			GuildMapUnit unit = unitGo.AddComponent<GuildMapUnit> ();
			// The unit starts at the source icon's tempTr, under animationBaseTr.
			unit.Init (unitId, bundleObjects, animationBaseTr, from.tempTr);
			unit.ssHelper.assetKey = name;

			unit.StartMove (from, to, hitFrame);
			if(_preset)
			{
				// Replayed attacks skip ahead by diff so they show their current position rather
				// than starting over.
				unit.PresetFrame (diff);
			}
		}
		catch (System.Exception ex)
		{
			// Failures are only logged as warnings, so one bad unit does not stop the page.
			Debug.LogWarning ("Exception : \n" + ex.Message + ":\n" + ex.ToString ());
		}
	}
	private void UpdateDisplayForGuildInfo ()
	{
		guildNameLabel.text = document.s ("name", "");
		masterNameLabel.text = document.s ("master_name", "");
		memberLabel.text = string.Format (
			Localization.instance.Get ("C_GUILDTOP_FORMAT_COUNT_GUILD_MEMBER"),
			document.doc ("users_map").Count
		);
		// Rating uses group separators plus the short rank name, e.g. 12345 shows as "12,345(...)"
		// in an English culture.
		ratingLabel.text = string.Format("{0}({1})", document.i ("rating", 0).ToString("N0"), common.cache.Enum ("guild_rank", document.s ("rank_id", ""), "short"));

		grpLabel.text = document.i ("guild_ranking_point", 0).ToString ("N0");
		// A zero ranking point is shown as "-".
		if (grpLabel.text == "0") {
			grpLabel.text = "-";
		}
		rankingLabel.text = document.s ("guild_ranking_rank", "-");
	}

	protected void ShowWeaponRateLabels ()
	{
		// Label i uses key i, so weaponRateLabels must hold at most seven labels, in this order.
		string[] weaponDamageString = { "slash_rate", "rush_rate", "hit_rate", "arrow_rate", "magic_rate", "gun_rate", "heal_rate" };
		int weaponIndex = 0;
		Document weaponRate = common.cache.Get ("battle_weapon_rate");
		foreach (UILabel weaponRateLabel in weaponRateLabels) {
			// A missing key counts as 1.0, which shows as 100%. The cast truncates, so 1.234 shows
			// as 123%. Values above 100 are yellow with an orange outline, values below 100 are
			// red, and exactly 100 is white.
			decimal n = weaponRate.dec (weaponDamageString [weaponIndex], 1.0m) * 100;
			int displayName = (int)n;
			weaponRateLabel.text = string.Format ("{0}%", displayName);

			if (displayName > 100)
			{
				weaponRateLabel.color = new Color(1.0f, 253.0f/255.0f, 124.0f/255.0f, 1.0f);
				weaponRateLabel.effectColor = new Color(1.0f, 127.0f/255.0f, 0.0f, 1.0f);
			}
			else if(displayName < 100)
			{
				weaponRateLabel.color = new Color(1.0f, 124.0f/255.0f, 124.0f/255.0f, 1.0f);
				weaponRateLabel.effectColor = new Color(191.0f/255.0f, 0.0f, 0.0f, 1.0f);
			}
			else
			{
				weaponRateLabel.color = Color.white;
				weaponRateLabel.effectColor = new Color(70.0f/255.0f, 56.0f/255.0f, 47.0f/255.0f, 1.0f);
			}

			weaponIndex++;
		}
	}

	private void UpdateDisplayForGuildRole ()
	{
		// An unknown or missing role matches no case and leaves the buttons as they are.
		Role role = (Role)common.cache.Get ("guild_role").i ("id", 0);
		switch (role) {
		case Role.Master:
		case Role.SubMaster:
			break;
		case Role.User:
			recruitButton.isEnabled = false;
			searchButton.isEnabled = false;
		break;
		}
	}

	private void UpdateDisplayForBattleCondition ()
	{
		ShowWeaponRateLabels ();

		// Icons, status and monster are set only while a battle is open.
		if (isBattleOpened) {
			Document cond  = common.cache.Get ("battle_condition");
			battleDoc = new BattleDocument();
			battleDoc.Parse(cond.json);

			// Rebuilt on every call. Dictionary.Add throws on a duplicate id, so guild ids must be
			// unique.
			guilds = new Dictionary<string, GuildHomeIcon> ();
			GuildHomeIcon[] icons = new GuildHomeIcon[]{
				dlGuild, drGuild, ulGuild, urGuild
			};
			// There are exactly four slots. Guilds beyond the fourth are ignored, and empty slots
			// get an empty Document.
			for (int i = 0; i < 4; ++i) {
				if (i < battleDoc.guilds.Count) {
					Document guild = battleDoc.guilds[i];
					icons [i].SetDocument (this, guild);
					this.guilds.Add (guild.s ("id", ""), icons [i]);

					// Left unchanged when no guild matches, so it keeps any earlier value.
					if(guild.s ("id", "") == common.user.s("guild_id",""))
					{
						myGuildHome = icons[i];
					}
				} else {
					icons [i].SetDocument (this, new Document ());
				}
			}
			int combo = battleDoc.condition.i ("combo", 0);
			if (combo <= 0)
			{
				statusLabel.text = Localization.instance.Get ("C_GUILDTOP_STATE_GUILD_BATTLE_COMBO_NO");
			}
			else
			{
				float p = battleDoc.condition.f("seed_powerup_rate",0.0f);
				string displayP = p.ToString("N1");

				// A trailing zero decimal is dropped: 1.5 stays "1.5", while 2.0 becomes "2".
				if(displayP.Substring(displayP.Length-1,1) == "0")
				{
					displayP = p.ToString("N0");
				}

				statusLabel.text = string.Format (
					Localization.instance.Get ("C_GUILDTOP_STATE_GUILD_BATTLE_COMBO"),
					battleDoc.condition.i ("combo", 0).ToString ("N0"),
					battleDoc.condition.i("power", 0).ToString ("N0"),
					displayP
				);
			}

			// In a cooperative battle a monster is also placed on the map.
			if(isRegularBattle == false)
			{
				StartCoroutine(ShowMonsterOnMap(battleDoc.doc("monster")));
			}
		}
	}

	private IEnumerator ShowMonsterOnMap (Document _monsterDocument)
	{
		string monsterId = _monsterDocument.s ("id", "");
		string name = "monster/monster_" + monsterId;
		AssetResources.instance.LoadAssetBundleByName (name);
		while (AssetResources.instance.IsRequestDone (name) == false) {
			yield return new WaitForSeconds (0.01f);
		}

		try
		{
			Dictionary<string, Object> bundleObjects = AssetResources.instance.GetAllContents (name);
			// The prefab inside bundle "monster/monster_<id>" must be named "monster_<id>_r_ssa".
			GameObject prefab = (GameObject)bundleObjects["monster_" + monsterId + "_r_ssa"];			
			GameObject obj = (GameObject)common.InstantiateByRatio (prefab);
			GuildMapMonster monster = obj.AddComponent<GuildMapMonster> ();

			monster.Init (monsterId, bundleObjects, animationBaseTr, animationBaseTr);
			// The monster moves from the origin to myGuildHome, as set by the latest
			// battle-condition update.
			monster.StartMove(Vector3.zero, myGuildHome, _monsterDocument.f ("hit_frame", 0));
		}
		catch (System.Exception ex)
		{
			Debug.LogWarning ("Exception : \n" + ex.Message + ":\n" + ex.ToString ());
		}
	}
	
	public override void OnRequireDocumentUpdated (string _transactionId, string _key)
	{
		// Cache updates for these keys redraw the matching parts of the page.
		if (_key == "battle_condition") {
			UpdateDisplayForBattleCondition ();
		}
	
		if (_key == "guild") {
			UpdateDisplayForGuildInfo ();
			UpdateDisplayForGuildRole ();
		}
	}
	
	private void MemberButtonClick () 
	{
		Document option = common.cache.Get ("guild_member_option");
		string url = "name=GuildMembers&method=Stack";
		PageMessage pageMessage = new PageMessage (url);
		common.ShowPage (pageMessage, option);
	}

	private void SettingButtonClick () 
	{
		string url = "name=GuildSettings" +
			"&base=Common/Pages/GuildSettings" +
			"&method=Stack";
		PageMessage pageMessage = new PageMessage (url);
		common.ShowPage (pageMessage);
	}

	private void SeedButtonClick () 
	{
		string url = "name=GuildDeck" +
			"&base=Common/Pages/GuildDeck" +
			"&method=Stack";
		PageMessage pageMessage = new PageMessage (url);
		common.ShowPage (pageMessage);
	}

	private void AssetButtonClick () 
	{
		string url = "name=GuildEquipmentScrollable2&method=Stack";
		PageMessage pageMessage = new PageMessage (url);
		common.ShowPage (pageMessage);
	}

	private void SearchButtonClick () 
	{
		string url = "name=GuildWaitingList&method=Stack";
		PageMessage pageMessage = new PageMessage (url);
		common.ShowPage (pageMessage);
	}

	private void RecruitButtonClick () 
	{
		string url = "name=GuildRecruit&method=Stack";
		PageMessage pageMessage = new PageMessage (url);
		common.ShowPage (pageMessage);
	}
	
	private void RankingButtonClick () 
	{
		// Compares the yyyyMMdd date strings. A rankings cache last updated on another day is
		// expired so the rankings page fetches fresh data.
		System.DateTime updatedTime = Common.ChangeToDateTime (common.cache.GetDataUpdatedAt ("guild_rankings"));
		if (updatedTime.ToString ("yyyyMMdd") != Common.ChangeToDateTime (Common.GetServerTime ()).ToString ("yyyyMMdd")) {
			common.cache.Expire ("guild_rankings");
		}
		string url = "name=GuildRankingsPage1";
		PageMessage pageMessage = new PageMessage (url);
		common.ShowPage (pageMessage);
	}
	
	private IEnumerator ShowNavigator ()
	{
		StoryReadDocument doc = null;

		doc = new StoryReadDocument();
		// Polls every 0.1 s until the story document is prepared.
		doc.Load (new PageMessage ("id=295"));
		while (doc.IsPrepared () == false) {
			yield return new WaitForSeconds (0.1f);
		}

		// The viewer runs as an overlay without a previous button. It is shown manually, and the
		// coroutine waits until the viewer terminates.
		var storyViewer = common.CreateStoryViewer (null, true);
		storyViewer.asOverlay = true;
		storyViewer.asSkipPrevButton = true;
		storyViewer.Prepare (doc);
		yield return StartCoroutine (storyViewer.WaitForPrepared ());
		storyViewer.ShowByManual ();
		yield return StartCoroutine (storyViewer.WaitAndTerminate ());
	}

	private void GuildBattleNaviButtonClick ()
	{
		StartCoroutine (ShowNavigator ());
	}

	public static Document CurrentFieldDocument ()
	{
		// Returns the first field whose [begin, end) range holds the current time of day, or the
		// first field if none does. For example, with fields 10:00-12:00 and 12:00-14:00, 12:00
		// picks the second. The list must not be empty, and a field with begin later than end
		// never matches.
		System.TimeSpan now = Common.Now.TimeOfDay;
		List<Document> fields = Common.instance.cache.Get ("fields").docList;
		foreach (Document field in fields) {
			System.TimeSpan begin = System.TimeSpan.Parse (field.s ("begin_hm", ""));
			System.TimeSpan end = System.TimeSpan.Parse (field.s ("end_hm", ""));
			if (begin <= now && now < end) {
				return field;
			}
		}
		return fields [0];
	}

	/// <summary>
	/// Finds the first field whose end is at or after now, then returns begin_hm of the next
	/// actable field after it. For example, at 11:00 with A 10-12, B 12-14 (not actable) and C
	/// 14-16, the result is C's begin. Returns null if no such field exists.
	/// </summary>
	public static string NextFieldBeginHm ()
	{
		System.TimeSpan now = Common.Now.TimeOfDay;
		List<Document> fields = Common.instance.cache.Get ("fields").docList;
		bool isNext = false;
		foreach (Document field in fields) {
			// The flag is checked before it is set, so the matching field itself is never
			// returned.
			if (isNext) {
				if (field.b ("actable", false)) {
					return field.s ("begin_hm", "");
				}
			}
			System.TimeSpan end = System.TimeSpan.Parse (field.s ("end_hm", ""));
			if (now <= end) {
				isNext = true;
			}
		}
		return null;
	}

	/// <summary>
	/// Holds guilds in selection order without duplicates, because re-adding a guild moves it to
	/// the end.
	/// </summary>
	private List<GuildHomeIcon> selectedGuilds = new List<GuildHomeIcon> ();

	private void RemoveSelectedGuilds (GuildHomeIcon target)
	{
		if (selectedGuilds.Contains (target)) {
			selectedGuilds.Remove (target);
		}
	}

	private void AddSelectedGuilds (GuildHomeIcon target)
	{
		RemoveSelectedGuilds (target);
		selectedGuilds.Add (target);
	}

	public List<GuildHomeIcon> SelectedGuilds
	{
		get
		{
			return selectedGuilds;
		}
	}

	/// <summary>
	/// Works on a copy with _selected moved to the end, joining colored names with "&amp;". For
	/// example, with A selected and B passed, the result is "A&amp;B".
	/// </summary>
	public string SelectedGuildNames(GuildHomeIcon _selected)
	{
		string result = "";
		int limit = 0;
		List<GuildHomeIcon> selectedTemp = new List<GuildHomeIcon> (SelectedGuilds.ToArray());

		if(selectedTemp.Contains(_selected))
		{
			selectedTemp.Remove(_selected);
		}

		selectedTemp.Add (_selected);

		foreach (GuildHomeIcon icon in selectedTemp) {
			++limit;
			if(result == "") {
				result = icon.ColoredName();
			} else {
				result += "&" + icon.ColoredName();
			}
		}

		if(limit >= 3)
		{
			// ギルド3つは文言を変更したいので固定で返しておく
			return Localization.instance.Get("C_GUILDHOMEICON_INFO_GUILD_BATTLE_ALL_GUILD");
		}

		return result;
	}

	public void ShowMyGuildModal()
	{

		// Both modals share overlayGo.
		common.TweenZoomIn(myGuildModal,overlayGo);
	}

	public void ShowEnemyGuildModal()
	{
		common.TweenZoomIn(enemyGuildModal,overlayGo);
	}

	private void CloseAllModal()
	{
		common.TweenZoomOut(myGuildModal,overlayGo);
		common.TweenZoomOut(enemyGuildModal,overlayGo);
	}

	/// <summary>
	/// These flags block repeat taps until the server callback clears them.
	/// </summary>
	private bool isHelpButtonClicked = false;
	private bool isPrayButtonClicked = false;


	private void AttackButtonClick()
	{
		// Marks the target, adds it to the selection, opens the stacked BattleSelect page, then
		// closes the modals.
		targetGuildHome.attackSelected = true;
		AddSelectedGuilds (targetGuildHome);
			
		string p = "name=BattleSelect&method=Stack&type=battle";
		common.ShowPage(p);

		CloseAllModal();
	}
	
	private void SelectButtonClick()
	{
		// Same as attack, but stays on this page.
		targetGuildHome.attackSelected = true;
		AddSelectedGuilds (targetGuildHome);
		CloseAllModal();
	}

	private void CancelButtonClick()
	{
		// Undoes the selection for the target.
		targetGuildHome.attackSelected = false;
		RemoveSelectedGuilds (targetGuildHome);
		CloseAllModal();
	}

	private UIImageButton prayButton;
	private UIImageButton helpButton;
	/// <summary>
	/// Looks up the buttons lazily by child name under myGuildModal and caches them.
	/// </summary>
	private void PrayHelpButtonEnable(bool val)
	{
		if(helpButton == null)
		{
			helpButton = myGuildModal.transform.Find("ButtonHelp").GetComponent<UIImageButton>();
		}

		if(prayButton == null)
		{
			prayButton = myGuildModal.transform.Find("ButtonPray").GetComponent<UIImageButton>();
		}

		helpButton.isEnabled = val;
		prayButton.isEnabled = val;
	}

	private void HelpButtonClick()
	{
		if(isHelpButtonClicked)
		{
			return;
		}

		isHelpButtonClicked = true;
		// Touch and both buttons stay disabled until the callback runs.
		common.TouchDisable ();
		PrayHelpButtonEnable(false);

		// The path comes from consts, with a fallback default.
		string url = Setting.getBaseURL () + common.cache.consts.s("help_url", "/battles/help");
		JSONRequester.GetFromServer (url, delegate (JSONObject _json) {
			common.TouchEnable ();
			common.ResponseFilter (_json, _silent: false);

			// The animation is shown only if the user has not chosen to skip, the response carries
			// a message, and no help window is already showing.
			if(false == UserInfo.Instance.BattleAnimationSkip)
			{
				var document = new Document(_json);
				var p = document.s ("animation_message", "");
				if(p != "")
				{
					var page = common.transform.Find("HUD0");
					if(false == SWFBattleHelp.IsShowed())
					{
						var window = (SWFBattleHelp)common.CreateSWF ("Common/SWF/SWFBattleHelp", this, page.position.z);
						if (window != null) {
						window.ShowAnimation(p);
						}
					}
				}
			}

			// BP足りない
			if(common.user.i ("bp", 0) < Mathf.Min(PrayBp, HelpBp))
			{
				CloseAllModal();
			}

			// Re-enables the buttons and clears the guard so the next tap is accepted.
			PrayHelpButtonEnable(true);
			isHelpButtonClicked = false;
		}
		);
	}
	
	private void PrayButtonClick()
	{
		if(isPrayButtonClicked)
		{
			return;
		}
		
		isPrayButtonClicked = true;
		common.TouchDisable ();
		PrayHelpButtonEnable(false);

		// Mirrors HelpButtonClick, with the pray URL and the pray animation.
		string url = Setting.getBaseURL () + common.cache.consts.s("pray_url", "/battles/pray");
		JSONRequester.GetFromServer (url, delegate (JSONObject _json) {
			common.TouchEnable ();
			common.ResponseFilter (_json, _silent: false);
			
			if(false == UserInfo.Instance.BattleAnimationSkip)
			{
				var document = new Document(_json);
				var p = document.s ("animation_message", "");
				if(p != "")
				{
					var page = common.transform.Find("HUD0");
					if(false == SWFBattlePray.IsShowed())
					{
						var window = (SWFBattlePray)common.CreateSWF ("Common/SWF/SWFBattlePray", this, page.position.z);
						if (window != null) {
							window.ShowAnimation(p);
						}
					}
				}
			}

			// BP足りない
			if(common.user.i ("bp", 0) < Mathf.Min(PrayBp, HelpBp))
			{
				CloseAllModal();
			}

			PrayHelpButtonEnable(true);
			isPrayButtonClicked = false;
		}
		);
	}

	private void BattleMessageButtonClick()
	{
		// The battle message page is blocked while recording.
		if(common.IsRecording) {
			common.modal.ShowOkModal(
				Localization.instance.Get ("COMMON_TITLE_SORRY"),
				Localization.instance.Get ("LOBI_CANNOT_ACCESS_ON_RECORDING")
			);
			return;
		}

		// Opens the page stacked, with an overlay modal and its close button hidden.
		PageMessage pageMessage = new PageMessage("name=BattleMessages&method=Stack&base=Common/Pages/BattleMessages&overlayModal=show&overlayModalCloseButton=hide");
		common.ShowPage(pageMessage);
	}
}
