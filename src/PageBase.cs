/*
 * Runs the lifecycle of a page and its page parts as coroutines. Prepare runs Init, which calls
 * the OnInit hook, builds options, creates parts and starts data loads; it then prepares parts,
 * waits for required data, loads BGM and waits until every part reports Prepared. Show starts the
 * parts, runs OnShow, waits for parts to reach Shown, fades panels in, animates and plays BGM.
 * Dispose and Close tear down in the reverse order. Many steps check hasBeenDestroyed so that a
 * page destroyed mid-coroutine, for example through CancelPrepare, stops without touching further
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base class for pages (not prefabs, but instances. One per page).</summary>
public class PageBase : AppMonoBehaviour, IPageComponent {
  /// <summary>
  /// The order matters: each Is* check compares integer values, so a Disposed page also counts as
  /// initialized, prepared and shown.
  /// </summary>
  public enum Status {
    None,
    Initialized,
    Prepared,
    Shown,
    Disposed,
  }

  private bool _hasBeenDestroyed;
  public bool hasBeenDestroyed => _hasBeenDestroyed;


  public string lastTransactionId;

  // Resources
  public Document option;
  public Dictionary<string, Document> partsOptions;
  public bool requireDataLoaded;

  public string maskResourceName;

  public Common common;

  public PageBase parentPage;
  public Document additionalOption;

  private PageMessage _pageMessage = null;
  public PageMessage pageMessage {
  get {
    return _pageMessage;
  }
  // Setting the message derives three fields with defaults: method "Show", overlayModal "hide",
  // overlayModalCloseButton "show". For example, data holding only method=Stack gives
  // methodMessage "Stack" and leaves the other two at their defaults.
  set {
    _pageMessage = value;
    methodMessage = "Show";
    if (_pageMessage.data.ContainsKey("method")) {
      methodMessage = _pageMessage.data["method"];
    }
    overlayModalMessage = "hide";
    if (_pageMessage.data.ContainsKey("overlayModal")) {
      overlayModalMessage = _pageMessage.data["overlayModal"];
    }
    overlayModalCloseButtonMessage = "show";
    if (_pageMessage.data.ContainsKey("overlayModalCloseButton")) {
      overlayModalCloseButtonMessage = _pageMessage.data["overlayModalCloseButton"];
    }
  }
  }
  public string methodMessage;
  public string overlayModalMessage;
  public string overlayModalCloseButtonMessage;
  public Document.DataLocation dataLocation;

  public virtual string messageQuery => string.Empty;

  public virtual void OverlayModalCloseButton() {
    SingletonAppMonoBehaviour<Common>.instance.StartCoroutine("OverlayModalClose");
  }

  public  string type;
  public Status status;
  public Status webViewStatus;
  public Hashtable condition;

  public List<UIPanel> fadeInPanels = new();
  public List<PagePartsBase> pagePartsList = new();

  public List<Document> requireDataDocuments = new();
  public List<string> requireDataKeys = new();

  public Dictionary<string, Action<object>> callbacks = new();

  public List<GameObject> activateAfterShow = new();

  public bool firstTimeShow = true;

  public bool IsInitialized() {
    return (int)Status.Initialized <= (int)status;
  }
  public bool IsPrepared() {
    return (int)Status.Prepared <= (int)status;
  }
  public bool IsShown() {
    return (int)Status.Shown <= (int)status;
  }
  public bool IsDisposed() {
    return (int)Status.Disposed <= (int)status;
  }

  public bool ShouldShowHeaderBackButton() {
    // Only pages opened by SlideIn or Stack get a back button; a plain Show does not.
    return this.methodMessage == "SlideIn" || this.methodMessage == "Stack";
  }

  public virtual IEnumerator OnInit() { yield break; }
  public virtual IEnumerator OnPrepare() { yield break; }
  public virtual IEnumerator OnShow() { yield break; }
  public virtual IEnumerator OnShown() { yield break; }
  public virtual IEnumerator OnPrepareReshow() { yield break; }
  public virtual IEnumerator OnDispose() { yield break; }
  /// <summary>Usually called once when a page is returned to from another page.</summary>
  public virtual IEnumerator OnLoad() { yield break; }
  public virtual void OnClose() {}
  public virtual void OnRequireDocumentUpdated(string _transactionId, string _key) {}

  public virtual void OnGotoBack() {}
  public virtual void OnGotoFront() {}

  /// <summary>
  /// An empty argument falls back to the option's bgm_name. Unless bgm_overritable is false, the
  /// first BgmSettingModal entry whose default asset matches and has a non-empty saved PlayerPrefs
  /// value replaces it. Example: default "bgm_a" with a saved "bgm_b" returns "sound/bgm_b";
  /// otherwise the name is returned unchanged.
  /// </summary>
  public string GetOptionBgm(string _bgm = "") {
    if (_bgm == string.Empty) {
      _bgm = option.s("bgm_name");
    }

    if (option.b("bgm_overritable", true)) {
      foreach (var entry in BgmSettingModal.entries) {
        if (entry.DefaultBgmAssetName == _bgm) {
          var entryBgm = PlayerPrefs.GetString(entry.SaveKey);
          if (entryBgm != string.Empty) {
            return "sound/" + entryBgm;
          }
        }
      }
    }

    return _bgm;
  }

  void Awake() {
    // Panels start invisible so nothing appears before Show fades them in.
    ChangeFadeInPanels(0f, false);
  }

  void OnDestroy() {
    _hasBeenDestroyed = true;
  }

  /// <summary>
  /// OnInit runs before SetOption, and parts are created only after options exist. The data loads
  /// are started but not awaited: WaitForAllDataLoaded runs separately and sets requireDataLoaded,
  /// which Prepare polls. The flag is reset first so that a repeated Init waits again.
  /// </summary>
  public virtual IEnumerator Init() {
    yield return common.StartPageCoroutine(OnInit());

    SetOption();
    yield return common.StartPageCoroutine(InitAllPageParts());

    requireDataLoaded = false;
    LoadAllData();
    common.StartPageCoroutine(WaitForAllDataLoaded());

    status = Status.Initialized;

    ExecCallback("AfterInitialized", this);
  }

  public virtual void SetOption() {
    // The option is read from pageConf by type, so type must be set before this call.
    option = common.pageConf.doc(type);

    // An explicitly assigned additionalOption takes precedence; only when it is null does the
    // message's displayMode pick one from the option's displayMode section.
    if (additionalOption == null && _pageMessage.data.ContainsKey("displayMode")) {
      var displayMode = _pageMessage.data["displayMode"];
      additionalOption = option.doc("displayMode").doc(displayMode);
    }
    if (additionalOption != null) {
      option.Merge(additionalOption.Clone());
    }

    var partsOptionsCopy = option.j("parts").Copy();

    // partsDocCount is never incremented, so every partial part key is built as entry key +
    // "_partial_1" + part key. For example, entry "list" with part "Header" gives
    // "list_partial_1Header", which InitAllPageParts treats as an individual prefab part rather
    // than the shared header.
    var partsDocCount = 1;

    if (option.has("partials")) {
      foreach (var kvp in option.docHash("partials")) {
        var key = kvp.Key + "_partial_" + partsDocCount;

        var paritalName = kvp.Value.s("name");
        var partialOption = common.appConfPartials.j(paritalName).Copy();

        if (kvp.Value.has("option")) {
          // The entry's own option overrides the shared partial config taken from appConfPartials.
          partialOption.Merge(kvp.Value.j("option"));
        }

        for (int i = 0; i < partialOption.Count; ++i) {
          partsOptionsCopy.AddField(key + partialOption.keys[i].ToString(), partialOption.list[i]);
        }

      }
    }

    // Dictionary.Add throws on a duplicate key; the catch only logs, so partsOptions keeps the
    // entries added before the failure.
    try {
      partsOptions = new Dictionary<string, Document>();
      for (var i = 0; i < partsOptionsCopy.Count; ++i) {
        partsOptions.Add(partsOptionsCopy.keys[i].ToString(), new Document(partsOptionsCopy.list[i]));
      }
    } catch (Exception e) {
      Debug.LogWarning("PageBase SetOption : \n"+e.Message + ":\n" + e.ToString());
    }
  }

  public virtual IEnumerator Prepare() {
    yield return common.StartPageCoroutine(Init());

    foreach (var _parts in pagePartsList) {
      // Parts are prepared concurrently and not awaited here; their completion is awaited later
      // through WaitAllStatus.
      common.StartPageCoroutine(_parts.Prepare());
    }

    ExecCallback("OnPrepare", this);

    // 先にOnPrepareだけ完了までやっておきたい処理を継承先に書く
    yield return common.StartPageCoroutine(OnPrepare());

    // 必要なデータの読み込みを待つ
    while (requireDataLoaded == false) {
      // 読み込み中にキャンセルされた場合、そのままコルーチンを止める
      if (hasBeenDestroyed) {
        // When the page is destroyed while data is loading, the coroutine ends and status never
        // reaches Prepared.
        yield break;
      }
      yield return null;
    }

    if (!hasBeenDestroyed && option.has("bgm_name")) {
      // The BGM bundle is loaded during preparation so that Show can start it without waiting for
      // the load.
      yield return common.StartPageCoroutine(common.asset.LoadAssetBundleByNameCoroutine(GetOptionBgm(), false, false));
    }

    // キャンセルされていなければコンテナのOnPrepareを完了にしておく
    if (!hasBeenDestroyed) {
      // Status becomes Prepared only after every part reports Prepared.
      yield return common.StartPageCoroutine(WaitAllStatus(Status.Prepared));
      status = Status.Prepared;
    }
  }

  /// <param name="_animation">(option)Show, Stack, SlideIn, SlideBack, StackClose</param>
  public IEnumerator Show(string _animation = null) {
    if (hasBeenDestroyed) {
      yield break;
    }

    // The page is activated before its parts start so their coroutines run on an active object.
    gameObject.SetActive(true);

    foreach (var _parts in pagePartsList) {
      if (hasBeenDestroyed) {
        yield break;
      }
      if (!_parts.cancel) {
        common.StartPageCoroutine(_parts.Show());
      } else {
        // Cancelled parts are marked Shown directly so the later wait for Shown does not block on
        // them.
        _parts.status = Status.Shown;
      }
    }

    if (hasBeenDestroyed) {
      yield break;
    }

    // フレームの表示切替
    if (option.has("showFrame")) {
      common.ShowFrame();
    } else {
      common.HideFrame();
    }

    // OnShow runs after the frame is set but before hideObjectNames is applied, so the hide list
    // wins over anything OnShow activates.
    yield return common.StartPageCoroutine(OnShow());

    // hide target
    if (option.has("hideObjectNames")) {
      foreach (var hideObjectName in option.strs("hideObjectNames")) {
        // Names not found under this transform are ignored.
        var _tr = transform.Find(hideObjectName);
        if (_tr != null) {
          _tr.gameObject.SetActive(false);
        }
      }
    }

    if (hasBeenDestroyed) {
      yield break;
    }

    yield return common.StartPageCoroutine(WaitAllStatus(Status.Shown));
    if (pagePartsList.Contains(common.background)) {
      // The background mask is refreshed only once every part is shown and only when the
      // background belongs to this page.
      common.background.UpdateMaskTr();
    }

    if (hasBeenDestroyed) {
      yield break;
    }

    ChangeFadeInPanels(1f, true);

    if (hasBeenDestroyed) {
      yield break;
    }
    // The _animation argument takes precedence over methodMessage: SlideBack slides the other way,
    // StackClose and ModalClosed skip animation, and any other value slides in only when the page
    // was opened with SlideIn.
    if (_animation == "SlideBack") {
      yield return common.StartPageCoroutine(SlideInAnimation(false));
    } else if (_animation == "StackClose") {
      
    } else if (_animation == "ModalClosed") {
      
    } else {
      if (methodMessage == "SlideIn") {
        yield return common.StartPageCoroutine(SlideInAnimation());
      }
    }

    // bgm_start_onload defaults to true, so a page with bgm_name plays its BGM unless told not to.
    if (option.has("bgm_name") && option.b("bgm_start_onload", true) ) {
      common.StartPageCoroutine(common.audioManager.PlayBGMCoroutine(GetOptionBgm()));
    }

    yield return common.StartPageCoroutine(OnShown());

    // Shown is set only after the OnShown hook completes.
    status = Status.Shown;
  }

  /// <summary>
  /// Part OnLoad calls are synchronous; the page's own OnLoad is started but not awaited.
  /// </summary>
  public void CallOnLoad() {
    foreach (var _parts in pagePartsList) {
      _parts.OnLoad();
    }
    common.StartPageCoroutine(OnLoad());
  }

  /// <summary>
  /// Unlike Prepare, this neither reloads data nor creates parts. It rebinds the shared parts and
  /// resets the page and every part to Initialized, so the wait below requires each part to report
  /// Prepared again.
  /// </summary>
  public IEnumerator PrepareReshow() {
    LoadCommonPagePartsOptions();

    status = Status.Initialized;
    foreach (var _parts in pagePartsList) {
      _parts.status = Status.Initialized;
    }

    ExecCallback("PrepareReshow", this);

    foreach (var _parts in pagePartsList) {
      common.StartPageCoroutine(_parts.PrepareReshow());
    }

    yield return common.StartPageCoroutine(OnPrepareReshow());

    yield return common.StartPageCoroutine(WaitAllStatus(Status.Prepared));
    status = Status.Prepared;
  }

  public IEnumerator Dispose() {
    // The fade-out starts before any part is disposed.
    ChangeFadeInPanels(0f, true);

    ExecCallback("OnDispose", this);

    foreach (var _parts in pagePartsList) {
      common.StartPageCoroutine(_parts.Dispose());
    }

    // pageのOnDisposeが完了するまで待つ
    yield return common.StartPageCoroutine(OnDispose());

    // ロード中に次の画面へ遷移した場合に起こっていた(以下バグ表示)に対応
    // Coroutine 'Dispose' couldn't be started because the the game object 'RoomPage' is inactive!
    // UnityEngine.MonoBehaviour.StartCoroutine_Auto (IEnumerator routine) (at
    yield return common.StartPageCoroutine(WaitAllStatus(Status.Disposed));

    status = Status.Disposed;
  }
  public IEnumerator DisposeAndClose() {
    yield return common.StartPageCoroutine(Dispose());
    // Close runs only after Dispose has finished, including the wait for parts.
    Close();
  }

  public virtual void Close() {
    // Order: callback, parts' Close, the OnClose hook, re-parenting of child pages, then
    // destruction unless the object is already destroyed.
    ExecCallback("OnClose", this);

    foreach (var _parts in pagePartsList) {
      _parts.Close();
    }

    OnClose();

    TransferParentPage();

    if (!hasBeenDestroyed) {
      Destroy(gameObject);
    }
  }

  //progress中、まだActiveになっていないページのキャンセル処理
  public virtual void CancelPrepare() {
    if (hasBeenDestroyed) return;

    ExecCallback("OnCancelPrepare", this);

    // Only parts that are not shared are destroyed along with the page.
    foreach (var _parts in pagePartsList) {
      if (!_parts.IsShared()) {
        Destroy(_parts.gameObject);
      }
    }

    TransferParentPage();

    Destroy(gameObject);
  }

  public void TransferParentPage() {
    // ログインボーナスページ自身を親に設定して遷移した場合、
    // ログインボーナスページを閉じると親自身が子のログインボーナスページを
    // 参照し子のログインボーナスページが消えてしまう対策
    // 親ページが閉じた時に、子ページの親ページを乗り換える処理
    foreach (KeyValuePair<string, PageBase> kvp in common.pages) {
      // Example: if A is the parent of B and B of C, closing B makes A the parent of C, so the
      // chain stays linked.
      if (kvp.Value.parentPage == this) {
        kvp.Value.parentPage = parentPage;
      }
    }
  }

  IEnumerator SlideInAnimation(bool _right = true) {
    var _pos = common.pageBaseTr.localPosition;
    if (_right) {
      // true shifts pageBaseTr by -568 on x and false by +568; the wait matches the 0.1 s tween
      // duration.
      _pos += new Vector3(-568f, 0f, 0f);
    } else {
      _pos += new Vector3(568f, 0f, 0f);
    }
    TweenPosition.Begin(common.pageBaseTr.gameObject, 0.1f, _pos);
    yield return new WaitForSeconds(0.1f);
  }

  IEnumerator WaitAllStatus(Status _status) {
    foreach (var _pageParts in pagePartsList) {
      // Shared parts are skipped only when waiting for Disposed. Parts are awaited one after
      // another, each polled every frame until it reaches the status.
      if (_status == Status.Disposed && _pageParts.IsShared()) continue;
      while ((int)_pageParts.status < (int)_status) {
        yield return 0;
      }
    }
  }

  public virtual List<UIPanel> FadeInPanels() {
    return fadeInPanels;
  }

  public void AddFadeInPanel(UIPanel _panel) {
    _panel.alpha = 0f;
    fadeInPanels.Add(_panel);
  }

  /// <summary>
  /// With animation each panel tweens over 0.1 s; without it, alpha is set at once. Parts that are
  /// not cancelled are faded the same way.
  /// </summary>
  public void ChangeFadeInPanels(float _to, bool _withAnimation = false) {
    if (_withAnimation) {
      foreach (var _panel in FadeInPanels()) {
        TweenAlpha.Begin(_panel.gameObject, 0.1f, _to);
      }
    } else {
      foreach (var _panel in FadeInPanels()) {
        _panel.alpha = _to;
      }
    }

    foreach (var _parts in pagePartsList) {
      if (!_parts.cancel) {
        _parts.ChangeFadeInPanels(_to, _withAnimation);
      }
    }

    // activateAfterShow objects are deactivated only for a target of exactly 0; any other target
    // activates them.
    if (_to == 0f) {
      foreach (var _obj in activateAfterShow) {
        _obj.SetActive(false);
      }
    } else {
      foreach (var _obj in activateAfterShow) {
        _obj.SetActive(true);
      }
    }
  }

  public void RequireDocumentUpdated(string _transactionId, string _key) {
    OnRequireDocumentUpdated(_transactionId, _key);

    foreach (var _parts in pagePartsList) {
      common.StartPageCoroutine(_parts.RequireDocumentUpdated(_transactionId, _key));
    }
  }

  // require_docの内容を読み込む
  void LoadAllData() {
    // _forceUpdate stays false for every load started here.
    var _forceUpdate = false;

    foreach (var kvp in option.docHash("requireData")) {
      var _force = kvp.Value.b("force_update", false);
      var _staticFile = kvp.Value.b("static_file", false);

      // キャッシュ有効期限が設定されている時はdataloadの前に確認する
      if (kvp.Value.has("expire")) {
        // 指定されたキーのキャッシュが期限切れの場合はキャッシュを削除して更新する
        var _dataExpire = kvp.Value.l("expire");
        // Example: expire 3600, data updated at 1000 and server time 5000 gives 1000 < 1400, so
        // the cached key is expired before it is loaded again.
        if (common.cache.Has(kvp.Key) && (common.cache.GetDataUpdatedAt(kvp.Key) < Common.GetServerTime() - _dataExpire)) {
          common.cache.Expire(kvp.Key);
        }
      }

      requireDataDocuments.Add(common.cache.DataLoad(kvp.Key, kvp.Value.s("path"), _force, _forceUpdate, _staticFile));
      requireDataKeys.Add(kvp.Key);
    }
    // The extra path is URL-unescaped and always loaded with force set. It gets no entry in
    // requireDataKeys, so the two lists can differ in length.
    if (pageMessage.data.ContainsKey("additional_require_data_path")) {
      var path = WWW.UnEscapeURL(pageMessage.data["additional_require_data_path"]);
      requireDataDocuments.Add(common.cache.DataLoad("additional_require_data", path, true, _forceUpdate, false));
    }
  }

  IEnumerator WaitForAllDataLoaded() {
    while (true) {
      // The loop runs backwards so removing a finished document does not skip the next one.
      for (int i=requireDataDocuments.Count-1; i>=0; --i) {
        Document _doc = requireDataDocuments[i];
        if (_doc.IsPrepared() && _doc.IsRequestSuccess()) {
          requireDataDocuments.Remove(_doc);
        } else if (!_doc.IsRequestSuccess()) {
          // A failed request shows an error modal and cancels the page show, leaving
          // requireDataLoaded false, so Prepare keeps polling until the page is destroyed.
          common.modal.ShowErrorModal(_doc.errorType, null);
          common.CancelShowPage(null);
          yield break;
        }
      }
      if (requireDataDocuments.Count <= 0) {
        break;
      }
      yield return 0;
    }
    requireDataLoaded = true;
  }

  // Prepareの前に、pagePartsのOption設定を行う
  public IEnumerator InitAllPageParts() {
    var _sharedParts = new PagePartsBase[] {
      common.header,
      common.footer,
      common.message,
      common.background,
      common.storyTrigger
    };

    foreach (var _parts in _sharedParts) {
      // Shared parts reset their options on every Init, whether or not this page uses them.
      _parts.InitOption();
    }

    var _hasBackground = false;

    foreach (var _kvp in partsOptions) {
      // 共通パーツ
      PagePartsBase _pageParts = null;

      // Known keys bind the shared parts held by common; any other key instantiates its prefab
      // from Resources, and a load failure is logged and that part is skipped.
      switch (_kvp.Key) {
        case "Header":
          _pageParts = common.header;
          break;
        case "Footer":
          _pageParts = common.footer;
          break;
        case "Message":
          _pageParts = common.message;
          break;
        case "Background":
          _pageParts = common.background;
          _hasBackground = true;
          break;
        case "StoryTrigger":
          _pageParts = common.storyTrigger;
          break;
        default:
          // 個別パーツ
          var _prefabPath = _kvp.Value.s("prefab", string.Empty);
          if (_prefabPath != string.Empty) {
            try {
              var _prefab = (GameObject)Resources.Load(_prefabPath);
              var _obj = common.InstantiateByRatio(_prefab, Vector3.zero, Quaternion.identity, true);
              _obj.name = _kvp.Key;
              _pageParts = _obj.GetComponent<PagePartsBase>();
            } catch (Exception _e) {
              Debug.Log("InitAllPageParts Exception...: \n" + _e.Message + ":\n" + _e.ToString() + ":\n" + _prefabPath);
            }
          }
          break;
      }

      if (_pageParts != null) {
        _pageParts.common = common;
        // Status is reset to None so the later waits require the part to progress again, and page
        // is set before SetOption runs.
        _pageParts.status = Status.None;
        _pageParts.page = this;
        _pageParts.SetOption(_kvp.Value);
        pagePartsList.Add(_pageParts);
      }
    }
    yield return 0;

    // A plain-Show page without a Background part clears the background to a blank image.
    if (!_hasBackground && methodMessage == "Show") {
      common.background.SetBlankImage();
    }
  }

  // Reshow時にPagePartsのOption設定を再度行う
  public void LoadCommonPagePartsOptions() {
    // Only shared parts are rebound here; individual parts keep the options they were given.
    foreach (var _kvp in partsOptions) {
      PagePartsBase _pagePartsBase = null;

      switch (_kvp.Key) {
        case "Header":
          _pagePartsBase = common.header;
          break;
        case "Footer":
          _pagePartsBase = common.footer;
          break;
        case "Message":
          _pagePartsBase = common.message;
          break;
        case "Background":
          _pagePartsBase = common.background;
          break;
        case "StoryTrigger":
          _pagePartsBase = common.storyTrigger;
          break;
      }

      if (_pagePartsBase != null) {
        _pagePartsBase.page = this;
        _pagePartsBase.SetOption(_kvp.Value);
      }
    }
  }

  public void SetCallback(string _key, Action<object> _callback) {
    // Setting a key replaces any earlier callback, so each key holds one callback. The lifecycle
    // uses AfterInitialized, OnPrepare, PrepareReshow, OnDispose, OnClose and OnCancelPrepare.
    callbacks[_key] = _callback;
  }
  public void RemoveCallback(string _key) {
    callbacks.Remove(_key);
  }
  public bool HasCallback(string _key) {
    return callbacks.ContainsKey(_key);
  }
  public void ExecCallback(string _key, object _ret = null) {
    if (HasCallback(_key)) {
      callbacks[_key](_ret);
    }
  }

  public void GotoBack() {
    if (hasBeenDestroyed) return;

    var _pos = transform.localPosition;
    // z 500 puts the page behind the front page at z 0, and its panels are hidden at once.
    _pos.z = 500f;
    transform.localPosition = _pos;

    OnGotoBack();
    ChangeFadeInPanels(0f);
  }

  public void GotoFront() {
    if (hasBeenDestroyed) return;

    // The hook runs before the page moves forward, while GotoBack calls its hook after moving
    // back.
    OnGotoFront();

    var _pos = transform.localPosition;
    _pos.z = 0f;
    transform.localPosition = _pos;

    ChangeFadeInPanels(1f, true);
  }

  /// <summary>
  /// 指定された期間にサーバー日時が含まれているか
  /// </summary>
  public static bool IsValidTime(int begin_at, int end_at) {
    // end_atが0なら無制限として扱う
    if (end_at == 0) end_at = int.MaxValue;

    // Both bounds are inclusive: with begin 100 and end 200, a time of 200 is valid and 201 is
    // not.
    var now = Common.GetServerTime();
    if (now < begin_at) return false;
    if (now > end_at) return false;

    return true;
  }

  protected void SetButtonState(UIImageButton _button, bool _active, bool _enable) {
    _button.gameObject.SetActive(_active);
    _button.isEnabled = _enable;
  }

  //ページのmessage_queryに追加して、パーツドキュメントの値を設定する処理
  public string CreatePartsMessageQuery() {
    var _slideQuery = string.Empty;
    foreach (var _parts in pagePartsList) {
      var _query = _parts.ShowPageAdditionalQuery();
      if (_query != string.Empty) {
        // Each non-empty part query gets a leading "&": parts returning "a=1" and "b=2" give
        // "&a=1&b=2", and the result is empty when no part adds a query.
        _slideQuery += "&" + _query;
      }
    }
    return _slideQuery;
  }
}
