/*
 * Supplies the guild actions available before joining: creating a guild, registering as waiting,
 * keyword search and recommended search. Each click builds a form from the name input and the
 * policy and approval choices, posts it, passes the reply to ResponseFilter and opens the next
 * page. The policy and approval choices get defaults on the first show and are changed through the
 * shared select modal. Both setters do nothing when their button label is absent.
 */
using UnityEngine;
using System.Collections;

public class GuildNotJoinedPageBase : PageBase
{
	public UIInput guildNameInput;
	public UIInput guildDetailInput;
	public UILabel guildPolicyButtonLabel;
	public UILabel approvalTypeButtonLabel;
	
	/// <summary>
	/// Null until a setter runs; a null document, or one without value, leaves that field out of
	/// every request.
	/// </summary>
	protected Document policyDocument;
	protected Document approvalTypeDocument;
	protected Document expectLvDocuement;
	
	private void CreateClick()
	{
		// ギルド作成ボタンクリック
		string _url = Setting.getBaseURL() + "/guilds/create.json";
		System.Collections.Generic.Dictionary<string, string> post = new System.Collections.Generic.Dictionary<string, string>();
		
		// Validation runs before TouchDisable, so a rejected name returns with touch still
		// enabled.
		if (guildNameInput.text == string.Empty) {
			common.modal.ShowOkModal(
					Localization.instance.Get("COMMON_TITLE_CONFIRM"),
					Localization.instance.Get("C_GUILDNOTJOINEDPAGEBASE_INFO_INPUT_GUILD_NAME_EMPTY_VERIFY"
						),
					null);
			return;
		}
		// Names of up to 8 characters pass; a 9-character name is rejected.
		if (guildNameInput.text.Length > 8) {
			common.modal.ShowOkModal(
					Localization.instance.Get("COMMON_TITLE_CAUTION"),
					Localization.instance.Get("C_GUILDNOTJOINEDPAGEBASE_INFO_INPUT_GUILD_NAME_VERIFY"
						),null);
			return;
		}
		
		SingletonAppMonoBehaviour<Common>.instance.TouchDisable();
		
		post.Add("name", guildNameInput.text);
		if(null != policyDocument && policyDocument.has("value")){ post.Add("play_type_id", policyDocument.s("value")); }
		if(null != approvalTypeDocument && approvalTypeDocument.has("value")){ post.Add("approval_type_id", approvalTypeDocument.s("value")); }
		// Recruit text is sent only when something was entered.
		if(guildDetailInput.text != string.Empty){ post.Add("recruit_text", guildDetailInput.text); }
		
		// Touch is re-enabled in the response callback, before the cache is updated and GuildTop
		// is shown.
		JSONRequester.SendToServer( _url, post, delegate(JSONObject _json) {
			SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
			common.ResponseFilter( _json , false, true);
			PageMessage jumpMessage = new PageMessage( "name=GuildTop&base=Common/Pages/GuildTop" );
			common.ShowPage( jumpMessage );
		}, true);
	}
	
	private void WaitClick()
	{
		// TouchDisable()が絡むとValidateCacheLockTimestampでエラーになる
		// TouchDisable()とかが競合するとevaluate_jsonが1回呼ばれて、キャッシュが消えるっぽい
		// TouchDisable()は先にしとくと回避できる
		// 現状呼んでいるのはMoveChainLock()にもあるTouchEnable()、ShowPage()、Dispatch()。
		SingletonAppMonoBehaviour<Common>.instance.TouchDisable();
		string _url = Setting.getBaseURL() + "/waiting_users/add.json";
		System.Collections.Generic.Dictionary<string, string> post = new System.Collections.Generic.Dictionary<string, string>();
		// Only the play type is sent when registering as waiting.
		if(null != policyDocument && policyDocument.has("value")){ post.Add("play_type_id", policyDocument.s("value")); }
		
		JSONRequester.SendToServer( _url, post, delegate(JSONObject _json) {
			SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
			common.ResponseFilter( _json , false, true);
			// After registering, the not-joined top page is opened again.
			PageMessage jumpMessage = new PageMessage( "name=GuildTopNotJoined&base=Common/Pages/GuildTopNotJoined" );
			common.ShowPage( jumpMessage );
		}, true);
	}
	
	private void SearchButtonClick()
	{
		string _url = Setting.getBaseURL() + "/guilds/search.json";
		System.Collections.Generic.Dictionary<string, string> post = new System.Collections.Generic.Dictionary<string, string>();
		
		// Unlike creation, an empty name is allowed here and simply leaves out the keyword, and
		// touch is not disabled.
		if (guildNameInput.text.Length > 8) {
			common.modal.ShowOkModal(
					Localization.instance.Get("COMMON_TITLE_CAUTION"),
					Localization.instance.Get("C_GUILDNOTJOINEDPAGEBASE_INFO_INPUT_GUILD_NAME_VERIFY"
						),null);
			return;
		}
		
		if( guildNameInput.text != string.Empty ){ post.Add("keyword", guildNameInput.text); }
		if( null != policyDocument && policyDocument.has("value") ){ post.Add("play_type_id", policyDocument.s("value")); }
		if( null != approvalTypeDocument && approvalTypeDocument.has("value") ){ post.Add("approval_type_id", approvalTypeDocument.s("value")); }
		
		JSONRequester.SendToServer( _url, post, delegate(JSONObject _json) {
			common.ResponseFilter( _json , false, true);
			PageMessage jumpMessage = new PageMessage( "name=GuildSearchResult&method=Stack" );
			common.ShowPage( jumpMessage );
		}, true);
	}
	
	private void RecommendButtonClick()
	{
		// The recommend flag goes in the query string, with an empty form.
		string _url = Setting.getBaseURL() + "/guilds/search.json?recommend=true";
		System.Collections.Generic.Dictionary<string, string> post = new System.Collections.Generic.Dictionary<string, string>();
		
		JSONRequester.SendToServer( _url, post, delegate(JSONObject _json) {
			common.ResponseFilter( _json , false, true);
			PageMessage jumpMessage = new PageMessage( "name=GuildSearchResult&method=Stack" );
			common.ShowPage( jumpMessage );
		}, true);
	}
	
	public override IEnumerator OnShow(){
		// Defaults are applied only on the first show, so choices made later are kept when
		// returning to this page.
		if( false == firstTimeShow ){ yield break; }
		
		Document _policyModalOption = common.cache.Get("play_type_select_option");
		// GetDefaultDocument receives the cached option list and the indexes this page's options
		// list as invalid.
		SetGuildPolicy( common.selectModal.GetDefaultDocument( _policyModalOption, option.doc("play_type_select_option").ints("invalid_option_index") ) );
		
		Document _approvalTypeModalOption = common.cache.Get("approval_type_select_option");
		SetApprovalType( common.selectModal.GetDefaultDocument( _approvalTypeModalOption, option.doc("approval_type_select_option").ints("invalid_option_index") ) );
	}
	
	private void GuildPolicySelectorClick(){
		SelectModal _selectModal = common.selectModal.GetComponent<SelectModal>();
		Document _selectOption = common.cache.Get("play_type_select_option");
		// Both selectors share common.selectModal, so each Init replaces the previous callback;
		// this one stores the choice and hides the modal.
		_selectModal.Init( _selectOption, option.doc("play_type_select_option").ints("invalid_option_index"), delegate(Document _doc) {
			SetGuildPolicy(_doc);
			_selectModal.Hide();
		});
		_selectModal.Show();
	}
	
	//GuildPolicySelectorClick()のコールバックでもある
	private void SetGuildPolicy(Document doc){
		if( null == guildPolicyButtonLabel ){
			// Manage上の時
			return;
		}
		policyDocument = doc;
		guildPolicyButtonLabel.text = doc.s("title");
	}
	
	private void ApprovalTypeSelectorClick(){
		SelectModal _selectModal = common.selectModal.GetComponent<SelectModal>();
		Document _selectOption = common.cache.Get("approval_type_select_option");
		_selectModal.Init( _selectOption, option.doc("approval_type_select_option").ints("invalid_option_index"), delegate(Document _doc) {
			SetApprovalType(_doc);
			_selectModal.Hide();
		});
		_selectModal.Show();
	}
	
	//ApprovalTypeSelectorClick()のコールバックでもある
	private void SetApprovalType(Document doc){
		if( null == approvalTypeButtonLabel ){
			// Manage上の時
			return;
		}
		approvalTypeDocument = doc;
		approvalTypeButtonLabel.text = doc.s("title");
	}
}
