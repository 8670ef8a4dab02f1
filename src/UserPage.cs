/*
 * Drives a profile page for either the viewer's own account or another user, switching between two
 * button groups and filling labels from cached documents. OnPrepare waits for required data, reads
 * the target id from the user_temp cache entry, sets the follow state and then calls
 * UpdateDisplay. UpdateDisplay resolves userTemp and guildTemp from the cache only while userTemp
 * is null, then refreshes labels and button states; OnPrepareReshow and OnRequireDocumentUpdated
 * call it again. Click handlers open modals or send server requests, and the rename and memo
 * handlers clear userTemp so the next UpdateDisplay rereads it. isFollowed is set in OnPrepare,
 * flipped by FollowClick and drawn by UpdateFollowButton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static GuildTop;
using UITween;

public class UserPage : PageBase
{
	// 自分のボタン
	public GameObject myButtonsGo;

	// ユーザーのボタン
	public GameObject userButtonsGo;

	// 通知
	public UIImageButton notificationButton;

	// 招待ボタン
	public UIImageButton invitationButton;

	// ギルド詳細ボタン
	public UIImageButton guildDetailButton;

	// フォローボタン
	public UIImageButton followButton;

	// ラベル
	public UILabel buttonLabel;

	public UILabel messageButtonLabel;

	// ユーザのレベル
	public UILabel levelTitleLabel;

	// ユーザのレベル
	public UILabel levelLabel;

	// ユーザのユーザ名ラベル
	public UILabel nameLabel;

	// ユーザのギルド名ラベル
	public UILabel guildNameLabel;

	// フォローしているルーム
	public UILabel followRoomNameLabel;

	// ユーザの前回ログイン時間
	public UILabel lastLoginLabel;

	// ルーム名ラベル
	public UILabel roomTitleLabel;

	// 通知禁止ラベル
	public UILabel pushNotifireTitleLabel;

	// 招待ラベル
	public UILabel invitationLabel;

	// ブロックラベル
	public UILabel blockLabel;

	// プロフィール
	public UIInput memoInput;

	/// <summary>
	/// Shown together with an editable memoInput only on the viewer's own page; UpdateDisplay hides
	/// it for other users.
	/// </summary>
	public GameObject memoInputIconGo;

	// モーダル
	public Password passwordModal;

	/// <summary>
	/// Its callback clears userTemp, so after a rename UpdateDisplay rereads the user document from
	/// the cache.
	/// </summary>
	public ChangeNameModal changeNameModal;

	// 通知
	public NotificationParts notificationParts;

	// メッセージパーツ
	public UserMessageParts messageParts;

	// ユーザー検索
	public GameObject searchUserGo;

	// ユーザのUUID
	public string userId;

	// ユーザのテンプドキュメント
	public Document userTemp;

	// ギルドのテンプドキュメント
	private Document guildTemp;

	// 自分の現在のギルドドキュメント
	private Document myGuildDoc;

	// 招待URL
	private string invitationButtonUrl;

	// 招待メッセージ
	private string invitationMessage;

	// フォローしているかどうか
	private bool isFollowed;

	// パスワード
	GameObject passwordModalGo
	{
		get
		{
			return passwordModal.gameObject;
		}
	}

	// 名前変更
	GameObject changeNameModalGo
	{
		get
		{
			return changeNameModal.gameObject;
		}
	}

	// 通知
	GameObject notificationGo
	{
		get
		{
			return notificationParts.gameObject;
		}
	}

	// メッセージ
	GameObject messageGo
	{
		get
		{
			return messageParts.gameObject;
		}
	}

	/// <summary>
	/// メッセージのリクエストオプション
	/// </summary>
	/// <returns></returns>
	public override string messageQuery
	{
		get
		{
			// An empty id yields no option; otherwise an id such as abc gives "&temp_user_id=abc".
			if(userId == string.Empty){
				return string.Empty;
			}
			return string.Format("&temp_user_id={0}", userId);
		}
	}

	/// <summary>
	/// 必要なデータをロードします
	/// </summary>
	/// <returns></returns>
	public override IEnumerator OnPrepare()
	{
		// Waits one frame per loop until the page's required data has loaded, because every cache
		// read below depends on it.
		while(!requireDataLoaded){
			yield return 0;
		}

		// The user to display is named by the user_temp cache entry; a missing id becomes an empty
		// string.
		userId = Common.instance.cache.Get("user_temp").s("id", string.Empty);
		if(userId == string.Empty){
			Common.instance.CancelShowPage(null);
		}

		// 自分の場合
		if(userId == common.cache.Get("user").s("id", string.Empty)){
			myButtonsGo.SetActive(true);
			userButtonsGo.SetActive(false);
		} else {
			myButtonsGo.SetActive(false);
			userButtonsGo.SetActive(true);

			// Followed when the user_follows cache holds a match for this id: Count 1 gives true,
			// Count 0 gives false.
			Document _followUser = Common.instance.cache.FindByKey("user_follows", "id", userId);
			isFollowed = 0 < _followUser.Count;
			UpdateFollowButton();
		}

		this.UpdateDisplay();
	}

	/// <summary>
	/// 画面表示の更新を行います
	/// </summary>
	public void UpdateDisplay()
	{
		// ユーザのドキュメントがnullの場合、ユーザが自分の場合とそれ以外では取得先が異なる（GOLD-484）
		if(userTemp == null){
			// The own user is matched by UUID or by the cached user id and reads user and guild;
			// anyone else reads user_temp and guild_temp, and also keeps the viewer's guild for
			// the invite capacity check below.
			if(userId == UserInfo.Instance.UUID || userId == common.cache.Get("user").s("id", string.Empty)){
				userTemp = Common.instance.cache.Get("user");
				guildTemp = Common.instance.cache.Get("guild");
			} else {
				userTemp = Common.instance.cache.Get("user_temp");
				guildTemp = Common.instance.cache.Get("guild_temp");
				myGuildDoc = Common.instance.cache.Get("guild");

				// カレントユーザーの通知許可がオフならば、通知ボタンを非活性化する
				if(! Common.instance.PushNotifySendable() ) {
					notificationButton.isEnabled = false;
				}
			}
		} else {
			// カレントユーザーの通知許可がオフならば、通知ボタンを非活性化する
			if(! Common.instance.PushNotifySendable() ) {
				notificationButton.isEnabled = false;
			}
		}

		// ユーザのレベル
		levelLabel.text = userTemp.s("level", string.Empty);

		// ユーザのレベルの桁数
		int l = levelLabel.text.Length;

		// ユーザのレベルのスケール
		Vector3 vLevelScale = levelLabel.transform.localScale;

		// ユーザのレベルラベルの座標
		Vector3 vLevelTitle = levelTitleLabel.transform.localPosition;

		// 桁数が多い場合にスケールと座標を変更
		switch(l)
		{
		// The digit count picks scale and title x: 1 digit gives scale 14 and x 15, 2 digits scale
		// 14 and x 12, 3 digits scale 11 and x 12; any other length keeps the current values.
		case 1:
			vLevelScale = new Vector3(14, 14, vLevelScale.z);
			vLevelTitle = new Vector3(15, vLevelTitle.y, vLevelTitle.z);
			break;
		case 2:
			vLevelScale = new Vector3(14, 14, vLevelScale.z);
			vLevelTitle = new Vector3(12, vLevelTitle.y, vLevelTitle.z);
			break;
		case 3:
			vLevelScale = new Vector3(11, 11, vLevelScale.z);
			vLevelTitle = new Vector3(12, vLevelTitle.y, vLevelTitle.z);
			break;
		}

		// ユーザのレベルのスケールを設定
		levelLabel.transform.localScale = vLevelScale;
		// ユーザのレベルラベルの座標を設定
		levelTitleLabel.transform.localPosition = vLevelTitle;

		// ユーザのユーザ名
		string userName = userTemp.s("name", string.Empty);
		nameLabel.text = userName;

		messageButtonLabel.text = Localization.instance.Get("C_USERPAGE_BTN_USER_MESSAGE");
		pushNotifireTitleLabel.text = Localization.instance.Get("COMMON_TITLE_PUSH_MESSAGE");

		// ユーザの前回ログイン時間
		lastLoginLabel.text = Common.NiceTime((int)Common.GetServerTime() - userTemp.i("updated_at_i", 0), null, true);

		// ユーザのギルド名
		guildNameLabel.text = guildTemp.s("name", Localization.instance.Get("C_USERPAGE_STATE_NO_JOIN"));

		// ユーザがフォローしているルーム
		Document followDoc = Common.instance.cache.FindByKey(
			"community_topics",
			"id",
			userTemp.s("community_topic_id", string.Empty)
		);

		// ユーザがフォローしているルーム
		followRoomNameLabel.text = followDoc.s("title", string.Empty);

		// 自分のギルドの権限
		Role myGuildRole = (Role) common.cache.Get("guild_role").i("id", 0);

		// ユーザのギルドの権限
		Role userGuildRole = (Role) userTemp.i("guild_role", 0);

		// 招待ボタン1
		if(userTemp.s("guild_id", string.Empty) == string.Empty && myGuildRole != Role.User && Common.instance.user.s("guild_id", string.Empty) != string.Empty){

			// ユーザの招待リンク
			invitationLabel.text = string.Format(Localization.instance.Get("C_USERPAGE_BTN_INVITE_GUILD"), userName);
			// First case: the viewed user has no guild, the viewer's role is not Role.User and the
			// viewer is in a guild, so the viewer may invite them.
			invitationButton.gameObject.SetActive(true);
			// Enabled only while the viewer's guild has fewer than 20 entries in users_map; 20 or
			// more, or a null myGuildDoc, leaves the button visible but disabled.
			invitationButton.isEnabled = myGuildDoc != null && myGuildDoc.doc("users_map").Count < 20;

			// ギルドメンバー招待URLを取得
			invitationButtonUrl = userTemp.s("invite_url", string.Empty);
			// The message and URL stored here are used later by InvitationButtonClick.
			invitationMessage = string.Format(Localization.instance.Get("C_USERPAGE_INFO_INVITE_GUILD_CONF"), userTemp.s("name", string.Empty));

			// 招待（加入）ボタン2
		} else if(userTemp.s("guild_id", string.Empty) != string.Empty && userGuildRole != Role.User && Common.instance.user.s("guild_id", string.Empty) == string.Empty ){

			// 招待リンク
			if(Common.instance.cache.Get("search_index_temp").b("auto_approval", false)){
				// Second case: the viewed user is in a guild with a role other than Role.User and
				// the viewer has no guild, so the viewer may join; auto_approval from
				// search_index_temp chooses between direct-join and application texts.
				invitationLabel.text = string.Format(Localization.instance.Get("C_USERPAGE_BTN_ENTRY_GUILD"), guildTemp.s("name", string.Empty));
				invitationMessage = string.Format(Localization.instance.Get("C_USERPAGE_INFO_JOIN_GUILD_CONF"), guildTemp.s("name", string.Empty));
			} else {
				invitationLabel.text = string.Format(Localization.instance.Get("C_USERPAGE_BTN_APPLY_ENTRY_GUILD"), guildTemp.s("name", string.Empty));
				invitationMessage = string.Format(Localization.instance.Get("C_USERPAGE_INFO_ENTRY_GUILD_CONF"), guildTemp.s("name", string.Empty));
			}

			invitationButton.gameObject.SetActive(true);
			// Capacity is checked against the viewed user's guild here, with the same limit of
			// fewer than 20 members.
			invitationButton.isEnabled = guildTemp.doc("users_map").Count < 20;
			invitationButtonUrl = userTemp.s("join_approve_url", string.Empty);

			// 非活性
		} else {

			// 招待リンク
			invitationLabel.text = Localization.instance.Get("C_USERPAGE_BTN_INVITE_GUILD_DEFAULT");
			// In every other case the text is reset and the button disabled, while its active
			// state, URL and message are left as they were.
			invitationButton.isEnabled = false;
		}

		// ギルド詳細ボタン（GOLD-486）
		if(userTemp.s("guild_id", string.Empty) == string.Empty){
			// Guild details can only be opened when the viewed user belongs to a guild.
			guildDetailButton.isEnabled = false;
		} else {
			guildDetailButton.isEnabled = true;
		}
		
		// ブロックボタン
		if(userTemp.b("blocked", false)){
			// The label follows the cached blocked flag, which BlockButtonClick rewrites after
			// each server reply.
			blockLabel.text = Localization.instance.Get("C_USERPAGE_BTN_UN_BLOCK_USER");
		} else {
			blockLabel.text = Localization.instance.Get("C_USERPAGE_BTN_BLOCK_USER");
		}

		// プロフィール
		memoInput.text = userTemp.s("memo", string.Empty);
		// The memo is editable only on the viewer's own page; edits are sent by OnMemoChange.
		if(userId == UserInfo.Instance.UUID || userId == Common.instance.cache.Get("user").s("id", string.Empty)){
			memoInput.enabled = true;
			memoInputIconGo.SetActive(true);
		} else {
			memoInput.enabled = false;
			memoInputIconGo.SetActive(false);
		}
	}

	/// <summary>
	/// ページを再表示する時の処理です
	/// </summary>
	/// <returns></returns>
	public override IEnumerator OnPrepareReshow()
	{
		// Both overlay parts are closed before redisplay; messageParts stays null until
		// MessageButtonClick creates it, hence the check.
		notificationGo.SetActive(false);
		if(messageParts != null){
			messageGo.SetActive(false);
		}
		UpdateDisplay();
		yield break;
	}

	/// <summary>
	/// ページを閉じる時の処理を行います
	/// </summary>
	public override void OnClose()
	{
		// Drops the other user's comments that MessageButtonClick asked to keep as required data.
		Common.instance.cache.Expire("temp_user_comments");
	}

	/// <summary>
	/// ドキュメントが更新された際の処理を行います
	/// </summary>
	/// <param name="_transactionId">トランザクションID</param>
	/// <param name="_key">キー</param>
	public override void OnRequireDocumentUpdated (string _transactionId, string _key)
	{
		// The message list is refreshed only while its modal is active in the hierarchy; the page
		// itself is always redisplayed.
		if(messageParts != null && messageGo.activeInHierarchy){
			messageParts.UpdateDisplay(true);
		}
		UpdateDisplay();
	}

	/// <summary>
	/// ユーザーネーム変更ボタンが押された時の処理を行います
	/// </summary>
	void ChangeUserNameButtonClick()
	{
		// モーダルを表示する
		changeNameModalGo.SetActive(true);
		// The modal starts from the current name and the lock release time in additional_temp, 0
		// when absent.
		changeNameModal.defaultName = Common.instance.user.s("name", string.Empty);
		changeNameModal.nameLockReleaseAt = Common.instance.cache.Get("additional_temp").l("name_lock_release_at", 0);
		changeNameModal.callback = () => {
			userTemp = null;
			UpdateDisplay();
		};

		changeNameModal.OnShow();

		// オーバーレイを表示させる
		common.overlayGo.SetActive(true);

		// モーダル変更のアニメーションを実行する
		common.TweenZoomIn(changeNameModalGo, common.overlayGo);
	}

	/// <summary>
	/// パスワード入力ボタンが押された時の処理を行います
	/// </summary>
	void PasswordButtonClick()
	{
		// While recording, the password modal is refused with an explanatory OK modal.
		if(Common.instance.IsRecording){
			Common.instance.modal.ShowOkModal(Localization.instance.Get("COMMON_TITLE_SORRY"), Localization.instance.Get("LOBI_CANNOT_ACCESS_ON_RECORDING"), null);
			return;
		}

		System.Action _showModal = () => {
			passwordModalGo.SetActive(true);
			passwordModal.OnShow();
			
			// オーバーレイを表示させる
			common.overlayGo.SetActive(true);
			
			// モーダル変更のアニメーションを実行する
			common.TweenZoomIn(passwordModalGo, common.overlayGo);
		};

		// ユーザー設定が未取得ならばユーザー設定を取得する
		if(common.cache.Has("user_setting")){
			// With user_setting already cached the modal opens at once; otherwise /user_settings/
			// is fetched first, and the modal opens only when the reply is not null.
			_showModal();
		} else {
			common.loading.Show();
			string _url = Setting.getBaseURL() + "/user_settings/";
			JSONRequester.GetFromServer(_url, (JSONObject _json) => {
				common.loading.Hide();
				common.ResponseFilter(_json, false, true);
				if(_json != null){
					_showModal();
				}
			});
		}
	}

	/// <summary>
	/// データロードボタンが押された時の処理を行います
	/// </summary>
	void DataLoadButtonClick()
	{
		// アセット一斉ダウンロードリクエストを発行する
		common.loading.Show();
		// Requests advance loading of assets; the reply is only passed to ResponseFilter.
		string _url = Setting.getBaseURL() + "/user_settings/advance_load_assets";
		JSONRequester.GetFromServer(_url, (JSONObject _json) => {
			common.loading.Hide();
			common.ResponseFilter(_json, false, true);
		});
	}

	/// <summary>
	/// 通知ボタンが押された時の処理を行います
	/// </summary>
	void NotificationButtonClick()
	{
		notificationGo.SetActive(true);
		// Gives the notification parts a reference back to this page before showing them.
		notificationParts.userPage = this;
		notificationParts.OnShow();

		// オーバーレイを表示させる
		common.overlayGo.SetActive(true);

		// モーダル変更のアニメーションを実行する
		common.TweenZoomIn(notificationGo, common.overlayGo);
	}

	/// <summary>
	/// 招待ボタンが押された時の処理を行います
	/// </summary>
	void InvitationButtonClick()
	{
		// The confirmation modal sends invitationButtonUrl prepared by UpdateDisplay; status ok
		// disables the button so it cannot be pressed again.
		common.modal.ShowYesNoModal(
			Localization.instance.Get("COMMON_TITLE_CONFIRM"),
			invitationMessage,
			invitationButtonUrl,
			(JSONObject _json) => {
				if(_json != null){
					Document document = new Document(_json);
					if(document.s("status", string.Empty) == "ok"){
						invitationButton.isEnabled = false;
					}
					Common.instance.ResponseFilter(_json, false, true);
				}
			},
			null
		);
	}

	/// <summary>
	/// ブロックボタンが押された時の処理を行います
	/// </summary>
	void BlockButtonClick()
	{
		// The request defaults to blocking; when userTemp is already blocked, both URL and message
		// switch to unblocking.
		string _url = userTemp.s("switch_block_url", string.Empty) + "&block=true";
		string _message = string.Format(Localization.instance.Get("C_USERPAGE_INFO_BLOCK_USER_CONF"), userTemp.s("name", string.Empty));

		if(userTemp.b("blocked", false)){
			_url = userTemp.s("switch_block_url", string.Empty) + "&block=false";
			_message = string.Format(Localization.instance.Get("C_USERPAGE_INFO_UN_BLOCK_USER_CONF"), userTemp.s("name", string.Empty));
		}

		common.modal.ShowYesNoModal(
			Localization.instance.Get("COMMON_TITLE_CONFIRM"),
			_message,
			_url,
			(JSONObject _json) => {
				if(_json != null){
					Document document = new Document(_json);
					// Any non-null reply other than status blocked counts as unblocked; writing
					// the flag into userTemp makes the next click choose the opposite action.
					if(document.s("status", string.Empty) == "blocked"){
						blockLabel.text = Localization.instance.Get("C_USERPAGE_BTN_UN_BLOCK_USER");
						userTemp.AddField("blocked", true);
					} else {
						blockLabel.text = Localization.instance.Get("C_USERPAGE_BTN_BLOCK_USER");
						userTemp.AddField("blocked", false);
					}
					Common.instance.ResponseFilter(_json, false, true);
				}
			},
			null
		);
	}

	/// <summary>
	/// メッセージボタンが押された時の処理を行います
	/// </summary>
	void MessageButtonClick()
	{
		if(Common.instance.IsRecording){
			Common.instance.modal.ShowOkModal(Localization.instance.Get("COMMON_TITLE_SORRY"), Localization.instance.Get("LOBI_CANNOT_ACCESS_ON_RECORDING"), null);
			return;
		}

		// Each click loads and instantiates a new MessageModal prefab under the HUD1 child at z
		// 1000 and replaces messageParts; _showModal later moves it to the origin.
		var _messageObj = Resources.Load("Common/PageParts/MessageModal") as GameObject;
		var _messageTableObj = Instantiate(_messageObj, Vector3.zero, Quaternion.identity) as GameObject;
		_messageTableObj.transform.parent = this.transform.Find("HUD1");
		_messageTableObj.transform.localPosition = new Vector3(0, 0, 1000);
		messageParts = _messageTableObj.GetComponent<UserMessageParts>();
		
		// メッセージのモーダルを開く処理
		System.Action _showModal = () => {
			messageGo.SetActive(true);
			messageParts.userId = userId;
			messageParts.OnShow();
			
			// オーバーレイを表示させる
			common.overlayGo.SetActive(true);
			messageGo.transform.localPosition = Vector3.zero;
			// モーダル変更のアニメーションを実行する
			common.TweenZoomIn(messageGo, common.overlayGo);
		};

		// 自分かどうか
		if(UserInfo.Instance.UUID == userId || userId == common.cache.Get("user").s("id", string.Empty)){

			// 認識させる
			if(!requireDataKeys.Contains("messages")){
				// Own messages: messages is added to requireDataKeys once, then the modal opens
				// without a request.
				requireDataKeys.Add("messages");
			}
			_showModal();
		} else {
			common.loading.Show();
			// For another user, comments are fetched first; after a non-null reply the modal opens
			// and temp_user_comments joins requireDataKeys, and OnClose expires it.
			string _url = Setting.getBaseURL() + string.Format("/users/show_comments?id={0}", userId);
			JSONRequester.GetFromServer(_url, (JSONObject _json) => {
				common.loading.Hide();
				common.ResponseFilter(_json, false, true);
				if(_json != null){
					_showModal();

					if(!requireDataKeys.Contains("temp_user_comments")){
						requireDataKeys.Add("temp_user_comments");
					}
				}
			});
		}
	}

	/// <summary>
	/// フォローのクリック時の処理を行います
	/// </summary>
	void FollowClick()
	{
		string title = Localization.instance.Get("C_USERPAGE_TITLE_FOLLOW_USER_CONF");
		string body;
		string url;

		// The current follow state picks the leave or join text and the matching relative endpoint
		// for this userId.
		if(isFollowed){
			body = Localization.instance.Get("C_USERPAGE_INFO_FOLLOW_USER_CONF_LEAVE");
			url = "/user_follows/remove?follow_user_id=" + userId;
		} else {
			body = Localization.instance.Get("C_USERPAGE_INFO_FOLLOW_USER_CONF_JOIN");
			url = "/user_follows/add?follow_user_id=" + userId;
		}

		Modal modal = common.modal;
		modal.Init(title, true);
		modal.SetBody(body);
		modal.SetCallback(url, (JSONObject _json) => {
			Document doc = new Document(_json);
			
			// A reply without a modal field counts as success and flips isFollowed; a reply with
			// one leaves the state unchanged.
			if (!doc.has("modal")) {
				isFollowed = !isFollowed;
				UpdateFollowButton();
			}
		});
		modal.ShowYesNoModal();
	}

	/// <summary>
	/// フォローボタンの表示を更新する
	/// </summary>
	void UpdateFollowButton()
	{
		// Followed draws yellow sprites and the already-followed text; not followed draws the
		// basic sprites and the follow text.
		followButton.normalSprite = !isFollowed ? "9s_btnLarge_basic" : "9s_btnLarge_yellow";
		followButton.hoverSprite = !isFollowed ? "9s_btnLarge_basic" : "9s_btnLarge_yellow";
		followButton.pressedSprite = !isFollowed ? "9s_btnLarge-basic_pushed" : "9s_btnLarge-yellow_pushed";
		followButton.OnEnable();

		buttonLabel.text = !isFollowed ?
			Localization.instance.Get("C_USERPAGE_BTN_FOLLOW_USER")
			: Localization.instance.Get("C_USERPAGE_BTN_FOLLOW_USER_ALREADY");
	}

	/// <summary>
	/// フォローボタン（一覧）押下時の処理です
	/// </summary>
	void ShowFollowClick()
	{
		// Opens the follow list stacked on top of this page.
		common.ShowPage("name=UserFollow&base=Common/Pages/UserFollow&method=Stack", null);
	}

	/// <summary>
	/// ギルド説明を表示する（クリック時の表示）
	/// </summary>
	void ShowGuildDescription()
	{
		// guildTemp is passed as the page's data, so the description shows the viewed user's
		// guild.
		common.ShowPage(
			"name=GuildDescription&method=Stack&base=Common/Pages/GuildDescription&overlayModal=show&overlayModalCloseButton=hide&useAdditionalOption=true",
			guildTemp
		);
	}

	/// <summary>
	/// ユーザー検索
	/// </summary>
	void SearchUserButtonClick()
	{
		// モーダル変更のアニメーションを実行する
		common.TweenZoomIn(searchUserGo, common.overlayGo);
	}

	/// <summary>
	/// メッセージブロックリストボタン押下時の処理です
	/// </summary>
	void ShowMessageBlockListClick()
	{
		// 画面遷移
		common.ShowPage("name=UserMessageBlocks&base=Common/Pages/BlockUser&method=Stack", null);
	}

	/// <summary>
	/// プロフィールの変更
	/// </summary>
	void OnMemoChange()
	{
		// Sends the memo text; clearing userTemp makes the next UpdateDisplay reread the user, and
		// the record mode display is refreshed while recording.
		string _url = Setting.getBaseURL() + "/users/update_memo";
		Dictionary<string, string> _query = new Dictionary<string, string>();
		_query.Add("memo", memoInput.text);
		JSONRequester.SendToServer(_url, _query, (JSONObject _json) => {
			userTemp = null;
			common.ResponseFilter(_json, false, true);
			if(Common.instance.IsRecording){
				Common.instance.message.UpdateRecordModeDisplay();
			}
		}, true);
	}
}
