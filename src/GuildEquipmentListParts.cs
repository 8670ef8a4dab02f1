/*
 * Lays out guild equipment cards in pages of four. Each GuildEquipmentListRows object collects up
 * to four documents, and one page indicator is created per page, with the first drawn as an
 * animated clip. OnShow centers the first page and chooses the footer description by how many
 * equipment types are cached. An empty document falls back to the base class's no-record label or
 * modal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildEquipmentListParts : SelectListParts {
  public GameObject indicatorIcon;
  public List<GuildEquipmentListRows> guildEquipmentListRows = new List<GuildEquipmentListRows>();
  public GuildAssetModal assetModal;

	public override IEnumerator OnShow(){
    //スワイプによってカード表示は変わらないため、デフォはひとつ目のカードを表示させておく。
    SetCenterOnChild();

    // With more than four cached equipment types, the V2 description is shown; otherwise the
    // shorter one is. The numeric arguments are passed as they stand.
    if( SingletonAppMonoBehaviour<Common>.instance.cache.Get( "guild_equipment_types" ).Count > 4 ) {
      SingletonAppMonoBehaviour<Common>.instance.footer.UpdateDescription( Localization.instance.Get( "C_GUILDEQUIPMENTSELECTPARTS_INFO_V2" ), 2430, 50 );
    } else {
      SingletonAppMonoBehaviour<Common>.instance.footer.UpdateDescription( Localization.instance.Get( "C_GUILDEQUIPMENTSELECTPARTS_INFO" ), 600, 32 );
    }

    yield break;
	}

  public override void LoadListRowsCore(Document _document, Document _rowOption){
    GuildEquipmentListRows row = null;
    GameObject prefab = (GameObject) Resources.Load( option.s( rowPrefabNameKey, string.Empty ) );

    // On an empty list, the method returns if the no-record label is shown, or on first show after
    // opening the modal; otherwise it continues with nothing to loop over.
    if( _document.Count <= 0 ) {
      if( ShowNoRecordLabelGo() ) {
        return;
      }

      if( page.firstTimeShow ) {
        ShowNoRecordModal();
        return;
      }
    }

    List<Document> docList = _document.docList;

    for( int i = 0; i < docList.Count; ++i ) {
      Document doc = docList[ i ];

      // A new row object starts at every fourth document, so documents 0–3 go into row "001" and
      // 4–7 into "002".
      if( i % 4 == 0 ) {
        GameObject rowGo = (GameObject) common.InstantiateByRatio( prefab );
        rowGo.name = string.Format( "{0:D3}", ( i / 4 ) + 1 );
        rowGo.transform.parent = grid.transform;

        Vector3 v = rowGo.transform.localPosition;
        v.y = 0.0f;
        v.z = 0.0f;
        rowGo.transform.localPosition = v;
        row = rowGo.GetComponent<GuildEquipmentListRows>();
        row.list = this;
        row.SetOption( _rowOption );
      }

      row.documents.Add( doc );

      // A row is flushed when it is full or at the last document, so a partial last page is still
      // updated and registered; with 6 documents, the second row holds 2.
      if( i % 4 == 3 || i == docList.Count - 1 ) {
        row.UpdateContents();

        guildEquipmentListRows.Add( row );
        rowsFadeInPanels.Add( row.GetComponent<UIPanel>() );
      }
    }

    indicators = new List<UISprite>();

    // This is the ceiling of count/4, so 9 documents give (8/4)+1 = 3 pages.
    int total = ( ( docList.Count - 1 ) / 4 ) + 1; //カードは4枚ずつ繰り上げにまとめるため、総カード数*4枚で1セットとなる。
    float ct = total / 2.0f;
    // For 3 pages, ct is 1.5 and offset is 0, so indicators 1 and 2 land at x -5 and 5. Indicator
    // 0 gets an extra -5 and is raised to y 5, which puts it at -20.
    float offset = total % 2 != 0 ? 0.0f : 5.0f; //画面中央合わせのため、偶数で表示枚数が違う
    for( int i = 0; i < total; ++i ) {
      GameObject indicator = ( GameObject ) SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio( indicatorIcon );
      indicator.transform.parent = indicatorsTransform;
      Vector3 v = indicatorIcon.transform.localPosition;
      indicator.transform.localScale = indicatorIcon.transform.localScale;

      // The first indicator swaps its sprite for the animated clip to mark the page shown by
      // default.
      if( i == 0 ) {
        indicator.GetComponent<UISprite>().enabled = false;
        indicator.GetComponent<MovieClipBehaviour>().enabled = true;
        indicator.GetComponent<MeshRenderer>().enabled = true;
        indicator.transform.localPosition = new Vector3( ( i - ct ) * 10.0f - 5.0f + offset, 5.0f, 0 );
      } else {
        indicator.GetComponent<UISprite>().enabled = true;
        indicator.GetComponent<MovieClipBehaviour>().enabled = false;
        indicator.GetComponent<MeshRenderer>().enabled = false;
        indicator.transform.localPosition = new Vector3( ( i - ct ) * 10.0f + offset, 0.0f, 0 );
      }
      indicator.SetActive( true );
      indicators.Add( indicator.GetComponent<UISprite>() );
    }
  }
}
