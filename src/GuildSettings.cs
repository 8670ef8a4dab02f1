/*
 * Builds the guild settings page from cached data and lets the user view or change each setting
 * through modals. OnPrepare reads the player's role, and UpdateDisplay reads the guild, search
 * index and option documents from the common cache into fields, fills the labels, and shows or
 * hides the edit buttons for that role. The click handlers read those fields, so UpdateDisplay
 * (run by OnShow) must run before any button is used. Each change is confirmed in a modal and then
 * sent to a guild endpoint. The name and battle-setting modals refresh the page through callbacks,
 * and cached document updates refresh it through OnRequireDocumentUpdated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GuildSettings : PageBase {
	public UIDraggablePanel draggablePanel;
	public UILabel nameLabel;
	public UILabel playTypeLabel;
	public UILabel recruitLabel;
	public UILabel approvalLabel;
	public UILabel battleSettingLabel;
	public UILabel recruitSettingLabel;
	public UILabel guildRecruitButtonLabel;
	public UILabel guildMemoButtonLabel;
	public UILabel guildRecruitShowButtonLabel;
	public UILabel guildMemoShowButtonLabel;
	public ChangeNameModal changeNameModal;
	public ChangeBattleSettingModal changeBattleSettingModal;
	public GameObject changeNameButtonGO;
	public GameObject changePlaytypeButtonGO;
	public GameObject changeRecruitButtonGO;
	public GameObject changeRecruitableButtonGO;
	public GameObject changeApprovalButtonGO;
	public GameObject changeBattleShiftButtonGO;
	public GameObject changeMemoButtonGO;
	public GameObject showRecruitButtonGO;
	public GameObject showMemoButtonGO;
	public Document guildDocument;
	public Document searchIndexDocument;
	public Document playTypeSelectOptionDocument;
	public Document approvalTypeSelectOptionDocument;
	public Document userDocument;
	public List<Document> guildUserDocuments;
	public GuildTop.Role role;

	GameObject changeNameModalGo {
		get {
			return changeNameModal.gameObject;
		}
	}
	GameObject changeBattleSettingModalGo {
		get {
			return changeBattleSettingModal.gameObject;
		}
	}

	public override IEnumerator OnPrepare ()
	{
		// The role comes from the "id" of the cached "guild_role" document, defaulting to 0 before
		// the cast, and is kept in a field for both UpdateDisplay and the change handlers.
		role = (GuildTop.Role)SingletonAppMonoBehaviour<Common>.instance.cache.Get ("guild_role").i ("id", 0);
		yield break;
	}
	public override IEnumerator OnShow ()
	{
		UpdateDisplay ();
		yield break;
	}
	public override void OnRequireDocumentUpdated (string _transactionId, string _key)
	{
		UpdateDisplay ();
	}
	void UpdateDisplay ()
	{
		// The User role hides all seven change buttons. Any other role re-enables only the
		// recruit, recruitable and memo buttons and moves the two "show" buttons to x = 55. The
		// name, approval, play type and battle shift buttons are not switched on in that branch,
		// so they keep their scene state.
		if (role == GuildTop.Role.User) {
			changeNameButtonGO.SetActive (false);
			changeApprovalButtonGO.SetActive (false);
			changePlaytypeButtonGO.SetActive (false);
			changeBattleShiftButtonGO.SetActive (false);
			changeRecruitButtonGO.SetActive (false);
			changeRecruitableButtonGO.SetActive (false);
			changeMemoButtonGO.SetActive (false);
		} else {
			changeRecruitButtonGO.SetActive (true);
			changeRecruitableButtonGO.SetActive (true);
			changeMemoButtonGO.SetActive (true);
			showRecruitButtonGO.transform.localPosition = new Vector3 (55, 0, -1);
			showMemoButtonGO.transform.localPosition = new Vector3 (55, 0, -1);
		}

		// ボタンラベル表示
		guildMemoButtonLabel.text = Localization.instance.Get ("COMMON_BTN_CHANGE");
		guildRecruitButtonLabel.text = Localization.instance.Get ("COMMON_BTN_CHANGE");
		guildMemoShowButtonLabel.text = Localization.instance.Get ("C_GUILDSETTING_BTN_REFERENCE");
		guildRecruitShowButtonLabel.text = Localization.instance.Get ("C_GUILDSETTING_BTN_REFERENCE");

		// These documents stay in fields because the click handlers read them later, for example
		// the name default, the select options and the recruit text.
		guildDocument = common.cache.Get ("guild");
		searchIndexDocument = common.cache.Get ("search_index");
		playTypeSelectOptionDocument = common.cache.Get ("play_type_select_option");
		approvalTypeSelectOptionDocument = common.cache.Get ("approval_type_select_option");
		nameLabel.text = guildDocument.s ("name", string.Empty);
		playTypeLabel.text = searchIndexDocument.doc ("play_type").s ("name", string.Empty);
		approvalLabel.text = searchIndexDocument.doc ("approval_type").s ("name", string.Empty);
		// The server text holds literal backslash-n pairs, which are turned into real line breaks
		// for the label.
		battleSettingLabel.text = searchIndexDocument.s ("battle_setting_text", string.Empty).Replace ("\\n", "\n");
		recruitSettingLabel.text = searchIndexDocument.b ("recruiting", false) ? Localization.instance.Get ("GUILDSETTING_BTN_SETTING_GUILD_RECRUITING_YES") : Localization.instance.Get ("GUILDSETTING_BTN_SETTING_GUILD_RECRUITING_NO");
		// The scroll position is reset after the labels change, since their sizes may differ.
		draggablePanel.ResetPosition ();
	}

	void ChangeNameClick ()
	{
		// The modal object is activated first, then given its default name and callback, and
		// OnShow runs only after that. The callback redraws this page once the name is saved.
		changeNameModalGo.SetActive (true);
		changeNameModal.defaultName = guildDocument.s ("name", string.Empty);
		changeNameModal.callback = () => {
			UpdateDisplay ();
		};
		changeNameModal.OnShow ();
		common.overlayGo.SetActive (true);
		common.TweenZoomIn (changeNameModalGo, common.overlayGo);
	}
	void PostChangeName ()
	{
	}
	void ChangePlayTypeClick ()
	{
		SelectModal selectModal = common.selectModal.GetComponent<SelectModal> ();
		// The invalid_option_index list from the option document marks entries the select modal
		// should not offer. Picking an option closes the select modal and asks for confirmation.
		// That modal posts to /guilds/update with the chosen value, so value 3 gives
		// "?play_type_id=3".
		selectModal.Init (playTypeSelectOptionDocument, option.doc ("play_type_select_option").ints ("invalid_option_index"), optionDoc => {
			int value = optionDoc.i ("value", 0);
			string title = optionDoc.s ("title", string.Empty);
			string url = "/guilds/update?play_type_id=" + value.ToString ();
			common.modal.Init (playTypeSelectOptionDocument.s ("title", string.Empty));
			common.modal.SetBody (string.Format (Localization.instance.Get ("C_GUILDSETTING_INFO_CHANGE_GUILD_POLICY_CONF"), title));
			common.modal.SetCallback (url);
			common.modal.ShowYesNoModal ();
			selectModal.Hide ();
		});
		selectModal.Show (null);
	}
	void ShowRecruitClick ()
	{
		GameObject ModalLabel = (GameObject)Resources.Load ("Common/PageParts/ModalScrollableLabel");
		common.modal.ShowOkModal (ModalLabel, null);
		// These child paths must exist in the ModalScrollableLabel prefab that ShowOkModal
		// instantiates as customGo.
		UILabel label = common.modal.customGo.transform.Find ("DraggablePanel/Label").GetComponent<UILabel> ();
		label.text = searchIndexDocument.s ("recruit_text", string.Empty);
		common.modal.customGo.transform.Find ("Panel/label").GetComponent<UILabel> ().text = Localization.instance.Get ("COMMON_TITLE_GUILD_RECRUIT");
	}
	void ChangeRecruitClick ()
	{
		// This role check repeats the button hiding, so the handler does nothing for plain members
		// even if it is called.
		if (role != GuildTop.Role.User) {
			GameObject ModalInput = (GameObject)Resources.Load ("Common/PageParts/ModalScrollableInput");
			// The Yes lambda captures _input while it is still null. It is assigned below, once
			// ShowYesNoModal has created customGo, so the lambda reads the real input only when
			// Yes is pressed.
			UIInput _input = null;
			// Unlike the relative URLs passed to the confirm modals, a direct JSONRequester call
			// needs the full base URL.
			string _url = Setting.getBaseURL () + "/guilds/update"; 
			common.modal.ShowYesNoModal (ModalInput, () => {
				Dictionary<string, string> _params = new Dictionary<string, string> ();
				_params.Add ("recruit_text", _input.text);
				JSONRequester.SendToServer (_url, _params, (_json) => {
					common.ResponseFilter (_json);
				});
			});
			_input = common.modal.customGo.transform.Find ("DraggablePanel/Input").GetComponent<UIInput> ();
			_input.text = searchIndexDocument.s ("recruit_text", string.Empty);
			// Recruit text is capped at 100 characters.
			_input.maxChars = 100;
			common.modal.customGo.transform.Find ("MainBar/label").GetComponent<UILabel> ().text = Localization.instance.Get ("COMMON_TITLE_GUILD_CHANGE_RECRUIT");
		}
	}
	void ChangeApprovalClick ()
	{
		// The i call has no default here, unlike most reads in this class.
		int currentApprovalTypeID = searchIndexDocument.i ("approval_type_id");
		// 予め変更不能なオプションを除外しておく
		List<Document> options = approvalTypeSelectOptionDocument.docs ("options");
		List<Document> approvalTypeSelectOption = new List<Document> ();
		// The excluded indices are positions in the unfiltered options list. For example, with
		// options of values 1, 2 and 3 and index 2 excluded, only 1 and 2 remain.
		for (int o = 0; o < options.Count; o++) {
			if (!option.doc ("approval_type_select_option").ints ("invalid_option_index").Contains (o)) {
				approvalTypeSelectOption.Add (options [o]);
			}
		}
		Document nextApprovalType = new Document ();
		// This picks the last remaining option whose value differs from the current one. With
		// values 1 and 2 and a current value of 1, it picks 2. If every option matches, the empty
		// Document created above is used.
		foreach (Document doc in approvalTypeSelectOption) {
			if (doc.i ("value") != currentApprovalTypeID) {
				nextApprovalType = doc;
			}
		}
		common.modal.ShowYesNoModal (approvalTypeSelectOptionDocument.s ("title", string.Empty), 
		                            string.Format (Localization.instance.Get ("C_GUILDSETTING_INFO_CHANGE_GUILD_APP_TYPE_CONF"), nextApprovalType.s ("title")), 
		                            string.Format ("/guilds/update?approval_type_id={0}", nextApprovalType.s ("value")), 
		                            (_json) => {
			common.ResponseFilter (_json);
		});
	}
	void ChangeBattleSettingClick ()
	{
		changeBattleSettingModalGo.SetActive (true);
		// The "shifts" booleans are copied into an array as the modal's starting state. The
		// callback redraws the page after a save.
		changeBattleSettingModal.defaultValue = searchIndexDocument.bools ("shifts").ToArray ();
		changeBattleSettingModal.callback = () => {
			UpdateDisplay ();
		};
		changeBattleSettingModal.OnShow ();
		common.overlayGo.SetActive (true);
		common.TweenZoomIn (changeBattleSettingModalGo, common.overlayGo);
	}
	void DropoutClick ()
	{
		// The confirmation text depends on how long until the player may join a guild again.
		string url = "/guilds/dropout";
		common.modal.ShowYesNoModal (Localization.instance.Get ("COMMON_TITLE_CONFIRM"), 
		                            GuildDropoutConfirmString (),
		                            url);
	}

	/// <summary>
	/// Gives the seconds left until guild_joinable_sec, clamped at 0. For example, 1000 minus a
	/// server time of 400 gives 600.
	/// </summary>
	int GuildJoinableRestSec ()
	{
		// 加入可能時刻の差分
		return Mathf.Max ((int)(SingletonAppMonoBehaviour<Common>.instance.user.i ("guild_joinable_sec", 0) - Common.GetServerTime ()), 0);
	}

	/// <summary>
	/// 脱退確認文面の生成
	/// </summary>
	/// <returns>The dropout confirm string.</returns>
	string GuildDropoutConfirmString ()
	{
		string s = string.Empty;
		int sec = GuildJoinableRestSec ();
		// A value of 0 means no wait, so the plain confirmation is shown. A wait over 60 seconds
		// is shown in hours and minutes, and 60 seconds or less in seconds.
		if (sec == 0) {
			s = Localization.instance.Get ("C_GUILDSETTING_INFO_DROPOUT_GUILD_CONF");
		} else {
			if (60 < sec) {
				// Leftover seconds are dropped, and a zero part is left out. For example, 3725 s
				// reads as 1 hour 2 minutes, 3600 s as 1 hour only, and 90 s as 1 minute.
				TimeSpan _ts = TimeSpan.FromSeconds (sec);
				string timeString = string.Empty;
				if (0 < _ts.Hours) {
					timeString += _ts.Hours + Localization.instance.Get ("C_GUILDSETTING_INFO_DROPOUT_GUILD_CONST_TIME_HOUR");
				}
				if (0 < _ts.Minutes) {
					timeString += _ts.Minutes + Localization.instance.Get ("C_GUILDSETTING_INFO_DROPOUT_GUILD_CONST_TIME_MIN");
				}
				s = string.Format (Localization.instance.Get ("C_GUILDSETTING_INFO_DROPOUT_GUILD_LIMIT"), timeString);
			} else {
				s = string.Format (Localization.instance.Get ("C_GUILDSETTING_INFO_DROPOUT_GUILD_LIMIT_2"), sec);
			}
		}
		return s;
	}

	void ToggleRecruitSettingClick ()
	{
		string url = "/guilds/toggle_recruit";
		string message;
		// The message describes the opposite of the current recruiting flag, because
		// /guilds/toggle_recruit flips it on the server.
		if (searchIndexDocument.b ("recruiting", false)) {
			message = Localization.instance.Get ("C_GUILDSETTING_INFO_CHANGE_RECRUIT_NO_CONF");
		} else {
			message = Localization.instance.Get ("C_GUILDSETTING_INFO_CHANGE_RECRUIT_YES_CONF");
		}
		common.modal.ShowYesNoModal (Localization.instance.Get ("COMMON_TITLE_CONFIRM"),
		                            message,
		                            url, (_json) => {
			common.ResponseFilter (_json);
		});
	}
	void ShowMemoClick ()
	{
		GameObject ModalLabel = (GameObject)Resources.Load ("Common/PageParts/ModalScrollableLabel");
		common.modal.ShowOkModal (ModalLabel, null);
		UILabel label = common.modal.customGo.transform.Find ("DraggablePanel/Label").GetComponent<UILabel> ();
		// The memo is the raw JSON string of the cached "my_guild_memo" entry, passed through
		// DecordReturn before it is shown.
		label.text = Document.DecordReturn (common.cache.Get ("my_guild_memo").json.str);
		common.modal.customGo.transform.Find ("Panel/label").GetComponent<UILabel> ().text = Localization.instance.Get ("COMMON_TITLE_GUILD_MEMO");
	}
	void ChangeMemoClick ()
	{
		if (role != GuildTop.Role.User) {
			GameObject ModalInput = (GameObject)Resources.Load ("Common/PageParts/ModalScrollableInput");
			UIInput _input = null;
			string _url = Setting.getBaseURL () + "/guilds/update";
			// The same deferred-capture pattern as the recruit editor is used here. The lambda
			// reads _input only after it has been assigned below.
			common.modal.ShowYesNoModal (ModalInput, () => {
				Dictionary<string, string> _params = new Dictionary<string, string> ();
				_params.Add ("memo", _input.text);
				JSONRequester.SendToServer (_url, _params, (_json) => {
					common.ResponseFilter (_json);
				});
			});
			_input = common.modal.customGo.transform.Find ("DraggablePanel/Input").GetComponent<UIInput> ();
			// The memo allows up to 1000 characters. The limit is set before the stored memo is
			// loaded into the field.
			_input.maxChars = 1000;
			_input.text = Document.DecordReturn (common.cache.Get ("my_guild_memo").json.str);
			common.modal.customGo.transform.Find ("MainBar/label").GetComponent<UILabel> ().text = Localization.instance.Get ("C_GUILDSETTING_TITLE_CHANGE_GUILD_MEMO");
		}
	}
}
