/*
 * Shows the guild deck page. Two shared-monster rows and five guild deck rows are built once in
 * OnPrepare, then refilled from cached documents by UpdateDisplay on show and on each new
 * document-update transaction. The caller's guild role decides the button label and which page the
 * party button opens, and a modal with two selectable lists leads to a self battle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildDeck :PageBase {

	public GameObject modalGo;
	public GameObject overlayGo;
	public Transform deckBaseTr;
	public UIImageButton changePartyButton;
	public UILabel changePartyButtonLabel;
	public Document document;
	public UILabel titleLabel;

	private MonsterListRow monsterRow1;
	private MonsterListRow monsterRow2;
	private List<ListRowBase> deckMonsterRows;
	/// <summary>
	/// Read once in OnPrepare from the cached guild_role id; UpdateDisplay does not refresh it.
	/// </summary>
	public GuildTop.Role role;
	
	//CT用ヘルプリスト
	public SelectList helpList    ;
	public SelectList prayList    ;
	public UILabel helpTitle      ;
	public UILabel prayTitle      ;
	
	public override IEnumerator OnPrepare(){
		// ギルド共有枠
		document = common.cache.Get( "my_shared_monsters" );
		monsterRow1 = CreateSharedRow( new Vector3( -110.0f, -28.0f, 0.0f ) );
		monsterRow2 = CreateSharedRow( new Vector3( -110.0f, 67.0f, 0.0f ) );
		
		// 所属ギルド登録モンスター
		deckMonsterRows = CreateDeckRows();
		
		// メンバー
		role = (GuildTop.Role) common.cache.Get( "guild_role" ).i("id");
		
		// fade 処理
		AddFadeInPanel( monsterRow1.gameObject.GetComponent<UIPanel>() );
		AddFadeInPanel( monsterRow2.gameObject.GetComponent<UIPanel>() );
		
		//ヘルプリスト
		helpList.titles = option.strs("helpList");
		prayList.titles = option.strs("prayList");
		
		// 処理終了
		yield break;
	}
	
	public override IEnumerator OnShow(){
		UpdateDisplay();
		
		// 処理終了
		yield break;
	}
	
	/// <summary>
	/// Several keys can be updated in one transaction; comparing against the last id redraws the
	/// page only once per transaction.
	/// </summary>
	public override void OnRequireDocumentUpdated( string _transactionId, string _key ){
		if( lastTransactionId != _transactionId ){
			UpdateDisplay();
		}
		lastTransactionId = _transactionId;
	}
	
	private void UpdateDisplay(){
		Document guild = common.cache.Get("guild");
		titleLabel.text = string.Format( Localization.instance.Get("C_GUILDDECK_TITLE_GUILD_DECK"), guild.s("name") );
		
		// ギルド共有枠
		document = common.cache.Get( "my_shared_monsters" );
		// Shared slots are keyed "1" and "2" in the cached document.
		monsterRow1.document = document.doc("1");
		monsterRow1.shareMonsterNumber = "1";
		monsterRow1.UpdateContents();
		monsterRow2.document = document.doc("2");
		monsterRow2.shareMonsterNumber = "2";
		monsterRow2.UpdateContents();
		
		// 所属ギルド登録モンスター
		if( role == GuildTop.Role.User ){ changePartyButtonLabel.text = Localization.instance.Get( "GUILDDECK_BTN_GUILD_MONSTER_LIST" ); }
		
		// Deck slots are keyed from "0", so the five rows take "0" to "4" in creation order.
		Document doc = common.cache.Get( "guild_deck" );
		int count = 0;
		foreach( ListRowBase rowDeck in deckMonsterRows ){
			rowDeck.document = doc.doc( count.ToString() );
			rowDeck.UpdateContents();
			count++;
		}
	}

	// 行を生成
	private MonsterListRow CreateSharedRow( Vector3 _pos ){
		GameObject rowPrefab = (GameObject) Resources.Load( "Common/Piece/UserMonsterGuildDeckSharedRow" );
		GameObject rowGo = (GameObject) common.InstantiateByRatio( rowPrefab );
		rowGo.transform.parent = transform.Find( "L7" );
		rowGo.transform.localPosition = _pos;
		rowGo.SetActive( true );
		return rowGo.GetComponent<MonsterListRow>();
	}
	
	private List<ListRowBase> CreateDeckRows(){
		GameObject rowPrefab = Resources.Load( "Common/Piece/UserMonsterRectangleRow" ) as GameObject;
		
		List<ListRowBase> rows = new List<ListRowBase>();
		// Builds exactly five rows in two columns: x is -42 for even i and 38 for odd i, and y
		// drops by 40 every two rows, giving (-42,40), (38,40), (-42,0), (38,0) and (-42,-40).
		for( int i=0 ; i!=5 ; i++ ){
			GameObject rowGo = (GameObject) common.InstantiateByRatio( rowPrefab );
			rowGo.transform.parent = deckBaseTr;
			Vector3 pos = deckBaseTr.localPosition;
			pos.x = -42 + (40*2) * (i%2);	// 行
			pos.y = 40 - Mathf.Floor(i/2) * (40);	// 縦
			pos.z = -1.0f;
			rowGo.transform.localPosition = pos;
			rows.Add( rowGo.GetComponent<ListRowBase>() );
			MonsterListRow row = rowGo.GetComponent<MonsterListRow>();
			row.additionalLabel.gameObject.SetActive(true);
			// Labels are one-based, so row 0 shows CountString(1).
			row.additionalLabel.text = row.CountString(i+1);
			AddFadeInPanel( rowGo.GetComponent<UIPanel>() );
		}
		return rows;
	}
	
	private void ChangePartyClick(){
		// Users open the guild monster list in view mode; any other role opens the defence deck
		// page.
		if( role == GuildTop.Role.User ){
			PageMessage pageMessage = new PageMessage( "name=GuildMonsters&mode=view_guild_monster&method=Stack" );
			common.ShowPage( pageMessage );
		}else{
			PageMessage pageMessage = new PageMessage( "name=GuildDefenceDecks&method=Stack" );
			common.ShowPage( pageMessage );
		}
	}
	
	private void ShowModal(){
		common.TweenZoomIn( modalGo, overlayGo );
		// Both callbacks are reassigned on every open, and each puts its list's selected title
		// into its format string.
		helpList.selectedCallback = delegate(GameObject _go){
			helpTitle.text = string.Format( Localization.instance.Get("C_GUILD_DECK_TRY_MODAL_LEFT_TITLE"), helpList.selectedTitle );
		};
		
		prayList.selectedCallback = delegate(GameObject _go){
			prayTitle.text = string.Format( Localization.instance.Get("C_GUILD_DECK_TRY_MODAL_RIGHT_TITLE"), prayList.selectedTitle );
		};
	}
	
	private void CloseModal(){
		common.TweenZoomOut( modalGo, overlayGo );
	}
	
	private void ModalOkClick(){
		common.TweenZoomOut( modalGo, overlayGo );
		common.ShowPage( "name=BattleSelect&method=Stack&type=self_battle" );
	}
}
