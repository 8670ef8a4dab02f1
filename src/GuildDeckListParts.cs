/*
 * Builds a single guild deck panel with five party slots. OnPrepare loads a background texture
 * from an asset bundle. LoadListRowsCore clears the grid, creates one deck panel holding five
 * monster rows in a horizontal line, and labels each slot with its power-up multiplier.
 * UpdateContents then fills the total HP and attack labels by summing each row's stat weighted by
 * those same multipliers. It reads deckListGo and powerupRates, which only LoadListRowsCore sets.
 * Dragging and page indicators are switched off because there is only one panel.
 */
using System.Collections;
using System.Collections.Generic;

public class GuildDeckListParts : SelectListParts {
	public UnityEngine.Transform gridTr;
	private UnityEngine.GameObject deckListGo;
	private UnityEngine.Texture partyBgTexture;
	/// <summary>
	/// Multipliers taken from the cached "guild_deck_data" document, indexed by party slot, so slot
	/// i uses powerupRates[i].
	/// </summary>
	private List<float> powerupRates;

	public override IEnumerator OnPrepare(){
		string _assetName = "common/bg-seed";
		SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName( _assetName );
		// Polls every 0.1 seconds until the bundle request finishes, so the texture is only read
		// once it is available.
		while( !SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone( _assetName ) ) {
			yield return new UnityEngine.WaitForSeconds( 0.1f );
		}
		partyBgTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<UnityEngine.Texture>( _assetName, string.Empty );
	}
		
	public override IEnumerator OnShow(){
		UpdateContents();
		yield return false;
	}

	public override void LoadListRowsCore( Document _document, Document _rowOption ) {
		RemoveListRows();
		// Destroys every child left under gridTr, not only the rows that RemoveListRows tracks.
		foreach( UnityEngine.Transform child in gridTr ) {
			UnityEngine.Object.Destroy( child.gameObject );
		}

		UnityEngine.GameObject prefab = UnityEngine.Resources.Load( option.s( "row_prefab_name", string.Empty ) ) as UnityEngine.GameObject;
		UnityEngine.GameObject rowPrefab = UnityEngine.Resources.Load( "Common/Piece/GuildMonsterListRow" ) as UnityEngine.GameObject;
		int rowCount = 1;
		Document guildDeckDataDoc = common.cache.Get( "guild_deck_data" );
		// The rates are read only on the first load; later reloads keep the first list even if the
		// cached document changes.
		powerupRates = powerupRates ?? guildDeckDataDoc.floats( "powerup_rate" );

		// デッキ背景画像の作成
		deckListGo = common.InstantiateByRatio( prefab ) as UnityEngine.GameObject;
		deckListGo.name = string.Format( "{0:D3}", rowCount );
		deckListGo.transform.parent = grid.transform;

		UnityEngine.Vector3 v = deckListGo.transform.localPosition;
		v.z = 0.0f;
		deckListGo.transform.localPosition = v;
		deckListGo.transform.localScale = new UnityEngine.Vector3( 1.0f, 1.0f, 1.0f );

		// モンスター画像の追加
		for( int i = 0; i < 5; ++i ) {
			Document row = _document.doc( i.ToString() );

			UnityEngine.GameObject rowGo = ( UnityEngine.GameObject ) common.InstantiateByRatio( rowPrefab );
			rowGo.transform.parent = deckListGo.transform;

			v = deckListGo.transform.localPosition;
			// Slots are 73 units apart, so slot 0 sits at x -189 and slot 4 at -189 + 4*73 = 103.
			v.x = -189 + ( i * 73 );
			v.y = 1.0f;
			v.z = -1.0f;
			rowGo.transform.localPosition = v;

			UnityEngine.BoxCollider collider = rowGo.GetComponent<UnityEngine.BoxCollider>();
			collider.center = new UnityEngine.Vector3( 0.0f, 0.0f, 2.0f );

			MonsterListRow row2 = rowGo.GetComponent<MonsterListRow>();
			row2.document = row;
			row2.list = this;
			row2.SetOption( _rowOption );
			row2.UpdateContents();

			row2.vals[ "party_index" ] = i;
			row2.additionalLabel.text = row2.CountString( i + 1 );
			// "N1" keeps one decimal, so a rate of 1.5 shows as "x1.5".
			row2.additionalLabel2.text = "x" + powerupRates[ i ].ToString( "N1" );

			rows.Add( row2 );
		}

		// デッキ背景テクスチャの設定
		deckListGo.transform.Find( "BgTexture" ).GetComponentInChildren<UITexture>().mainTexture = partyBgTexture;

		// ギルド名表示
		Document guildDoc = common.cache.Get( "guild" );
		deckListGo.transform.Find( "GuildNameLabel" ).GetComponentInChildren<UILabel>().text = guildDoc.s( "name", string.Empty );

		UpdateContents();
		DisableDrag();
	}

	private void UpdateContents() {
		Document guildDeckDataDoc = common.cache.Get( "guild_deck_data" );

		// The displayed total is capped at 100,000,000, and "N0" prints it with group separators
		// and no decimals.
		deckListGo.transform.Find( "TotalHpLabel" ).GetComponentInChildren<UILabel>().text = UnityEngine.Mathf.Min( 100000000.0f, GetTotalStatus( "hp"		) ).ToString( "N0" );
		deckListGo.transform.Find( "TotalAtLabel" ).GetComponentInChildren<UILabel>().text = UnityEngine.Mathf.Min( 100000000.0f, GetTotalStatus( "seed_at"	) ).ToString( "N0" );
		deckListGo.transform.Find( "LastEditLabel" ).GetComponentInChildren<UILabel>().text = guildDeckDataDoc.s( "last_edit_name", string.Empty );
	}

	// モンスターの総ステータス値計算
	private float GetTotalStatus( string _key ) {
		float total = 0.0f;
		int counter = 0;
		// The counter advances for every row, even null or empty ones, so each row stays paired
		// with its own slot rate; HP 1000 in slot 0 at rate 1.5 adds 1500.
		foreach( MonsterListRow row in rows ) {
			Document doc = row.document;
			if( doc != null && doc.Count > 0 ) {
				total += doc.f( _key ) * powerupRates[ counter ];
			}
			++counter;
		}
		return total;
	}

	// ドラッグ無効化
	private void DisableDrag() {
		// Hides the parent object of the indicators instead of each indicator one by one.
		indicatorsTransform.parent.gameObject.SetActive( false );
		draggablePanel.alwaysDisableDrag = true;
	}

	// 不要なので使わない
	protected override void AfterCenterOnChild() {
	}
}
