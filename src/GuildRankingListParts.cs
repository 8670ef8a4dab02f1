/*
 * Shows guild rankings by month and rank band. Six tab buttons each set an offset range and a
 * cache key, and the prev/next buttons step through the months in the cached
 * "guild_ranking_yyyymms" list, where index 0 is the newest. UpdateDisplay reuses a cached page
 * only if it was updated on the current server day; otherwise ChangeByRank requests it. Scrolling
 * near the bottom requests the next batch under the temporary key "AddRankings", appends it to the
 * page cache and creates rows only for the new entries. The updating flag, held for one second
 * after each response, blocks tab, month and scroll requests from overlapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildRankingListParts : ListParts {
  public UIImageButton button1,button2, button3, button4, button5, button6;
  public UIImageButton prev, next;
  public GameObject selectedGo;
  public GameObject noRecordGo;
  private string currentRankingType;
  //押されたボタンに合わたIndex.その値によって表示されるランキング。
  private string rankingType;
  //月は「202101」を年月日で表示するため、6桁。例では2021年1月を指している。
  private string yyyymm;
  /// <summary>
  /// Months read once in OnLoad; index 0 is the newest and the last index the oldest.
  /// </summary>
  private List<string> yyyymms = new List<string>();
  /// <summary>
  /// offsetMin and offsetMax bound the rank range of the current tab; offsetCurrent is the offset
  /// of the next batch to request and is advanced by LoadRows.
  /// </summary>
  private int offsetMin = 0;
  private int offsetMax = 100;
  private int offsetCurrent = 1;
  //limitは一度にとってくるRankingデータの最大値。
  private int limit = 100;
  private string cacheKey = "guild_rankings";
  /// <summary>
  /// The newest month uses the bare cacheKey and older months append the month string, so each tab
  /// and month keeps its own cache entry.
  /// </summary>
  private string dataCacheKey { get {
    if( yyyymms[0] != yyyymm ) {
      return cacheKey + yyyymm;
    }
    return cacheKey;
  } }
  /// <summary>
  /// Holds only the rows created by the latest LoadListRowsCore, so UpdateContentsDelay can skip
  /// the rows already shown.
  /// </summary>
  private List<ListRowBase> addedRows = new List<ListRowBase>();
  protected float scrollValue;
  private bool updating = false;
  /// <summary>
  /// Set when a scroll batch returns fewer than limit entries, and cleared by UpdateDisplay, which
  /// stops further scroll requests for the current view.
  /// </summary>
  private bool rankingLastLoaded = false;
  private const float TRIGGER_SCROLL_VALUE = 0.9f;

  /// <summary>
  /// Expects at least one month in the cached list, because yyyymms[0] is read directly; rows
  /// themselves are not loaded here.
  /// </summary>
  public override void OnLoad() {
    foreach( Document row in common.cache.Get( "guild_ranking_yyyymms" ).docs() ) {
      yyyymms.Add( row.s( "yyyymm" ) );
    }
    yyyymm = yyyymms[ 0 ];

    draggablePanel.verticalScrollBar.onScrollBarUpdate = OnScrollBarUpdate;
    rankingType = "ranking1";
    UpdateButtonDisplay();
    UpdatePrevNextButtonDisplay();

    offsetCurrent = offsetMin + common.cache.Get( "guild_rankings" ).docs().Count;
    selectedGo.SetActive( true );
  }

  private void UpdateDisplay() {
    DateTime dt = Common.ChangeToDateTime( common.cache.GetDataUpdatedAt( dataCacheKey ) );
    // Comparing "yyyyMMdd" strings expires the cached page once its update day differs from the
    // server's day, so each page is fetched again daily.
    if( dt.ToString( "yyyyMMdd" ) != Common.ChangeToDateTime( Common.GetServerTime() ).ToString( "yyyyMMdd" ) ) {
      common.cache.Expire( dataCacheKey );
    }
    dataKey = dataCacheKey;
    RemoveListRows();
    // Resets to the band start before LoadRows adds the count of loaded rows.
    offsetCurrent = offsetMin;
    if( common.cache.Has( dataCacheKey ) ) {
      LoadRows( common.cache.Get( dataCacheKey ), true );
    } else {
      ChangeByRank( yyyymm, offsetMin, dataCacheKey, true);
    }
    rankingLastLoaded = false;
  }
  /// <summary>
  /// For the self tab, the request uses the my_guild path with no offset; otherwise it sends the
  /// month and offset, for example
  /// "?yyyymm=&lt;month&gt;&amp;offset=100&amp;cache_key=guild_rankings_101". The callback reads
  /// the result from the cache under _tmpCacheKey, so the response is expected to be stored there
  /// by ResponseFilter.
  /// </summary>
  private void ChangeByRank(  string _yyyymm,  int _offset, string _tmpCacheKey, bool _draggablePanelReset ) {
    updating = true;
    string apiUrl = "/guild_rankings";
    if( rankingType == "rankingSelf" ) {
      apiUrl += "/my_guild?yyyymm=" + _yyyymm;
    } else {
      apiUrl += "?yyyymm=" + _yyyymm + "&offset=" + _offset.ToString();
    }
    apiUrl += "&cache_key=" + _tmpCacheKey;
    //「AddRankings」はrankingタブ選択による操作以外のスクロールから発火するため、以下条件とする。
    if( _tmpCacheKey != "AddRankings" ) {
      common.TouchDisable();
    } else {
      common.cache.Expire( _tmpCacheKey );
    }
    JSONRequester.GetFromServer( Setting.getBaseURL() + apiUrl, ( JSONObject _json ) => {
      SingletonAppMonoBehaviour<Common>.instance.ResponseFilter( _json, false, true );
      //スクロール伸ばすための、AddRankingキャッシュが存在する場合
      if( _tmpCacheKey == "AddRankings" ) {
        // Appends each new entry to the page's JSON and stores it again, so the page cache grows
        // with scrolling and later visits or RankingSelfResetPosition see every row.
        JSONObject jsonDocument = common.cache.Get( dataCacheKey ).json;
        List<Document> listDocument = common.cache.Get( _tmpCacheKey ).docs();
        foreach( Document doc in listDocument ) {
          jsonDocument.Add( doc.json );
        }
        common.cache.Add( dataCacheKey, new Document( jsonDocument ) );
        //RankingItemが100未満、つまりRankingが末尾に存在する場合は、
        //スクロールでの追加取得は無効化
        if( listDocument.Count < limit ) {
          rankingLastLoaded = true;
        }
        //addRankingキャッシュがある場合はこっちのルート
        if( listDocument.Count > 0 ) {
          LoadRows( common.cache.Get( _tmpCacheKey ), _draggablePanelReset );
        }
      } else {
        LoadRows( common.cache.Get( _tmpCacheKey ), _draggablePanelReset );
      }
      // Started by name; updating stays true for one more second, which throttles repeated scroll
      // triggers.
      StartCoroutine( "WaitForUntilUpdatable" );
      common.TouchEnable();
    } );
  }
  private IEnumerator WaitForUntilUpdatable() {
    yield return new WaitForSeconds( 1.0f );
    updating = false;
  }
  public void LoadRows( Document _doc, bool _draggablePanelReset ) {
    LoadListRows( _doc, null );
    if( _draggablePanelReset ) {
      // Resets the scroll to x 0 and to the y position from RankingSelfResetPosition, which is 0
      // except on the self tab.
      draggablePanel.SetDragAmount( 0f, RankingSelfResetPosition(), false );
    }
    // With offsetMin 100 and 100 rows loaded, offsetCurrent becomes 200, the offset of the next
    // scroll request.
    offsetCurrent += _doc.docs().Count;
  }
  private void OnScrollBarUpdate( UIScrollBar sb ) {
    scrollValue = sb.scrollValue;
    // Fires once the scroll passes 90%. The band check stops requests near its end; for band
    // 100–500, none are sent once offsetCurrent reaches 499.
    if( scrollValue > TRIGGER_SCROLL_VALUE ){
      //offsetMaxに達した際に最終ランキングよりスクロールが長くなる挙動対策。
      if( ( offsetMax - 1 ) <= offsetCurrent ) {
        return;
      }
      //Rankingタブが「マイギルドランキング」の時は追加でスクロールしない。
      if( rankingType == "rankingSelf" ) {
        return;
      }
      if( updating ) {
        return;
      }
      if( rankingLastLoaded ) {
        return;
      }
      ChangeByRank( yyyymm, offsetCurrent, "AddRankings", false );
    }
  }
  public float RankingSelfResetPosition() {
    // Finds the user's own guild in the cached page and scrolls to just above it: index 10 of 50
    // gives (10 - 0.2) / 50 = 0.196. If the guild is not found, index stays 0 and the result is
    // -0.004.
    if( rankingType != "rankingSelf" ) return 0;
    List<Document> docs = common.cache.Get( dataCacheKey ).docs();
    if( docs.Count == 0 ) return 0;
    int index = 0;
    for( int i = 0; i < docs.Count; i++ ) {
      if( docs[i].s("guild_id") == common.cache.Get("user").s("guild_id") ) {
        index = i;
        break;
      }
    }
    return (index - 0.2f) / docs.Count;
  }
  /// <summary>
  /// Each tab handler ignores clicks while a request is pending, sets the band and cache key, then
  /// updates the tabs and reloads.
  /// </summary>
  private void ButtonRanking1Click() {
    if( updating ) return;
    rankingType = "ranking1";
    offsetMin = 0;
    offsetMax = 100;
    cacheKey = "guild_rankings";
    UpdateButtonDisplay();
    UpdateDisplay();
  }
  private void ButtonRanking2Click() {
    if( updating ) return;
    rankingType = "ranking2";
    offsetMin = 100;
    offsetMax = 500;
    cacheKey = "guild_rankings_101";
    UpdateButtonDisplay();
    UpdateDisplay();
  }
  private void ButtonRanking3Click() {
    if( updating ) return;
    rankingType = "ranking3";
    offsetMin = 500;
    offsetMax = 1000;
    cacheKey = "guild_rankings_501";
    UpdateButtonDisplay();
    UpdateDisplay();
  }
  private void ButtonRanking4Click() {
    if( updating ) return;
    rankingType = "ranking4";
    offsetMin = 1000;
    offsetMax = 1500;
    cacheKey = "guild_rankings_1001";
    UpdateButtonDisplay();
    UpdateDisplay();
  }
  private void ButtonRanking5Click() {
    if( updating ) return;
    rankingType = "ranking5";
    offsetMin = 1500;
    offsetMax = 2000;
    cacheKey = "guild_rankings_1501";
    UpdateButtonDisplay();
    UpdateDisplay();
  }
  private void ButtonRanking6Click() {
    if( updating ) return;
    // The self tab leaves offsetMin and offsetMax as the previous tab set them.
    rankingType = "rankingSelf";
    cacheKey = "guild_rankings_self";
    UpdateButtonDisplay();
    UpdateDisplay();
  }
  //「<」のボタンをクリックで、rankingTypeの「年月」をひとつ前に移動
  private void ButtonPrevClick() {
    if( updating ) return;
    // "<" moves to a higher index, which is an older month, and stops at the last entry.
    if( yyyymms.IndexOf( yyyymm ) == yyyymms.Count - 1 ) return;
    yyyymm = yyyymms[ yyyymms.IndexOf(yyyymm) + 1 ];
    UpdatePrevNextButtonDisplay();
    UpdateDisplay();
  }
  //「>」のボタンをクリックで、rankingTypeの「年月」をひとつ後に移動
  private void ButtonNextClick() {
    if( updating ) return;
    // ">" moves toward index 0, the newest month, and stops there.
    if( yyyymms.IndexOf( yyyymm ) == 0 ) return;
    yyyymm = yyyymms[ yyyymms.IndexOf( yyyymm ) - 1];
    UpdatePrevNextButtonDisplay();
    UpdateDisplay();
  }
  //「<」、「>」のボタン変更処理
  private void UpdatePrevNextButtonDisplay() {
    next.isEnabled = true;
    prev.isEnabled = true;
    //最新の月の場合、「>」ボタンを押せないようにする
    if( yyyymms.IndexOf(yyyymm) == 0 ) {
      next.isEnabled = false;
    }
    //最も古い月の場合、「<」ボタンを押せないようにする
    if( yyyymms.IndexOf( yyyymm ) == yyyymms.Count - 1) {
      prev.isEnabled = false;
    }
  }
  //Rank選択ボタン、Rank名の表示を変更
  public virtual void UpdateButtonDisplay( bool _onShow = false ) {
    // Returns early when the tab has not changed, so the marker tween is not replayed.
    if( currentRankingType == rankingType ) return;
    currentRankingType = rankingType;
    float selectedJumpX = 5;
    // The selected tab is disabled and drawn on top at depth 7, with the others below it; the
    // marker's x steps by 50 per tab, from 5 to 255.
    switch( rankingType ) {
    case "ranking1":
      selectedJumpX = 5;
      button1.isEnabled = false;
      button2.isEnabled = true;
      button3.isEnabled = true;
      button4.isEnabled = true;
      button5.isEnabled = true;
      button6.isEnabled = true;
      button1.target.depth = 7;
      button2.target.depth = 6;
      button3.target.depth = 5;
      button4.target.depth = 4;
      button5.target.depth = 3;
      button6.target.depth = 2;
      break;
    case "ranking2":
      selectedJumpX = 55;
      button1.isEnabled = true;
      button2.isEnabled = false;
      button3.isEnabled = true;
      button4.isEnabled = true;
      button5.isEnabled = true;
      button6.isEnabled = true;
      button1.target.depth = 6;
      button2.target.depth = 7;
      button3.target.depth = 5;
      button4.target.depth = 4;
      button5.target.depth = 3;
      button6.target.depth = 2;
      break;
    case "ranking3":
      selectedJumpX = 105;
      button1.isEnabled = true;
      button2.isEnabled = true;
      button3.isEnabled = false;
      button4.isEnabled = true;
      button5.isEnabled = true;
      button6.isEnabled = true;
      button1.target.depth = 6;
      button2.target.depth = 5;
      button3.target.depth = 7;
      button4.target.depth = 4;
      button5.target.depth = 3;
      button6.target.depth = 2;
      break;
    case "ranking4":
      selectedJumpX = 155;
      button1.isEnabled = true;
      button2.isEnabled = true;
      button3.isEnabled = true;
      button4.isEnabled = false;
      button5.isEnabled = true;
      button6.isEnabled = true;
      button1.target.depth = 6;
      button2.target.depth = 5;
      button3.target.depth = 4;
      button4.target.depth = 7;
      button5.target.depth = 3;
      button6.target.depth = 2;
      break;
    case "ranking5":
      selectedJumpX = 205;
      button1.isEnabled = true;
      button2.isEnabled = true;
      button3.isEnabled = true;
      button4.isEnabled = true;
      button5.isEnabled = false;
      button6.isEnabled = true;
      button1.target.depth = 6;
      button2.target.depth = 5;
      button3.target.depth = 4;
      button4.target.depth = 3;
      button5.target.depth = 7;
      button6.target.depth = 2;
      break;
    case "rankingSelf":
      selectedJumpX = 255;
      button1.isEnabled = true;
      button2.isEnabled = true;
      button3.isEnabled = true;
      button4.isEnabled = true;
      button5.isEnabled = true;
      button6.isEnabled = false;
      button1.target.depth = 6;
      button2.target.depth = 5;
      button3.target.depth = 4;
      button4.target.depth = 3;
      button5.target.depth = 2;
      button6.target.depth = 7;
      break;
    }
    //RankingTypeに対応した緑色のランキングマークを移動する。
    TweenPosition.Begin( selectedGo, 0.05f, new Vector3( selectedJumpX, 30f, -1f ) );
  }
  /// <summary>
  /// Always shows the label and returns true, so an empty document makes LoadListRowsCore return
  /// before reaching the modal path.
  /// </summary>
  protected override bool ShowNoRecordLabelGo() {
    noRecordGo.SetActive( true );
    return true;
  }
  public override void LoadListRows( Document _document, Document _rowOption = null ) {
    noRecordGo.SetActive( false );
    // Falls back to the "row_config" option when no row option is given.
    if( _rowOption == null ) _rowOption = option.doc( "row_config" );
    _document = BeforeLoadListRows( _document );
    LoadListRowsCore( _document, _rowOption );
    AfterLoadListRows();
    page.common.StartPageCoroutine( UpdateContentsDelay() );
    ChangeFadeInPanels( 1.0f, true );
    GridRepositionNow();
    AfterGridReposition();
    // Cleared after the fade, so the next scroll batch fades in only its own rows.
    this.rowsFadeInPanels = new List<UIPanel>();
  }
  public override void LoadListRowsCore( Document _document, Document _rowOption ) {
    //スクロール伸ばすためのランキングは別セットするため。
    this.addedRows = new List<ListRowBase>();
    ListRowBase row;
    GameObject prefab = (GameObject) Resources.Load( option.s( rowPrefabNameKey, string.Empty ) );
    if( _document.Count <= 0 ) {
      if( ShowNoRecordLabelGo() ) {
        return;
      }
      if( page.firstTimeShow ) {
        ShowNoRecordModal();
        return;
      }
    }
    //addingRowsを判定するためのもの。
    int c = rows.Count;
    List<Document> docs = _document.docList;
    foreach( Document doc in docs ) {
      GameObject rowGo = (GameObject) common.InstantiateByRatio( prefab );
      //RankView当初、ソートのIndexが負けないように4桁。
      rowGo.name = string.Format("{0:D4}", c++);
      rowGo.transform.parent = grid.transform;
      Vector3 v = rowGo.transform.localPosition;
      v.z = 0.0f;
      rowGo.transform.localPosition = v;
      //BoxColliderへ格納されている横・縦ピクセルは、OptionをVal経由で取る。
      BoxCollider collider = rowGo.GetComponent<BoxCollider>();
      // Collider width and height come from the list option, falling back to the prefab's own
      // size; depth is kept.
      collider.size = new Vector3( option.f( "collider_size_x", collider.size.x ),
                                   option.f( "collider_size_y", collider.size.y ),
                                   collider.size.z );
      row = rowGo.GetComponent<ListRowBase>();
      row.document = doc;
      row.list = this;
      row.SetOption( _rowOption );
      this.rows.Add( row );
      this.addedRows.Add( row );
      rowsFadeInPanels.Add( row.GetComponent<UIPanel>() );
    }
  }
  protected override IEnumerator UpdateContentsDelay() {
    int cnt = 0;
    //スクロール追加で取得されてるアイテム数関連を無くして、
    //rows全てを対象とさせる。
    int rowCount = this.rows.Count - addedRows.Count;
    ListRowBase[] rows = this.rows.ToArray();
    for( int i = 0; i < rows.Length; ++i ) {
      ListRowBase row = rows[i];
      if( row != null && rowCount <= cnt ) {
        row.UpdateContents();
        foreach( ListComponentBase lc in components ) {
          lc.AfterLoadListRow( row );
        }
      }
      if( ++cnt % 30 == 0 ) {
        yield return 0;
        if( hasBeenDestroyed ) yield break;
      }
    }
    draggablePanel.UpdateScrollbars( true );
    if( resetPositionWhenLoad ) ResetPosition();
    yield return 0;
    if( hasBeenDestroyed ) yield break;
  }
}
