/*
 * Shows a scrolling list of chat-style message balloons for one selected message type (tab), and
 * lets the user switch tabs, post text or stamps, and open message settings. The current type
 * lives in messageType, is saved to PlayerPrefs, and decides which queue GetMessagesQueue reads,
 * which tab button is raised and whether the post area accepts input. LoadRows turns queue entries
 * into rows under grid and tracks them in idsMap and in the newest and oldest createdAt seen. Rows
 * added outside a refresh fade in, and the end of each fade calls LoadRows again, so messages
 * skipped while updating was set are picked up. OnPrepare restores the tab and sets
 * isPreparePhase, so the OnShow that follows does the first full load.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


///　メッセージ(友好度)画面
public class Messages : PageBase
{
	public GameObject noGuildGo;
	public GameObject noMessageGo;
	/// <summary>
	/// Type last applied by UpdateButtonDisplay; a repeat call with the same messageType returns
	/// early and leaves buttons and post area untouched.
	/// </summary>
	string currentMessageType;
	public GameObject backgroundMaskGo;

	/// <summary>
	/// Row prefabs: InitializeMessage uses baloonYellowGo for the user's own messages, baloonGo
	/// when the message has a unitId, and baloonNoImageGo otherwise.
	/// </summary>
	public GameObject baloonGo;
	public GameObject baloonNoImageGo;
	public GameObject baloonYellowGo;

	UIPanel listBasePanel;

	public UIDraggablePanel draggablePanel;
	public UITable grid;

	/// <summary>
	/// Tab buttons. UpdateButtonDisplay disables the active tab and gives it depth 7 so it draws
	/// above the others. button3 and button3_2 share one slot, and OnShow shows only one of them
	/// depending on the raid-help constant.
	/// </summary>
	public UIImageButton button1;
	public UIImageButton button2;
	public UIImageButton button3;
	public UIImageButton button3_2;
	public UIImageButton button4;
	public UIImageButton button5;
	public UIImageButton button6;

	public UIPanel postBasePanel;
	public UIImageButton submitButton;
	public UIImageButton apHealButton;
	public UIInput input;
	public UISprite inputBg;
	public UITexture bgTexture;

	public UIImageButton settingButton;
	public UIImageButton stampButton;

	public Modal modal;
	public UILabel alertLabel;

	/// <summary>
	/// PlayerPrefs key under which the last selected tab's message type is stored.
	/// </summary>
	private string selectedTabKey = "message_page_selected_tab_key";
	protected string messageType_ = "guild_comment";
	public virtual string messageType { get { return messageType_; } set { messageType_ = value; } }

	/// <summary>
	/// Message id to row object for every row now under grid; lets LoadRows update an existing row
	/// instead of creating a duplicate.
	/// </summary>
	public Dictionary<string, GameObject> idsMap = new Dictionary<string, GameObject>();

	/// <summary>
	/// Last vertical scroll bar value. LoadRows uses it to choose the insertion direction (above
	/// 0.5) and to detect the bottom (below 0.1).
	/// </summary>
	protected float scrollValue;
	/// <summary>
	/// Newest and oldest createdAt among the created rows; the starting values 0 and int.MaxValue
	/// let the first message set both.
	/// </summary>
	private int maxCreated_At;
	private int minCreated_At = int.MaxValue;
	private bool updating; //最終更新した過去/未来方向のメッセージが遅延した表示をまだしてないときにtrue

	/// <summary>
	/// Scroll value above which scrolling asks LoadRows for more rows.
	/// </summary>
	public static float TRIGGER_SCROLL_VALUE = 0.8f;

	/// <summary>
	/// The settings panel is built on first open and only re-shown after that.
	/// </summary>
	private bool isSettingShowed;
	public SettingParts settingParts;

	private bool isPreparePhase; //true if OnPrepare is executed after init (from new PageMessage), and not have already loaded.

	// prepare component
	public override IEnumerator OnPrepare()
	{
		// Makes the next OnShow do the initial refresh load once.
		isPreparePhase = true;

		common.message.CheckCoroutines(false);

		// Check Last Selected Tab
		if (PlayerPrefs.HasKey(selectedTabKey))
		{
			messageType = PlayerPrefs.GetString(selectedTabKey);
		}

		// CheckRaidMessageState
		// if raid message cannot be seen, replace to battle presents
		if (SingletonAppMonoBehaviour<Common>.instance.cache.consts.b("message_raid_help_enable", false))
		{
			// With raid help enabled, button3_2 (raid call) replaces button3 (battle), so a saved
			// battle_activity tab becomes community_raid_call; with it disabled the mapping goes
			// the other way.
			if (messageType == "battle_activity")
			{
				messageType = "community_raid_call";
			}
		}
		else
		{
			if (messageType == "community_raid_call")
			{
				messageType = "battle_activity";
			}
		}

		// Waits for the background texture before the mask and input placeholder are set.
		yield return StartCoroutine(this.SetTexture("common/bg-log_fs", bgTexture));

		backgroundMaskGo.SetActive(true);
		input.defaultText = string.Format(Localization.instance.Get("COMMON_INFO_INPUT_MESSAGE"), 110);
	}

	public override void OverlayModalCloseButton()
	{
		// Closes at once when nothing can be lost (input disabled or empty); otherwise asks for
		// confirmation first so typed text isn't discarded silently.
		if(input.enabled == false || input.text == string.Empty)
		{
			base.OverlayModalCloseButton();
		}
		else
		{
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowYesNoModal(
				Localization.instance.Get("COMMON_TITLE_CONFIRM"),
				Localization.instance.Get("C_MESSAGE_INFO_CLOSE_LOG_INPUT_ON"),
				()=>{
					base.OverlayModalCloseButton();
				});
		}
	}

	/// <summary>
	/// Tab handlers set the type and rebuild the list. Comment-type tabs also clear the input. Help
	/// and battle leave it, because when the tab changes UpdatePostAreaDisplay fills their
	/// read-only input with a notice.
	/// </summary>
	void GuildCommentClick()
	{
		messageType = "guild_comment";
		input.text = string.Empty;
		UpdateDisplay();
	}

	void GuildHelpClick()
	{
		messageType = "guild_help";
		UpdateDisplay();
	}

	void GuildBattleClick()
	{
		messageType = "battle_activity";
		UpdateDisplay();
	}

	void CommunityCommentClick()
	{
		messageType = "community_comment";
		input.text = string.Empty;
		UpdateDisplay();
	}

	void CommunityHelpClick()
	{
		messageType = "community_help";
		UpdateDisplay();
	}

	void CommunityRaidCallClick()
	{
		messageType = "community_raid_call";
		input.text = string.Empty;
		UpdateDisplay();
	}

	void UserCommentClick()
	{
		messageType = "user_comment";
		input.text = string.Empty;
		UpdateDisplay();
	}

	public override void OnRequireDocumentUpdated(string _transactionId,string _key)
	{
		// Refreshes the shared message stack first so the non-refresh LoadRows that follows sees
		// the new entries.
		common.message.UpdateMessageStack();
		LoadRows();
	}

	/// <summary>
	/// A tab change (_addition false) saves the tab and clears the rows. Either way LoadRows(true)
	/// clears and rebuilds the whole list, so _addition only decides whether the tab is saved.
	/// </summary>
	protected void UpdateDisplay(bool _addition = false) {

		if (!_addition) {
			PlayerPrefs.SetString(selectedTabKey, messageType);
			PlayerPrefs.Save();
			RemoveListRows();
		}

		LoadRows(true);
		UpdateButtonDisplay();

		draggablePanel.ResetPosition();

	}

	public override IEnumerator OnShow()
	{
		// Hooks scrolling so reaching the threshold loads more rows.
		draggablePanel.verticalScrollBar.onScrollBarUpdate = OnScrollBarUpdate;

		if (isPreparePhase) {
			isPreparePhase = false;
			LoadRows(true);
		}

		// Check Raid Message
		if (SingletonAppMonoBehaviour<Common>.instance.cache.consts.b("message_raid_help_enable", false))
		{
			button3.gameObject.SetActive(false);
			button3_2.gameObject.SetActive(true);
		}
		else
		{
			button3.gameObject.SetActive(true);
			button3_2.gameObject.SetActive(false);
		}

		// Passing true makes the post area fade to its alpha instead of jumping to it.
		UpdateButtonDisplay(true);
		draggablePanel.ResetPosition();

		StartCoroutine("UpdateDisplayCoroutine");
		yield break;
	}

	/// <summary>
	/// Polls AP every 0.2 seconds and enables the heal button only when AP is below max outside
	/// quest mode; CommunityMessages skips this.
	/// </summary>
	IEnumerator UpdateDisplayCoroutine() {
		if (this is CommunityMessages) yield break;
		while (true) {
			int _ap = SingletonAppMonoBehaviour<Common>.instance.user.i("ap", 0);
			int _maxAp = SingletonAppMonoBehaviour<Common>.instance.user.i("max_ap", 0);

			if (_maxAp <= _ap || IsQuestMode()) apHealButton.isEnabled = false;
			else apHealButton.isEnabled = true;

			yield return new WaitForSeconds(0.2f);
		}
	}

	/// <summary>
	/// Virtual so subclasses can list a different queue; the base reads the shared queue for
	/// messageType.
	/// </summary>
	protected virtual Queue<Message> GetMessagesQueue() {
		Queue<Message> queue = common.message.GetQueue(messageType);
		return queue;
	}

	public void RemoveListRows()
	{
		foreach (Transform child in grid.transform)
		{
			// Deactivated first so the row stops showing at once, since Destroy takes effect only
			// later in the frame.
			child.gameObject.SetActive(false);
			Destroy(child.gameObject);
		}

		idsMap = new Dictionary<string, GameObject>();

		maxCreated_At = 0;
		minCreated_At = int.MaxValue;
		// Clearing updating lets the next LoadRows run even if a fade from the old list is still
		// playing.
		updating = false;
	}

	void LoadNoGuildButton()
	{
		if(noGuildGo == null)
		{
			return;
		}

		// Guild tabs show the no-guild panel, and hide the no-message one, when the user has no
		// guild_id; inside a quest the panel's button is disabled.
		switch(messageType)
		{
			case "guild_comment":
			case "guild_help":
			case "battle_activity":
				if(HasGuild())
				{
					noGuildGo.SetActive(false);
				}
				else
				{
					noGuildGo.SetActive(true);
					noMessageGo.SetActive(false);
					if(parentPage is Quest)
					{
						noGuildGo.GetComponentInChildren<UIImageButton>().isEnabled = false;
					}
				}
				break;
			default:
				noGuildGo.SetActive(false);
				break;
		}
	}

	private GameObject InitializeMessage(Message _message) {
		GameObject baloon = baloonNoImageGo;
		if (_message.IsMine()) {
			baloon = baloonYellowGo;
		}
		else if(_message.unitId != string.Empty) {
			baloon = baloonGo;
		}
		else {
			baloon = baloonNoImageGo;
		}

		GameObject rowObj = common.InstantiateByRatio(baloon);

		rowObj.transform.parent = grid.transform;
		// The name is int.MaxValue minus createdAt, so newer messages get smaller names and sort
		// first by name; for example createdAt 1000 gives 2147482647.
		rowObj.name = string.Format("{0:D4}", int.MaxValue - _message.createdAt);
		MessageRow row = rowObj.GetComponent<MessageRow>();
		row.linkable = !(parentPage is Quest);
		row.common = common;
		row.SetMessage(_message);

		Vector3 localPosition = rowObj.transform.localPosition;
		// Resets z after parenting so the row sits in the grid's plane.
		localPosition.z = 0;
		rowObj.transform.localPosition = localPosition;

		maxCreated_At = Mathf.Max(maxCreated_At, _message.createdAt);
		minCreated_At = Mathf.Min(minCreated_At, _message.createdAt);

		return rowObj;
	}


	private void SetFadeIn(GameObject _obj, bool _byScrollTrigger) {
		// Starts the row transparent and sets updating, so any LoadRows during the 0.1 second
		// tween returns early.
		_obj.GetComponent<UIPanel>().alpha = 0;
		updating = true;
		TweenAlpha animation = TweenAlpha.Begin(_obj, 0.1f, 1f);
		animation.onFinished = (dummy) => {
			updating = false;
			LoadRows(false,_byScrollTrigger); //最後の追加が遅延して表示されたときも、アニメーション中に登録したメッセージを再び登録しにいく
		};
	}

	/// <summary>
	/// A refresh clears everything and iterates the reversed queue from the top. Otherwise the
	/// scroll position sets the direction, and messages beyond the loaded range on that side are
	/// skipped. At most one new row is added per call once the list holds more than 10 rows.
	/// </summary>
	public void LoadRows(bool _refresh = false, bool _byScrollTrigger = false)
	{
		if (_refresh) RemoveListRows();
		if (updating) return;
		// A scroll-triggered call goes ahead only while the scroll value is still above the
		// threshold.
		if (_byScrollTrigger == true && scrollValue < TRIGGER_SCROLL_VALUE) return;

		Queue<Message> messageQueue = GetMessagesQueue();

		if (messageQueue.Count <= 0)
		{
			noMessageGo.SetActive(true);
		}
		else
		{
			noMessageGo.SetActive(false);
		}

		LoadNoGuildButton();

		bool addTop = false;
		IEnumerable<Message> reserveQueue = messageQueue;
		// Past halfway, or on refresh, the queue is walked in reverse and treated as adding at the
		// top.
		if (scrollValue > 0.5 || _refresh)
		{
			reserveQueue = reserveQueue.Reverse();
			addTop = true;
		}

		foreach (Message message in reserveQueue)
		{
			string id = message.id;
			bool isBottom = scrollValue < 0.1;
			// With rows spanning createdAt 100 to 200, a top-direction load skips a message at 250
			// and a bottom-direction load skips one at 50.
			if (!_refresh) {
				if (addTop) {
					if (message.createdAt > maxCreated_At) {
						continue ;
					}
				} else {
					if (message.createdAt < minCreated_At) {
						continue ;
					}
				}
			}

			if (!idsMap.ContainsKey(id))
			{
				GameObject obj = InitializeMessage(message);

				idsMap.Add(id, obj);
				if (_refresh == false) { // 更新時には、アニメーションしない
					SetFadeIn(obj, _byScrollTrigger);
					// Rows added at the bottom shift the panel up by 80 so the visible content
					// stays in place.
					if (addTop == false) { //下の方向にメッセージを表示した場合、スクロールが動くのでスクロールを固定
						draggablePanel.DisableSpring();
						Vector3 pos = new Vector3(0, 80, 0);
						draggablePanel.MoveRelative(pos);

						// Sometime slide in at bottom of page.
						if(isBottom) {
							Vector3 target = draggablePanel.transform.localPosition - pos;
							SpringPanel panelSpring = draggablePanel.GetComponent<SpringPanel>();

							// Dont think this code is able to excute, but for safe.
							if(panelSpring != null) {
								target = panelSpring.target;
							}

							SpringPanel.Begin(draggablePanel.gameObject, target, 13);
						}
					}
				}

				// The map is checked after each insert. A refresh from empty creates 11 rows; once
				// 11 or more exist, each later call creates one row and stops.
				if (idsMap.Keys.Count > 10)
				{
					break;
				}
			}
			else
			{
				GameObject obj = idsMap[id];

				// Known ids are only refreshed with the latest message data and link setting.
				MessageRow row = obj.GetComponent<MessageRow>();
				row.linkable = !(parentPage is Quest);
				row.SetMessage(message);
			}
		}

		grid.Reposition();

		// A refresh scrolls back to the start of the list.
		if (_refresh) {
			// reset the scroll position when the refresh
			draggablePanel.SetDragAmount(0, 0, false);
		}
	}

	public virtual void UpdateButtonDisplay(bool _onShow = false)
	{
		if(currentMessageType == messageType)
		{
			return ;
		}

		currentMessageType = messageType;

		// Each case disables the tab for its type and raises it to depth 7, and the other tabs
		// step down from 6. An unknown type leaves the buttons unchanged but still updates the
		// post area.
		switch(messageType)
		{
			case "guild_comment":
				button1.isEnabled = false;
				button2.isEnabled = true;
				button3.isEnabled = true;
				button3_2.isEnabled = true;
				button4.isEnabled = true;
				button5.isEnabled = true;
				button6.isEnabled = true;

				button1.target.depth = 7;
				button2.target.depth = 6;
				button3.target.depth = 5;
				button3_2.target.depth = 5;
				button4.target.depth = 4;
				button5.target.depth = 3;
				button6.target.depth = 2;
				break;
			case "guild_help":
				button1.isEnabled = true;
				button2.isEnabled = false;
				button3.isEnabled = true;
				button3_2.isEnabled = true;
				button4.isEnabled = true;
				button5.isEnabled = true;
				button6.isEnabled = true;

				button1.target.depth = 6;
				button2.target.depth = 7;
				button3.target.depth = 5;
				button3_2.target.depth = 5;
				button4.target.depth = 4;
				button5.target.depth = 3;
				button6.target.depth = 2;
				break;
			case "battle_activity":
			case "community_raid_call":
				button1.isEnabled = true;
				button2.isEnabled = true;
				button3.isEnabled = false;
				button3_2.isEnabled = false;
				button4.isEnabled = true;
				button5.isEnabled = true;
				button6.isEnabled = true;

				button1.target.depth = 6;
				button2.target.depth = 5;
				button3.target.depth = 7;
				button3_2.target.depth = 7;
				button4.target.depth = 4;
				button5.target.depth = 3;
				button6.target.depth = 2;
				break;
			case "community_comment":
				button1.isEnabled = true;
				button2.isEnabled = true;
				button3.isEnabled = true;
				button3_2.isEnabled = true;
				button4.isEnabled = false;
				button5.isEnabled = true;
				button6.isEnabled = true;

				button1.target.depth = 6;
				button2.target.depth = 5;
				button3.target.depth = 4;
				button3_2.target.depth = 4;
				button4.target.depth = 7;
				button5.target.depth = 3;
				button6.target.depth = 2;
				break;
			case "community_help":
				button1.isEnabled = true;
				button2.isEnabled = true;
				button3.isEnabled = true;
				button3_2.isEnabled = true;
				button4.isEnabled = true;
				button5.isEnabled = false;
				button6.isEnabled = true;

				button1.target.depth = 6;
				button2.target.depth = 5;
				button3.target.depth = 4;
				button3_2.target.depth = 4;
				button4.target.depth = 3;
				button5.target.depth = 7;
				button6.target.depth = 2;
				break;
			case "user_comment":
				button1.isEnabled = true;
				button2.isEnabled = true;
				button3.isEnabled = true;
				button3_2.isEnabled = true;
				button4.isEnabled = true;
				button5.isEnabled = true;
				button6.isEnabled = false;

				button1.target.depth = 6;
				button2.target.depth = 5;
				button3.target.depth = 4;
				button3_2.target.depth = 4;
				button4.target.depth = 3;
				button5.target.depth = 2;
				button6.target.depth = 7;
				break;
		}
		UpdatePostAreaDisplay(_onShow);
	}

	private void UpdatePostAreaDisplay(bool _onShow = false)
	{
		// Dont modify the post area display in this.
		if (this is CommunityMessages)
		{
			return ;
		}
		bool hasGuild = (SingletonAppMonoBehaviour<Common>.instance.user.s("guild_id", string.Empty) != string.Empty);

		// Some message type permitted to post by nonguild member.
		// Expect for that, it's okey if user have guild.
		bool _enablePost = false;
		// Posting is allowed for guild_comment only with a guild, and always for
		// community_comment, user_comment and community_raid_call; other types are read-only.
		switch(messageType)
		{
			case "guild_comment":
				if(hasGuild)
				{
					_enablePost = true;
				}
				break;
			case "community_comment":
			case "user_comment":
			case "community_raid_call":
				_enablePost = true;
				break;
		}

		input.enabled = _enablePost;
		stampButton.isEnabled = _enablePost;
		// Submit and heal share the spot: submit shows when posting is allowed, heal otherwise.
		submitButton.gameObject.SetActive(_enablePost);
		apHealButton.gameObject.SetActive(!_enablePost);
		if(_enablePost)
		{
			inputBg.spriteName = "bg-textarea";
			if(!_onShow)
			{
				postBasePanel.alpha = 1f;
			}
			else
			{
				TweenAlpha.Begin(postBasePanel.gameObject, 0.1f, 1f);
			}
		}
		else
		{
			inputBg.spriteName = "bg-textarea_disable";
			if(messageType == "guild_comment")
			{
				input.text = Localization.instance.Get("C_MESSAGE_INFO_GUILD_LOG_NO_GUILD");
			}
			else
			{
				input.text = Localization.instance.Get("C_MESSAGE_INFO_READ_ONLY_LOG");
			}

			if(!_onShow)
			{
				postBasePanel.alpha = 0.5f;
			}
			else
			{
				TweenAlpha.Begin(postBasePanel.gameObject, 0.1f, 0.5f);
			}

			// Same rule as UpdateDisplayCoroutine: heal is enabled only when AP is below max
			// outside quest mode.
			if (IsQuestMode()) {
				apHealButton.isEnabled = false;
			}
			else {
				int _ap = SingletonAppMonoBehaviour<Common>.instance.user.i("ap", 0);
				int _maxAp = SingletonAppMonoBehaviour<Common>.instance.user.i("max_ap", 0);
				apHealButton.isEnabled = (_maxAp > _ap);
			}
		}
	}

	private bool HasGuild() {
		return SingletonAppMonoBehaviour<Common>.instance.user.s("guild_id", string.Empty) != string.Empty;
	}

	void SubmitButton() {
		if(input.text == string.Empty)
		{
			// An empty text shows an error on the shared common modal; a real post uses this
			// page's modal, which has alertLabel.
			Modal myModal = common.modal;
			myModal.Init(Localization.instance.Get("COMMON_TITLE_ERR"), true);
			myModal.SetBody(Localization.instance.Get("COMMON_INFO_INPUT_MESSAGE_EMPTY_VERIFY"));
			myModal.ShowOkModal();
		}
		else
		{
			Modal myModal = modal;
			myModal.Init(Localization.instance.Get("COMMON_TITLE_CONTRIBUTE_CONF"), true);
			string alertComment = string.Empty;
			// In quest mode the quest alert appears only while raid help is disabled.
			if (IsQuestMode()) {
				if (!SingletonAppMonoBehaviour<Common>.instance.cache.consts.b("message_raid_help_enable", false)) {
					alertComment = Localization.instance.Get("C_MESSAGE_INFO_SEND_MESSAGE_ALERT_QUEST");
				}
			} else if (messageType == "community_comment") {
				// Topic id comes from the user, or from the community page's document when shown
				// there.
				int i = SingletonAppMonoBehaviour<Common>.instance.user.i("community_topic_id", 0);
				if (this is CommunityMessages) {
					i = ((CommunityMessages)this).document.i("id", 0);
				}

				bool isFound = false;
				// Uses the topic_alert text for the topic_ids group holding the id (the last match
				// wins), and the "else" entry when no group holds it.
				foreach (var key in SingletonAppMonoBehaviour<Common>.instance.cache.Get("topic_ids").json.keys) {
					if (SingletonAppMonoBehaviour<Common>.instance.cache.Get("topic_ids").ints(key).Contains(i)) {
						alertComment = SingletonAppMonoBehaviour<Common>.instance.cache.Get("topic_alert").s(key, string.Empty);
						isFound = true;
					}
				}
				if (!isFound) {
					alertComment = SingletonAppMonoBehaviour<Common>.instance.cache.Get("topic_alert").s("else", string.Empty);
				}
			}
			alertLabel.text = alertComment;
			myModal.SetBody(input.text);
			// The modal gets the post url and a callback. A null response leaves the input and
			// list as they are; any other response reloads the list, and the input is cleared only
			// when status is "success".
			myModal.SetCallback(url, (JSONObject _json) => {
				modal.Hide();
				if(_json != null) {
					Document _document = new Document(_json);
					if(_document.s("status", string.Empty) == "success") {
						input.text = string.Empty;
					}
					UpdateDisplay(true);
				}
			});
			myModal.ShowYesNoModal();
		}
	}

	void ApHealButton()
	{
		// ResponseFilterによる画面更新前にチェックする必要がある。
		JSONRequester.GetFromServer(Setting.getBaseURL() + "/users/check_ap", (JSONObject _json) => {
			SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(_json, false, true);
			Document _document = new Document(_json);
			// A no_ap entry in the response opens the no-AP modal under HUD0 with that entry as
			// its document.
			if(_document.has("no_ap"))
			{
				GameObject noApModalPrefab = (GameObject)Resources.Load("Common/PageParts/List/NoApModal");
				GameObject noApModalObject = (GameObject)Instantiate(noApModalPrefab, new Vector3(0, 0, -110), Quaternion.identity);
				NoApModal noApModal = noApModalObject.GetComponent<NoApModal> ();
				noApModalObject.transform.parent = common.transform.Find ("HUD0");
				noApModal.document = _document.doc ("no_ap");
				noApModal.Show(true);
			}
		});
	}

	void OnScrollBarUpdate(UIScrollBar sb)
	{
		scrollValue = sb.scrollValue;
		// LoadRows checks the threshold again, so this only starts a scroll-triggered load.
		if (scrollValue > TRIGGER_SCROLL_VALUE)
		{
			LoadRows(false, true);
		}
	}


	private bool IsQuestMode() {
		return (parentPage != null) && (parentPage is Quest);
	}

	protected virtual string url {
		 get {
				// The text is URL-escaped; quest mode appends the quest page's query and, when
				// help is enabled, the user's help_id.
				string url_ = string.Format("/comments/create?message_type_id={0}&text={1}", messageType, WWW.EscapeURL(input.text));
				// If on questmode, parentPage must be QuestPage.
				if (IsQuestMode())
				{
					url_ += parentPage.messageQuery;
					if (UserInfo.Instance.QuestUserHelpEnable)
					{
						url_ += "&help_id="+SingletonAppMonoBehaviour<Common>.instance.user.s("help_id", string.Empty);
					}
				}
				return url_;
			}
	}

	void NoGuildButtonClick()
	{
		PageMessage pagemessage = new PageMessage("name=GuildTopNotJoined&base=Common/Pages/GuildTopNotJoined");
		common.ShowPage(pagemessage);
	}

	void ClearOwnLogButtonClick()
	{
		// Clears the user's own messages after confirmation, then rebuilds the list.
		SingletonAppMonoBehaviour<Common>.instance.modal.ShowYesNoModal(
			Localization.instance.Get("COMMON_TITLE_CONFIRM"),
			Localization.instance.Get("C_MESSAGE_INFO_CLEAR_CONFIRM"),
			()=>{
				JSONRequester.GetFromServer(Setting.getBaseURL() + "/comments/clear", (JSONObject _json) => {
					SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(_json, false, true);
					UpdateDisplay(true);
				});
			});
	}

	void ShowSetting()
	{
		Dictionary<string,List<SettingParts.SettingEntry>> data = new Dictionary<string,List<SettingParts.SettingEntry>>();

		// Each toggle reads and writes a property on the shared message object; the clear entry
		// calls ClearOwnLogButtonClick by name on this GameObject.
		data["MESSAGE_SETTING_TITLE_GENERAL"] = new List<SettingParts.SettingEntry>{
			new SettingParts.SettingEntry(
					"MESSAGE_LABEL_LOG_NOTIFY_SE",
					"MESSAGE_LABEL_LOG_NOTIFY_SE_DESC",
					null,
					() => SingletonAppMonoBehaviour<Common>.instance.message.notifySe,
					val => SingletonAppMonoBehaviour<Common>.instance.message.notifySe = val),
			new SettingParts.SettingEntry(
					"MESSAGE_LABEL_LOG_COPY",
					"MESSAGE_LABEL_LOG_COPY_DESC",
					null,
					() => SingletonAppMonoBehaviour<Common>.instance.message.messageCopy,
					val => SingletonAppMonoBehaviour<Common>.instance.message.messageCopy = val),
			new SettingParts.SettingEntry(
					"MESSAGE_LABEL_OWN_LOG_CLEAR",
					"MESSAGE_LABEL_OWN_LOG_CLEAR_DESC",
					string.Empty,
					this.gameObject,
					"MESSAGE_BTN_OWN_LOG_CLEAR",
					"ClearOwnLogButtonClick"),
			new SettingParts.SettingEntry(
					"MESSAGE_LABEL_STAMP_SIZE",
					"MESSAGE_LABEL_STAMP_SIZE_DESC",
					null,
					() => SingletonAppMonoBehaviour<Common>.instance.message.stampSizeGaugeValue,
					val => {
						SingletonAppMonoBehaviour<Common>.instance.message.stampSize = val;
						SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-5", 0.333f);
					})
		};

		data["MESSAGE_SETTING_TITLE_BALOON"] = new List<SettingParts.SettingEntry>{
			new SettingParts.SettingEntry(
					"MESSAGE_LABEL_LOG_SHOW_BALLOON_ROOM",
					"MESSAGE_LABEL_LOG_SHOW_BALLOON_ROOM_DESC",
					null,
					() => SingletonAppMonoBehaviour<Common>.instance.message.showCommunityBalloonMessages,
					val => SingletonAppMonoBehaviour<Common>.instance.message.showCommunityBalloonMessages = val),
			new SettingParts.SettingEntry(
					"MESSAGE_LABEL_LOG_SHOW_BALLOON_GUILD",
					"MESSAGE_LABEL_LOG_SHOW_BALLOON_GUILD_DESC",
					null,
					() => SingletonAppMonoBehaviour<Common>.instance.message.showGuildBalloonMessages,
					val => SingletonAppMonoBehaviour<Common>.instance.message.showGuildBalloonMessages = val)
		};

		if (!isSettingShowed) {
			settingParts.CreateAndShow("MESSAGE_SETTING_TITLE", data);
			isSettingShowed = true;
		} else {
			settingParts.Show();
		}

		// Set on every open; closing the panel rebuilds the list and saves the tab, so setting
		// changes show at once.
		settingParts.OnHide = () => {
			UpdateDisplay(false);
		};
	}

	void ShowStamp()
	{
		// Offers the stamps listed under line1 of the cached message_stamps, and sends the chosen
		// one.
		List<string> stamps = common.cache.Get("message_stamps").strs("line1");
		MessageStampPopup.Init(stamps, n => SendStamp(n));
	}

	protected virtual void SendStamp(string n) {
		// Touch stays off until the response arrives and the list has been rebuilt.
		common.TouchDisable();
		string url = string.Format("/comments/stamp?message_type_id={0}&stamp={1}", messageType, n);
		JSONRequester.GetFromServer(Setting.getBaseURL() + url, (JSONObject a) => {
			bool isSuccess = common.ResponseFilter(a);
			UpdateDisplay(true);
			common.TouchEnable();
		});
	}
}
