/*
 * Polls the server for messages, sorts them into per-type queues and shows them one at a time in a
 * footer bar and a quest header label. StackUpdater waits until the app is prepared and out of the
 * tutorial, then calls UpdateMessages on an interval. That loads the messages entry, reacts to
 * expiry and time data, and hands off to UpdateMessageStack, which skips seen ids and fills the
 * queues. DisplayUpdater drains messagesQueue at a pace set by its length and starts the footer
 * and header animations, which share phase fields. CheckCoroutines restarts either loop when its
 * heartbeat timestamp goes stale, and player settings live in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Kayac.Lobi.SDK;

public class MessageParts : PagePartsBase
{
	#region チェック付き再起動機構
	/// <summary>
	/// Seconds without a heartbeat after which CheckCoroutines restarts the matching loop; the
	/// stack loop gets longer because one pass waits the request interval plus the load.
	/// </summary>
	private const float RESTART_STACK_UPDATER_INTERVAL = 25f;
	private const float RESTART_DISPLAY_UPDATER_INTERVAL = 5f;
	#endregion
	public UIPanel headerLabels;
	public UILabel headerTextLabel;

	public GameObject footerGo;
	public UIPanel footerLabels;
	public UILabel footerTextLabel;
	public UILabel footerRightLabel;
	public UISprite footerBgSprite;

	public int footerAnimationPhase;
	public string footerAnimationAfterText;
	public string footerAnimationAfterTextRight;
	public Message currentFooterMessage;

	public GameObject headerQuestGo;
	public GameObject headerQuestLabel;
	public UILabel headerQuestTextLabel;
	public int headerQuestAnimationPhase;
	public string headerQuestAnimationAfterText;
	public float displayUpdateInterval;
	public int lastReadAt;

	public Queue<Message> messagesQueue = new Queue<Message>();
	public Queue<HelpMessage> helps = new Queue<HelpMessage>();
	public Queue<Message> battleActivitiesForAnim = new Queue<Message>();
	/// <summary>
	/// Per-type queues that other code reads through GetQueue and Dequeue; UpdateMessageStack caps
	/// each at 80 entries.
	/// </summary>
	public Dictionary<string, Queue<Message>> messages = new Dictionary<string, Queue<Message>>();
	public List<string> ids = new List<string>(); // 同じメッセージを流さない
	public List<string> helpedIds = new List<string>();
	/// <summary>
	/// While true, UpdateMessageStack queues only the newest balloon message instead of all of
	/// them, so a first load doesn't replay the whole backlog.
	/// </summary>
	private bool isFirst = true;

	#region チェック付き再起動機構
	/// <summary>
	/// Set while UpdateMessages runs so a forced call and the polling loop don't load at the same
	/// time; cleared at its end, by StackUpdater and on restart.
	/// </summary>
	private bool isUpdateMessageDuringExecution;
	private float lastStackUpdaterTime;
	private float lastDisplayUpdaterTime;
	#endregion

	/// <summary>
	/// Strips colour tags such as [abc] (lower-case hex only, also an empty []) and the closing [-]
	/// before the text is wrapped in its own colour.
	/// </summary>
	private Regex reg = new Regex ("\\[[0-9a-f]*\\]|\\[\\-\\]");

	/// <summary>
	/// Clears the display queue, per-type queues and seen ids, so messages already seen can be
	/// shown again; helps, battle activities and lastReadAt are left as they are.
	/// </summary>
	public void InitQueue()
	{
		Debug.Log("InitQueue");
		messagesQueue = new Queue<Message> ();
		messages = new Dictionary<string, Queue<Message>> ();
		ids = new List<string> ();
	}

	//メッセージロード時のURLに追加クエリを設置
	public string loadUrl
	{
		get
		{
			// For example lastReadAt 1200, info_version 3 and page type P give
			// /users/messages?last_read_at=1200&info_version=3&page_type=P; messageQuery is
			// appended as is, so it must bring its own leading '&'.
			var url = string.Format ("/users/messages?last_read_at={0}", lastReadAt);
			if(common.cache.Has ("info_version"))
			{
				url += "&info_version=" + common.cache.Get ("info_version").json.n.ToString ();
			}

			// 会話系メッセージフィルタリング処理はここで行う
			// GameFeatureコール時点ではSingletonAppMonoBehaviour<Common>.instance.currentPageがnullのことが多い
			if (common.currentPage != null) {
				url += "&page_type=" + common.currentPage.type;

				if (common.currentPage.messageQuery != string.Empty) {
					url += common.currentPage.messageQuery;
				}
			}

			return url;
		}
	}

	/// <summary>
	/// Returns both animation phases to idle and restores label alpha, so a phase left at 1 or 2
	/// doesn't keep later messages from animating.
	/// </summary>
	public void InitializePhase ()
	{
		headerQuestAnimationPhase = 0;
		headerTextLabel.alpha = 1f;

		footerAnimationPhase = 0;
		footerLabels.alpha = 1f;
	}

	public override void OnLoadOption ()
	{
		var key = "display_footer";
		var isNewActive = option.b (key, false);
		var isChangeToNewActive = false;
		// Phases are reset only when the footer goes from hidden to shown.
		if (isNewActive && !footerGo.gameObject.activeInHierarchy) {
			isChangeToNewActive = true;
		}
		footerGo.SetActive (isNewActive);
		if (isChangeToNewActive) {
			InitializePhase ();
		}
		key = "display_header_quest";
		isNewActive = option.b (key, false);
		isChangeToNewActive = false;
		// While recording, the header quest stays hidden even when the option asks for it, and the
		// phases are reset.
		if (isNewActive && Common.instance.IsRecording) {
			isNewActive = false;
			isChangeToNewActive = true;
		}
		headerQuestGo.SetActive (isNewActive);

		if (isChangeToNewActive) {
			InitializePhase ();
		}
	}

	/// <summary>
	/// Stops the display loop so queued messages don't overwrite the recording text placed in the
	/// footer labels.
	/// </summary>
	public void StartRecordMode()
	{
		StopCoroutine("DisplayUpdater");
		UpdateRecordModeDisplay ();
		InitializePhase ();
	}

	public void UpdateRecordModeDisplay()
	{
		// Falls back to the localized default when the user has no memo; the right label reads as
		// name and level, e.g. 'Name Lv.12'.
		var recStr = Common.instance.user.s ("memo", string.Empty);
		if (recStr == string.Empty) {
			recStr = Localization.instance.Get ("MESSAGE_FOOTER_REC_MESSAGE_DEFAULT");
		}
		footerLabels.gameObject.transform.Find ("TextLabel").GetComponent<UILabel> ().text = recStr;
		footerLabels.gameObject.transform.Find ("RightLabel").GetComponent<UILabel> ().text =
			string.Format ("{0} Lv.{1}", Common.instance.user.s ("name", string.Empty), Common.instance.user.s ("level", string.Empty));

		headerQuestGo.SetActive (!Common.instance.IsRecording);
	}

	/// <summary>
	/// Restarts the display loop, which first goes through its prepare and tutorial waits again.
	/// </summary>
	public void FinishRecordMode()
	{
		StopCoroutine("DisplayUpdater");
		StartCoroutine("DisplayUpdater");
		InitializePhase ();
	}

	public void HideFooterMessage()
	{
		footerGo.SetActive (false);
	}

	void Start ()
	{
		// Settings load before the loops start because UpdateMessageStack reads the balloon flags.
		isFirst = true;
		InitMessageSettings ();

		StartCoroutine ("StackUpdater");
		StartCoroutine ("DisplayUpdater");
	}

	private IEnumerator DisplayUpdater ()
	{
		lastDisplayUpdaterTime = Time.realtimeSinceStartup;
		while (true) {
			if (common.IsPrepared ()) {
				break;
			}
			yield return new WaitForSeconds(1f);
		}

		while (common.IsTutorial ()) {
			yield return new WaitForSeconds(1f);
		}

		while (true) {
			lastDisplayUpdaterTime = Time.realtimeSinceStartup;
			try
			{
				// One message per pass, and only when a target label is shown. Otherwise the
				// current footer message is rewritten without animation so its relative age text
				// keeps up.
				if (messagesQueue.Count > 0 && (headerQuestLabel.gameObject.activeInHierarchy || footerGo.gameObject.activeInHierarchy)) {
					var message = messagesQueue.Dequeue ();
					UpdateMessageText (message);
				} else if (null != currentFooterMessage) {
					footerAnimationAfterText = ArrangeMessageText(currentFooterMessage, 27);
					footerLabels.gameObject.transform.Find ("TextLabel").GetComponent<UILabel> ().text = footerAnimationAfterText;
					footerAnimationAfterTextRight = string.Format("[{0}]{1} {2}[-]", currentFooterMessage.ColorTag (), currentFooterMessage.writerName, currentFooterMessage.NicedCreatedAt ());
					footerLabels.gameObject.transform.Find ("RightLabel").GetComponent<UILabel> ().text = footerAnimationAfterTextRight;
				}
			}
			catch (Exception ex)
			{
				Debug.Log("Exception: \n" + ex.Message + ":\n" + ex.ToString());
			}
			// The pause comes from UpdateMessageStack, between 2.0 and about 3.86 seconds.
			yield return StartCoroutine(WaitForSecondsIgnoreTimeScale(displayUpdateInterval));
		}
	}

	private IEnumerator StackUpdater ()
	{
		// チェック付き再起動機構のために共通化
		lastStackUpdaterTime = Time.realtimeSinceStartup;

		while (true) {
			if (common.IsPrepared ()) {
				break;
			}
			yield return new WaitForSeconds(1f);
		}

		while (common.IsTutorial ()) {
			yield return new WaitForSeconds(1f);
		}

		// The first pass fills the queues from the cached messages entry before any request is
		// made.
		UpdateMessageStack ();

		while (true) {
			// チェック付き再起動機構のためにこのタイミングで再計算
			lastStackUpdaterTime = Time.realtimeSinceStartup;

			// Wait in seconds, taken from consts once they are loaded, 10 otherwise.
			var intervalSec = 10;
			if (common.cache.consts != null) {
				intervalSec = common.cache.consts.i ("message_request_interval_sec", 10);
			}
			yield return StartCoroutine(WaitForSecondsIgnoreTimeScale (intervalSec));
			while (common.IsLoading ()) {
				yield return new WaitForSeconds (0.5f);
			}
			// Runs on common's coroutine runner, so StopCoroutine calls on this component don't
			// end a load in flight; this loop still waits for it to finish.
			yield return common.StartCoroutine (UpdateMessages());
			isUpdateMessageDuringExecution = false; //フリーズ検知改修に伴い追加
		}
	}

	/// <summary>
	/// Meant to be called periodically; _isForce restarts without checking timestamps, though the
	/// display loop still isn't touched while recording.
	/// </summary>
	public void CheckCoroutines(bool _isForce = false)
	{
		// チェック付き再起動機構
		if (Time.realtimeSinceStartup - lastStackUpdaterTime > RESTART_STACK_UPDATER_INTERVAL || _isForce) {
			StopCoroutine ("StackUpdater");
			// Clears the guard so the restarted loop's first UpdateMessages isn't turned away by a
			// flag the stopped loop left set.
			isUpdateMessageDuringExecution = false;
			StartCoroutine ("StackUpdater");
		}
		if (Common.instance.IsRecording == false){
			//レコーダー動作時にはメッセージがレコードモードと入れ替る(共有部分に割り込んでくる)ので何もしない
			if (Time.realtimeSinceStartup - lastDisplayUpdaterTime > RESTART_DISPLAY_UPDATER_INTERVAL || _isForce) {
				StopCoroutine ("DisplayUpdater");
				StartCoroutine ("DisplayUpdater");
			}
		}
	}

	//強制的なメッセージ受信
	public void TriggerUpdateMessages()
	{
		// Returns at once if a load is already running.
		common.StartCoroutine (UpdateMessages ());
	}

	public IEnumerator UpdateMessages ()
	{
		if( isUpdateMessageDuringExecution){
			//更新処理重複防止(念の為)
			yield break;
		}
		isUpdateMessageDuringExecution = true; //念の為、更新処理重複防止
		// Polls every 0.2 seconds until the UUID is set; the guard stays set meanwhile, so other
		// calls are turned away.
		while( UserInfo.Instance.IsUUIDBlank() ){
			yield return new WaitForSeconds(0.2f);
		}

		bool force = true;
		bool silent = true;
		// The result is polled every 0.1 seconds until prepared.
		var loadMessage = common.cache.DataLoad ("messages", loadUrl, force, silent);
		while (true) {
			if (loadMessage.IsPrepared ()) {
				break;
			}
			yield return new WaitForSeconds(0.1f);
		}
		try
		{
			var expires = loadMessage.doc ("expires");
			// Server 'expires' versions newer than the local ones trigger reloads: asset info is
			// reloaded and preload is flagged to run again; an assetInfo not yet loaded skips this
			// check.
			if (common.asset.assetInfo != null && common.asset.assetInfo.l ("version", 0) < expires.l ("asset_info", 0)) {
				common.asset.LoadAssetInfo ();
				common.shouldPreloadAgain = true;
			}
			if (common.appConf.l ("version", 0) < expires.l ("app_conf", 0)) {
				// アセットバンドル更新処理ごとアセットバンドル情報を差し替えるのでメッセージ通信終了時の次の更新処理ではHTTPリクエストが発生しない
				common.LoadAppConf(delegate(JSONObject _json) {
					if (_json == null) {
						Debug.Log ("app_conf load faild..");
					} else {
						// Each string in the new app_conf's expires list is a cache path, expired
						// so the next load of it refetches.
						var list = common.appConf.doc("expires").json.list;
						foreach (var json in list) {
							var path = json.str;
							common.cache.Expire (path);
						}
					}
				});
			}
			if (loadMessage.has ("time")) {
				Common.instance.UpdateTimeDiff (loadMessage.l ("time", 0), false);
			}
			if (loadMessage.has ("consts_update")) {
				Common.instance.cache.consts.Merge (loadMessage.doc ("consts_update"));
			}
			// Reads the cached 'messages' entry, the key this load was made under. An exception
			// anywhere above is logged and skips the rest, and the guard is still cleared.
			UpdateMessageStack();
		}
		catch (Exception ex)
		{
			Debug.Log("Exception: \n" + ex.Message + ":\n" + ex.ToString());
		}
		isUpdateMessageDuringExecution = false;
	}

	/// <summary>
	/// Walks the cached messages object, whose keys are message types and whose values are lists of
	/// message documents, and routes each unseen message by type.
	/// </summary>
	public void UpdateMessageStack ()
	{
		var info = common.cache.Get ("messages");
		Document doc;
		Message lastMessage = null;
		var lastMessageId = string.Empty;

		for (var i = 0; i < info.json.Count; i++)
		{
			string type;
			try
			{
				// A key or entry that can't be read is logged and skipped; the other types still
				// go through.
				type = info.json.keys[i].ToString ();
				doc = new Document (info.json.list[i]);
			}
			catch (Exception ex)
			{
				Debug.Log("Exception: \n" + ex.Message + ":\n" + ex.ToString());
				continue;
			}
			foreach (var docInfo in doc.docList)
			{
				lastMessageId = docInfo.s ("id", string.Empty);
				// Any id seen before is skipped, including an empty one: the first message without
				// an id is kept and later ones are dropped.
				if (ids.Contains (lastMessageId)) {
					continue;
				} else {
					ids.Add (lastMessageId);
				}
				var isGuildOrNowMessage = false;
				var isShowInBalloon = false;
				// ギルドと今ボコッてる！、コミュニティ、その他（友達救援ふくむ）でわける
				switch (type) {
				// Friend help requests go only to helps and skip the rest of the loop, so they
				// don't move lastReadAt.
				case "user_help":
					helps.Enqueue (new HelpMessage (docInfo));
					Debug.Log ("フレンド救援(Enqueue) : " + docInfo.ToString ());
					continue;
				case "guild_help":
				case "battle_activity":
				case "community_help":
				case "community_raid_call":
				case "tmp_user_comment":
					isGuildOrNowMessage = true;
					break;
				case "guild_comment":
					isGuildOrNowMessage = true;
					// Guild and community comments reach the balloon only when the matching
					// setting is on; user comments always do. Types not listed build a Message but
					// land in no queue.
					isShowInBalloon = showGuildBalloonMessages;
					break;
				case "community_comment":
					isGuildOrNowMessage = true;
					isShowInBalloon = showCommunityBalloonMessages;
					break;
				case "user_comment":
					isGuildOrNowMessage = true;
					isShowInBalloon = true;
					break;
				}
				var message = new Message (type, docInfo);

				// バトルタブのアクティビティ
				if (type == "battle_activity") {
					// Battle activities are queued twice: here for animation and in messages under
					// their type.
					battleActivitiesForAnim.Enqueue(message);
				}

				if (isGuildOrNowMessage) {
					if (!messages.ContainsKey (type)) {
						messages [type] = new Queue<Message> ();
					}
					messages [type].Enqueue (message);
				}

				var createdAt = docInfo.i ("created_at", 0);
				if (isShowInBalloon) {
					if (isFirst) {
						// Strict > keeps the earlier of two messages with the same createdAt.
						if (lastMessage == null || createdAt > lastMessage.createdAt)
						{
							lastMessage = message;
						}
					} else {
						messagesQueue.Enqueue (message);
					}
				}
				// lastReadAt becomes the newest createdAt seen and is sent back as last_read_at on
				// the next request.
				lastReadAt = Mathf.Max (lastReadAt, createdAt);
			}
		}
		// 一番新しいメッセージのみ表示してあとは破棄
		if (isFirst && lastMessage != null) {
			messagesQueue.Enqueue (lastMessage);
		}
		isFirst = false;
		foreach (var message in messages) {
			// The oldest messages are dropped beyond 80 per type.
			while (message.Value.Count > 80) {
				message.Value.Dequeue ();
			}
		}
		//メッセージ表示のインターバルは[キューの数 * -0.2857 + 3.8571 ]で可変にし、2.0秒を下回らないように調整
		displayUpdateInterval = -0.2857f * messagesQueue.Count + 3.8571f;
			//変化のカーブ
			//0.2857秒(2.0秒から3.8571秒)でアニメーション(最大の変化が0,2857なのでこれを数値を表示時間に変換)
			//表示時間が2.0秒を下回らないように調整(待機時間の初期値が最大3.85792秒であることを前提に0.2857*5+2.0 = 3.857でキリよく減速をやめる)
		displayUpdateInterval = Mathf.Max (displayUpdateInterval, 2.0f);

		return;
	}

	/// <summary>
	/// A missing type returns a new empty queue that isn't stored, so anything put into it is lost.
	/// </summary>
	public Queue<Message> GetQueue (string _name)
	{
		if (!messages.ContainsKey (_name)) {
			return new Queue<Message> ();
		}
		return messages [_name];
	}

	/// <summary>
	/// Null on a missing or empty type, so callers must check before use.
	/// </summary>
	public Message Dequeue (string _name)
	{
		if (!messages.ContainsKey (_name)) {
			return null;
		}
		if (messages [_name].Count <= 0) {
			return null;
		}
		return messages [_name].Dequeue ();
	}

	/// <summary>
	/// Tags are removed and newlines become spaces before counting. With _length 27, a 30-character
	/// result keeps its first 27 characters plus '...', then is wrapped in the message's colour
	/// tag.
	/// </summary>
	private string ArrangeMessageText (Message _message, int _length)
	{
		var text = reg.Replace (_message.text, string.Empty);
		text = text.Replace ("\n", " ");
		if (text.Length > _length) {
			text = text.Substring (0, _length) + "...";
		}
		return string.Format ("[{0}]{1}[-]", _message.ColorTag (), text);
	}

	/// <summary>
	/// The branch is chosen by the header-quest phase. UpdateMessageText starts this coroutine
	/// first, so when both are idle it still reads 0 and animates. While the header is in phase 1,
	/// it only stores the new text for DisplayUpdater's next refresh; in phase 2 it drops the
	/// message.
	/// </summary>
	private IEnumerator UpdateMessageTextFooter (Message _message)
	{
		if (footerGo.gameObject.activeInHierarchy) {
			if (headerQuestAnimationPhase == 0) {
				footerAnimationAfterText = ArrangeMessageText (_message, 27);
				footerAnimationAfterTextRight = string.Format ("[{0}]{1} {2}[-]", _message.ColorTag (), _message.writerName, _message.NicedCreatedAt ());
				currentFooterMessage = _message;
				footerAnimationPhase = 1;
				var duration = 0.08f;
				// Fades out while moving 4 up over 0.08 s, swaps the text, then fades back in at
				// rest over 0.13 s.
				TweenPosition.Begin (footerLabels.gameObject, duration, new Vector3 (0f, 4f, -1f));
				TweenAlpha.Begin (footerLabels.gameObject, duration, 0);
				yield return new WaitForSeconds (duration);
				footerAnimationPhase = 2;
				footerLabels.gameObject.transform.Find ("TextLabel").GetComponent<UILabel> ().text = footerAnimationAfterText;
				footerLabels.gameObject.transform.Find ("RightLabel").GetComponent<UILabel> ().text = footerAnimationAfterTextRight;
				duration = 0.13f;
				TweenPosition.Begin (footerLabels.gameObject, duration, Vector3.zero);
				TweenAlpha.Begin (footerLabels.gameObject, duration, 1);
				if (_message.ShouldPlaySE () && isNotifySeOn) {
					Common.instance.audioManager.PlaySE("sound/S-7");
				}
				yield return new WaitForSeconds (duration);
				footerAnimationPhase = 0;
			} else if (headerQuestAnimationPhase == 1) {
				footerAnimationAfterText = ArrangeMessageText (_message, 27);
				footerAnimationAfterTextRight = string.Format ("[{0}]{1} {2}[-]", _message.ColorTag (), _message.writerName, _message.NicedCreatedAt ());
				currentFooterMessage = _message;
			}
		} else {
			// With the footer hidden, texts are written at once so they are current when it
			// appears.
			footerLabels.gameObject.transform.Find ("TextLabel").GetComponent<UILabel> ().text = ArrangeMessageText (_message, 27);
			footerAnimationAfterTextRight = string.Format ("[{0}]{1} {2}[-]", _message.ColorTag (), _message.writerName, _message.NicedCreatedAt ());
			currentFooterMessage = _message;
			footerLabels.gameObject.transform.Find ("RightLabel").GetComponent<UILabel> ().text = footerAnimationAfterTextRight;
		}
	}

	private IEnumerator UpdateMessageTextHeaderQuest(Message _message)
	{
		if (headerQuestLabel.gameObject.activeInHierarchy) {
			if (headerQuestAnimationPhase == 0) {
				// Phase 1 covers the fade-out. A message arriving then replaces
				// headerQuestAnimationAfterText, so the swap shows the newest one; one arriving in
				// phase 2 is dropped.
				headerQuestAnimationPhase = 1;
				headerQuestAnimationAfterText = ArrangeMessageText (_message, 21);
				var duration = 0.08f;
				TweenPosition.Begin (headerQuestLabel, duration, new Vector3 (-82f, 4f, -1f));
				TweenAlpha.Begin (headerQuestLabel, duration, 0);
				yield return new WaitForSeconds (duration);
				headerQuestAnimationPhase = 2;
				headerQuestLabel.GetComponent<UILabel> ().text = headerQuestAnimationAfterText;
				duration = 0.13f;
				TweenPosition.Begin (headerQuestLabel, duration, new Vector3 (-82f, -1.5f, -1f));
				TweenAlpha.Begin (headerQuestLabel, duration, 1);
				if (_message.ShouldPlaySE () && isNotifySeOn) {
					Common.instance.audioManager.PlaySE("sound/S-7");
				}
				yield return new WaitForSeconds (duration);
				headerQuestAnimationPhase = 0;
			} else if (headerQuestAnimationPhase == 1) {
				headerQuestAnimationAfterText = ArrangeMessageText (_message, 21);
			}
		} else {
			headerQuestLabel.GetComponent<UILabel> ().text = ArrangeMessageText (_message, 21);
		}
	}

	private void UpdateMessageText (Message _message)
	{
		StartCoroutine (UpdateMessageTextFooter (_message));
		StartCoroutine (UpdateMessageTextHeaderQuest (_message));
	}

	/// <summary>
	/// Only the first Quest page is checked; if it is hidden, not playing, not user-played or
	/// already modal, nothing opens. Otherwise it is marked modal, capture is paused when the page
	/// carries record data and capture runs, the quest is paused and the log page opens. With no
	/// Quest page, the log page opens directly.
	/// </summary>
	private void ShowLogPage ()
	{
		foreach (var page in Common.instance.pages) {
			if (page.Value is Quest) {
				var quest = (Quest)page.Value;
				if (!quest.IsShown()) {
					return;
				}
				if (!quest.IsPlaying()) {
					return;
				}
				if (!quest.IsUserPlayPlaying()) {
					return;
				}
				if (true == quest.isShowingModal) {
					return;
				}
				else {
					quest.isShowingModal = true;
				}
				if (quest.pageMessage.data.ContainsKey ("record")
					&& LobiRecBridge.IsCapturing ()
					&& !(LobiRecBridge.IsPaused ())){
					LobiRecBridge.PauseCapturing ();
				}
				quest.Pause ();
				break;
			}
		}
		var _pageMessage = new PageMessage ("name=Messages&base=Common/Pages/Messages&method=Stack");
		common.ShowPage (_pageMessage);
	}

	/// <summary>
	/// The setter writes through to PlayerPrefs right away.
	/// </summary>
	public bool notifySe
	{
		get {
			return notifySe_;
		}
		set {
			notifySe_ = value;
			PlayerPrefs.SetInt ("MessageNotifySe", value ? 1 : 0);
			PlayerPrefs.Save ();
		}
	}

	private bool notifySe_;
	private bool isNotifySeOn
	{
		get {
			return notifySe;
		}
	}

	public float stampSize
	{
		get {
			return stampSize_;
		}
		set {
			// Stored already mapped: gauge 0 gives 0.5 and 1 gives 1.0; stampSizeGaugeValue maps
			// back, e.g. 0.75 to 0.5.
			stampSize_ = value * 0.5f + 0.5f;
			PlayerPrefs.SetFloat ("MessageStampSize", stampSize_);
			PlayerPrefs.Save ();
		}
	}
	private float stampSize_;
	public float stampSizeGaugeValue
	{
		get {
			return (this.stampSize - 0.5f) / 0.5f;
		}
	}

	public bool showCommunityBalloonMessages
	{
		get {
			return showCommunityBalloonMessages_;
		}
		set {
			showCommunityBalloonMessages_ = value;
			PlayerPrefs.SetInt ("CommunityBalloonMessages", value ? 1 : 0);
			PlayerPrefs.Save ();
		}
	}

	public bool showGuildBalloonMessages
	{
		get {
			return showGuildBalloonMessages_;
		}
		set {
			showGuildBalloonMessages_ = value;
			PlayerPrefs.SetInt ("GuildBalloonMessages", value ? 1 : 0);
			PlayerPrefs.Save ();
		}
	}

	public bool messageCopy
	{
		get {
			return messageCopy_;
		}
		set {
			messageCopy_ = value;
			PlayerPrefs.SetInt ("MessageCopy", value ? 1 : 0);
			PlayerPrefs.Save ();
		}
	}

	private bool showCommunityBalloonMessages_;
	private bool  showGuildBalloonMessages_;
	private bool messageCopy_;
	private bool isMessageCopyOn
	{
		get {
			return messageCopy;
		}
	}

	private void InitMessageSettings()
	{
		// When a key exists, the backing field is set and nothing is rewritten; when it's missing,
		// the setter runs so the default true is saved. The copy setting's default is set on the
		// field and isn't saved.
		if (PlayerPrefs.HasKey ("MessageNotifySe")) {
			if (PlayerPrefs.GetInt ("MessageNotifySe") == 1) {
				notifySe_ = true;
			} else {
				notifySe_ = false;
			}
		} else {
			notifySe = true;
		}

		if (PlayerPrefs.HasKey("CommunityBalloonMessages")) {
			if (PlayerPrefs.GetInt ("CommunityBalloonMessages") == 1) {
				showCommunityBalloonMessages_ = true;
			} else {
				showCommunityBalloonMessages_ = false;
			}
		} else {
			showCommunityBalloonMessages = true;
		}

		if (PlayerPrefs.HasKey ("GuildBalloonMessages")) {
			if (PlayerPrefs.GetInt ("GuildBalloonMessages") == 1) {
				showGuildBalloonMessages_ = true;
			} else {
				showGuildBalloonMessages_ = false;
			}
		} else {
			showGuildBalloonMessages = true;
		}

		if (PlayerPrefs.HasKey ("MessageCopy")) {
			if (PlayerPrefs.GetInt ("MessageCopy") == 1) {
				messageCopy_ = true;
			} else {
				messageCopy_ = false;
			}
		} else {
			messageCopy_ = true;
		}

		if (PlayerPrefs.HasKey ("MessageStampSize")) {
			// Read into the field directly, since the setter would scale the stored value a second
			// time.
			stampSize_ = PlayerPrefs.GetFloat ("MessageStampSize");
		} else {
			stampSize_ = 1f;
		}

		SetBallonSprite();
	}

	void SetBallonSprite()
	{
		// Height over width: height 768 and width 1024 give 0.75, over 0.65, so the wide balloon
		// sprite, size and position are used. Height 640 and width 1136 give about 0.56 and keep
		// the scene's setup.
		float proportion = (float)Screen.height	/ (float)Screen.width;
		if(proportion > 0.65){
			footerBgSprite.spriteName="9s_footer_log_baloon";
			footerBgSprite.transform.localScale = new Vector3 (952f, 76f, 1f);
			footerBgSprite.transform.localPosition = new Vector3 (476f, 0f, 0f);
		}
	}
}
