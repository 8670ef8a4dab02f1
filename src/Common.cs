/*
 * Common is the root controller of the app's UI: it starts the app, then runs all page navigation.
 * Startup runs Awake, then the UUID wait, then AfterAwake, which starts the asset info, preset
 * data and app config loads; their flags are polled by IsPrepared. ShowPage builds a page from a
 * PageMessage and restarts PrepareAndShowPage, which waits for the page to prepare, replaces or
 * stacks the previous page, and shows it. HeaderBack walks back to parentPage. The shared fields
 * isLoading, isShowPageCancelable, loadingPage, currentPage and pages coordinate these coroutines
 * and the Escape handler. It also filters server responses, keeps Now aligned to the server clock
 * through TimeDiff, and drives the tutorial steps stored in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zlib;
using pumpkin.swf;
using pumpkin.display;
using Kayac.Lobi.SDK;

/// <summary>
/// Other code reaches the single instance through SingletonAppMonoBehaviour&lt;Common&gt;.instance
/// or Common.instance, and many pages read and write its public fields directly.
/// </summary>
public class Common: SingletonAppMonoBehaviour<Common> {

    /// <summary>
    /// The stored "DeleteCache" value defaults to 0, so a fresh install also runs the clean once at
    /// its first Awake.
    /// </summary>
    private const int DELETE_CACHE = 1;//DELETE_CACHEの値を変更すると起動時にCaching.CleanCache()が一度実行される。

    /// <summary>
    /// The PlayerPrefs key under which TutorialStep is saved as an int; when the key is absent it
    /// reads as 0, which is Opening.
    /// </summary>
    public const string TUTORIAL_STEP_KEY = "tutorialStepKey";
    /// <summary>
    /// Only used by screenRatio, where it turns uiRoot.manualHeight into the scale factor for
    /// InstantiateByRatio.
    /// </summary>
    private const float AppScreenHeight = 320f;
    /// <summary>
    /// PlayerPrefs key holding the earliest server-time second at which a push may be sent again; 0
    /// means never set.
    /// </summary>
    public const string PUSH_NOTIFY_SEND_INTERVAL_KEY = "pushNotifySendIntervalKey";

    /// <summary>
    /// When non-empty, every ShowPage call shows a maintenance modal and returns null; it is filled
    /// lazily from the "env" cache entry and cleared in the modal's OK callback just before
    /// quitting.
    /// </summary>
    public string maintenanceMessage = string.Empty;

    /// <summary>
    /// Set once in OnDestroy, after the base teardown, and never reset.
    /// </summary>
    private bool _hasBeenDestroyed = false;
    public bool hasBeenDestroyed { get { return _hasBeenDestroyed; } }

    protected override void OnDestroy() {
        base.OnDestroy();
        _hasBeenDestroyed = true;
    }

    public DataCache cache;
    public AudioManager audioManager;
    public BuiltinResourceLoader swfLoader;
    public AppLocalization localization;

    public UIRoot uiRoot;
    public UIRootScale uiRootScale;

    /// <summary>
    /// Set by ShowPage when the cached android_version exceeds the installed version; nothing here
    /// clears it, so every later Show request shows the store modal again.
    /// </summary>
    public bool shouldVersionUp = false;
    /// <summary>
    /// Consumed by the next Show request that checks for updates: that request is replaced by Top
    /// with forcePreload=true and the flag is cleared.
    /// </summary>
    public bool shouldPreloadAgain = false;

    /// <summary>
    /// Guards LobiStartRec and LobiFinishRec so that a second start or a finish without a start
    /// does nothing.
    /// </summary>
    private bool recording = false;
    public bool IsRecording {
        get {
            return recording;
        }
        set {
            recording = value;
        }
    }

    /// <summary>
    /// The page on screen; it becomes the parentPage of the next page CreatePage builds.
    /// </summary>
    public PageBase currentPage;
    /// <summary>
    /// Keyed by page GameObject name ("type_index"). A Show navigation replaces it with a fresh
    /// dictionary, while Stack and SlideIn add to it and HeaderBack removes from it.
    /// </summary>
    public Dictionary<string,PageBase> pages = new Dictionary<string,PageBase>();
    /// <summary>
    /// Incremented before each use, so the first page created is named "&lt;name&gt;_1".
    /// </summary>
    public int pageIndex = 0;  // ページ名に付与する連番
    public bool isShowPageCancelable = false;  // ShowPage時に一つ前のPrepareを途中解除できるか否か
    public string lastPageName;

    /// <summary>
    /// The page currently being prepared, or the last one shown. PrepareAndShowPage, CancelShowPage
    /// and ShowOverlayModal all act on it.
    /// </summary>
    private PageBase loadingPage_;
    public PageBase loadingPage {
        get {
            return loadingPage_;
        }
        // The setter reads hasBeenDestroyed on the value, so the value must not be null.
        set {
            loadingPage_ = value;
            if (!loadingPage_.hasBeenDestroyed) {
                this.lastPageName = loadingPage_.name;
            }
        }
    }
    /// <summary>
    /// Set true by ShowPage, HeaderBack and OverlayModalClose; cleared when PrepareAndShowPage
    /// finishes showing, at the end of HeaderBack, or by SetAsLoadable.
    /// </summary>
    public bool isLoading = false; //ローディング中にキャンセルを押した時に、ホームに戻るかどうかを判断する

    public bool ShowPageCancelable() {
        return isShowPageCancelable;
    }
    public bool IsLoading() {
        return isLoading;
    }

    //Document
    public Document appConf;
    /// <summary>
    /// appConf, pageConf, appConfPartials, tips and restPageNames are all set together in
    /// LoadAppConf's success callback, at the same time as appConfLoaded.
    /// </summary>
    public Document appConfPartials;	//appConf内のpartials
    public Document pageConf;
    public Document tips;
    public List<string> restPageNames;
    public bool appConfLoaded = false;
    public bool presetDataLoaded = false;
    /// <summary>
    /// When present, LoadTutorialStatus reads game_status from it and the settings migration in
    /// InitAssetResources reads bgm_id.
    /// </summary>
    public Document user;


    //単純なGameObject
    public GameObject tapGo;
    public GameObject touchProtectAllGo;
    public GameObject touchProtectExceptHUDGo;
    public GameObject overlayGo;
    public UITexture overlayTexture_;
    /// <summary>
    /// Looks up the UITexture on overlayGo on the first read and caches it; later reads reuse the
    /// cached component.
    /// </summary>
    public UITexture overlayTexture {
        get {
            if (overlayTexture_ == null) {
                overlayTexture_ = overlayGo.GetComponent<UITexture>();
            }
            return overlayTexture_;
        }
    }
    public GameObject overlayModalGo;
    public GameObject overlayModalCloseButtonGo_;
    /// <summary>
    /// Found lazily as the GameObject of the first UIImageButton under overlayModalGo, then cached.
    /// </summary>
    public GameObject overlayModalCloseButtonGo {
        get {
            if (overlayModalCloseButtonGo_ == null) {
                overlayModalCloseButtonGo_ = overlayModalGo.GetComponentInChildren<UIImageButton>().gameObject;
            }
            return overlayModalCloseButtonGo_;
        }
    }
    public Transform pageBaseTr;

    //インスタンス係
    public Loading loading;
    public Modal modal;
    public Wipe wipe;
    public Cursor cursor;
    public SelectModal selectModal;

    //パーツ系
    public HeaderParts header;
    public FooterParts footer;
    public MessageParts message;
    public BackgroundParts background;

    //リソース系
    public Texture blankTexture;
    public GameObject blackLabelPrefab;
    public GameObject redLabelPrefab;
    public GameObject blueLabelPrefab;
    public GameObject whiteLabelPrefab;
    public GameObject iconLabelPrefab;
    public GameObject rockSmallLabelPrefab;
    public GameObject commonSpritePrefab;
    public GameObject commonTexturePrefab;
    public GameObject commonImageButton;
    public GameObject helpImageButton;
    public GameObject exchangeButton;
     
    public GameObject rarlityStarPrefab;
    public GameObject tapEffectPrefab;
    public GameObject dragEffectPrefab;

    public Top top;
    public AssetResources asset;

    private UuidRequesterAndroid uuidRequester;
    private GameObject uuidRequesterObject;

    public StoryViewer currentStoryViewer;
    public StoryTriggerParts storyTrigger;
    public GameObject storyViewerPrefab;

    public QuestExecuteDocument questExecuteDocumentPool;//Questに渡されるQuestExecuteDocumentのリスト

    public PageCoroutine pageCoroutine;

    /// <summary>
    /// Loaded from PlayerPrefs by LoadTutorialStatus and advanced only through
    /// ProgressTutorialStep, which also saves it.
    /// </summary>
    public TutorialStep tutorialStep { get; private set; }
    /// <summary>
    /// Relies on the enum order: every step before ServerUserRegistFinish, End included, counts as
    /// tutorial.
    /// </summary>
    public bool IsTutorial() { return tutorialStep < TutorialStep.ServerUserRegistFinish; }
    /// <summary>
    /// The order is significant in two ways. IsTutorial compares steps with &lt;, and steps are
    /// saved as ints. Reordering or inserting members would change the meaning of values already
    /// saved on devices.
    /// </summary>
    public enum TutorialStep {
        Opening, Terms, Introduce, Story1, Quest1, Story2, Gacha1, Story3, End, ServerUserRegistFinish,
    }
    private SWFGacha tutorialSwfGacha;

    //エラー表示など用
    public PageMessage areaParentPageMessage;

    //Escキーによる連打の回避用
    private bool escapeClicked = false;

    //HUD0の取得
    private Transform hud0trans = null;
    /// <summary>
    /// The ?? lets the lookup run again while HUD0 has not been found, and caches it once it has.
    /// </summary>
    public Transform Hud0Transform {
        get {
            hud0trans = hud0trans ?? transform.Find("HUD0");
            return hud0trans;
        }
    }

    //RB用
    public string schemePosted = string.Empty;

    // Notice用
    private int battleCommentslastReadAt = -1;
    private int battleMessageShownAt = -1;

    /// <summary>
    /// Seconds between the device-based CurrentServerTime and the server's time; Now subtracts it.
    /// For example, device 1100 and server 1000 give TimeDiff 100, so Now is 100 s behind
    /// DateTime.Now.
    /// </summary>
    public static long TimeDiff = 0;
    private static System.DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, 0);

    /// <summary>
    /// PrepareAndShowPage polls this every frame before preparing any page. The asset null check
    /// comes first because asset is only assigned inside InitAssetResources.
    /// </summary>
    public bool IsPrepared()
    {
        return asset != null && asset.assetInfoLoaded && presetDataLoaded && appConfLoaded && audioManager.IsLoaded();
    }


    /// <summary>
    /// Only acts on resume (_pauseStatus false). A user who has not finished the tutorial and is
    /// away from the top page is sent back to the top. Otherwise messages are refreshed and pending
    /// push notifications are cleared.
    /// </summary>
    public void OnApplicationPause(bool _pauseStatus)
    {
        if(_pauseStatus)
        {
            return;
        }
        if((tutorialStep != TutorialStep.ServerUserRegistFinish) && currentPage!=null  && currentPage != top){

            InitAndGotoTop();

        }else{
            StartCoroutine(message.UpdateMessages());
            ClearPushNotify();
        }
    }
    //Loading時にタイムアウトの監視を行う処理
    public void ChangeLoadingTimeoutState(bool _val){
        if(_val){
            StopCoroutine("WatchLoadingTimeout");
            StartCoroutine("WatchLoadingTimeout");
        }
        else{
            StopCoroutine("WatchLoadingTimeout");
        }
    }
    /// <summary>
    /// The limit defaults to 20 s, or consts loading_timeout_sec once preset data is cached. The
    /// check runs once per second, so with a 20 s limit the failure modal appears between 20 and 21
    /// s after the start. On expiry, coroutines are stopped and the modal's callback sends the user
    /// back to the top page.
    /// </summary>
    IEnumerator WatchLoadingTimeout(){
        float _limit = Time.time + 20.0f;
        if(cache.consts != null){
            _limit = Time.time + cache.consts.i("loading_timeout_sec",20);
        }
        while(true){
            yield return new WaitForSeconds(1f);

            if(_limit < Time.time){
                CoroutineStop();
                modal.ShowPageFailedModal(() =>
                {
                    InitAndGotoTop();
                });
                yield break;
            }
        }
    }
    #region "初期化関連"
    /// <summary>
    /// Requires loadingPage to be non-null. SetAsLoadable clears isLoading first, so the ShowPage
    /// call at the end takes the normal path instead of the cancel branch. A page that is still
    /// preparing is therefore cancelled explicitly here.
    /// </summary>
    public void InitAndGotoTop()
    {
        modal.Hide();
        SetAsLoadable();
        if(!loadingPage.IsPrepared()){
            loadingPage.CancelPrepare();
        }
        // Destroys a running story viewer, and also an InputName object under HUD0 if one exists,
        // before showing Top.
        if(currentStoryViewer != null && !currentStoryViewer.hasBeenDestroyed)
        {
            if(this.gameObject.transform.FindChild("HUD0").FindChild("InputName")!=null)
            {
                GameObject io = this.gameObject.transform.FindChild("HUD0").FindChild("InputName").gameObject;
                if(io != null){
                    Destroy(io);
                }
            }
            Destroy(currentStoryViewer.gameObject);
        }

        SingletonAppMonoBehaviour<Common>.instance.HideTap();
        ShowPage("name=Top&base=Common/Pages/Top&error=true");
    }

    private void SetAsLoadable()
    {
        isLoading = false;
        isShowPageCancelable = true;
    }

    /// <summary>
    /// Starts up to three independent loads and returns at once; completion is observed only
    /// through the flags IsPrepared polls. Each load is skipped once its flag is set, so the retry
    /// from PrepareAndShowPage's timeout modal re-requests only what is still missing.
    /// </summary>
    IEnumerator InitAssetResources()
    {
        asset = AssetResources.instance;

        // This branch only writes a log line; nothing else changes with it.
        if ((Screen.dpi <= 240 && Screen.dpi != 0) ||
            SystemInfo.operatingSystem.Contains ("Android OS 2")
        ) {
            Debug.Log ("HDPI mode...");
        }

        if (!asset.assetInfoLoaded)
        {
            asset.LoadAssetInfo((JSONObject _json) =>
            {
                // On a null response nothing happens and assetInfoLoaded stays false, so
                // PrepareAndShowPage eventually times out and offers a retry.
                if(_json != null)
                {
                    //ローディングを安定させる為、P_ASSET_INFOのリクエスト後に先んじてUpdateHashのリストを解析しておく
                    asset.PreloadExecute();
                    StartCoroutine(top.WaitAndShowLoadingBar());
                }
            });
        }

        if(!presetDataLoaded)
        {
            // By the time this callback runs, preset data is already in the cache and the tutorial
            // status is loaded, but presetDataLoaded has not yet been set.
            LoadPresetData((JSONObject _json) =>
            {
                // Each consts value has a fallback default, so a missing key keeps the request
                // timeouts at 25 s and 35 s. Encryption then defaults to on outside judge mode and
                // to off in it.
                if(cache.consts != null){
                    if(cache.consts.b ("submit_error_log", false)==true){
                        CatchException.instance.RegisterLogCallback();
                    }

                    asset.assetLoadingTimeoutSec = cache.consts.i("asset_loading_timeout_sec",25);
                    JSONRequester.timeoutSec = cache.consts.i("json_request_timeout_sec",35);
                    // Judge起動時はstart_sessionが不成功となるのでshouldEncryptの初期値を変更する
                    if(JudgeMode.IsJudgeMode()){
                        JSONRequester.shouldEncrypt = cache.consts.b("should_encrypt",false);
                    }
                    else{
                        JSONRequester.shouldEncrypt = cache.consts.b("should_encrypt",true);
                    }
                }

                // If the Lobi core is running, only the display name is updated. Otherwise a new
                // signup is made with the ex_id and iv from the cached "lobi" entry. LobiCallback
                // receives the result and only logs it.
                if(LobiCoreBridge.IsReady())
                {
                    // 編集ID変更
                    LobiCoreAPIBridge.UpdateUserName(this.name, "LobiCallback", UserInfo.Instance.NickName);
                }
                else {
                    // LobiCore未起動の場合はユーザー登録を行う
                    LobiCoreAPIBridge.SignupWithBaseName(this.name, "LobiCallback", UserInfo.Instance.NickName, cache.Get("lobi").s("ex_id",""), cache.Get("lobi").s("iv",""));
                }

                // init bgm value from old system
                int updateVal = 0;
                // One-time migration of old sound settings, tracked by ShiftLocalSetting. At 0, a
                // server bgm_id is copied to Bgm_B2. Below 2, the old on/off flags become volumes
                // of 0.7 for BGM and 0.3 for sound, or 0 when off. Starting from 0, both blocks
                // run and 2 is stored, so neither block runs on the next launch.
                if (user != null && user.s("bgm_id","") != "" && PlayerPrefs.GetInt("ShiftLocalSetting", 0) == 0) {
                    updateVal = 1;
                    PlayerPrefs.SetString("Bgm_B2", user.s("bgm_id",""));
                }
                if (PlayerPrefs.GetInt("ShiftLocalSetting", 0) < 2) {
                    updateVal = 2;
                    if (PlayerPrefs.GetString("bgmFlag", "1") == "1") {
                        UserInfo.Instance.BGMVolume = 0.7f;
                    } else {
                        UserInfo.Instance.BGMVolume = 0f;
                    }

                    if (PlayerPrefs.GetString("soundFlag", "1") == "1") {
                        UserInfo.Instance.SoundVolume = 0.3f;
                    } else {
                        UserInfo.Instance.SoundVolume = 0f;
                    }
                }
                // The value is written only when a step ran, so settings that were already
                // migrated are left untouched.
                if (0 < updateVal) {
                    PlayerPrefs.SetInt("ShiftLocalSetting", updateVal);
                }
            });
        }

        if(!appConfLoaded)
        {
            // テスト用でCommonの時点でshow_pageを受け取りたいのでここで
            LoadAppConf();
        }
        yield break;
    }

    private void LobiCallback(string message)
    {
        Debug.Log(message);
    }

    /// <summary>
    /// GetScheme and GetHost call static methods of an Android Java class through AndroidJavaClass,
    /// so they only work on an Android device.
    /// </summary>
    private string GetScheme(){
        AndroidJavaClass jc = new AndroidJavaClass ("jp.co.beltedor.unity_plugins.MainActivity");
        return jc.CallStatic<string>("getScheme");
    }

    public string GetHost(){
        AndroidJavaClass jc = new AndroidJavaClass ("jp.co.beltedor.unity_plugins.MainActivity");
        return jc.CallStatic<string>("getHost");
    }


    /// <summary>
    /// For example, "a/b.json" with "x=1" gives "a/b.json?x=1", while "a?y=2" gives
    /// "a?y=2&amp;x=1".
    /// </summary>
    private string UriAppend(string uri, string param){
        if(uri.Contains("?")){
            return uri + "&" + param;
        }
        return uri + "?" + param;
    }

    /// <summary>
    /// Sends a GET and, on success, copies each entry under "data" into the cache by key. Tutorial
    /// status is reloaded even when the request fails. The callback runs before presetDataLoaded is
    /// set, and then the time offset is updated.
    /// </summary>
    public void LoadPresetData(Action<JSONObject> _callback = null)
    {
        //Front API Serverからのデータを一通りDataCacheに積む
        string url = Setting.getBaseURL() + "/users/preset_data.json";
        // During the tutorial the request carries tutorial_session=true.
        if (IsTutorial()){
            url = UriAppend (url, "tutorial_session=true");
        }
        JSONRequester.GetFromServer(url, (JSONObject _json) =>
        {
            if(_json != null)
            {
                Document serverDoc = new Document(_json);
                foreach (KeyValuePair<string,Document> kvp in serverDoc.docHash("data"))
                {
                    cache.Add(kvp.Key, kvp.Value);
                }
            }

            LoadTutorialStatus();

            if(_callback != null)
            {
                _callback(_json);
            }

            if(_json != null)
            {
                presetDataLoaded = true;
            }
            if(cache.consts == null)
            {
                // Without consts there is no server time to compare against. TimeDiff is then reset
                // to 0, so Now is not server-corrected on this path.
                TimeDiff = 0;
            }
            else
            {
                // Forced update: TimeDiff becomes the device time minus the consts "time" value,
                // with 0 when the key is missing.
                UpdateTimeDiff(cache.consts.l("time", 0));
            }
        });
    }

    /// <summary>
    /// The version query comes from Now down to the second, so calls made in different seconds use
    /// different URLs. The callback is also invoked with null on failure, in which case
    /// appConfLoaded stays false.
    /// </summary>
    public void LoadAppConf(Action<JSONObject> _callback = null)
    {
        string url =  Setting.getBaseURL() + "/" + Setting.AppConfJsonName + "?version=" + Now.ToString("yyyyMMddHHmmss");
        JSONRequester.GetStaticFileFromServer(url, (JSONObject _json) =>
        {
            if(_json != null)
            {
                appConf = new Document(_json);
                pageConf = appConf.doc("pages");
                appConfPartials = appConf.doc("partials");

                //Tipsデータはローカルファイルから取得する
                TextAsset t_asset = (TextAsset)Resources.Load("Config/tips");
                tips = new Document(t_asset.text);

                appConfLoaded = true;

                // ShowPage calls restPageNames.Contains on every navigation, so navigation depends
                // on this assignment having happened.
                restPageNames = appConf.strs("restPageNames");
            }
            if(_callback != null)
            {
                _callback(_json);
            }
        });
    }
    #endregion

    #region "初回ロード関係"

    /// <summary>
    /// base.Awake runs first to register the singleton. The UUID must be resolved before AfterAwake
    /// starts any server request, so that work is deferred into WaitForResolveUuidAndAfterAwake.
    /// </summary>
    override protected void Awake(){

        base.Awake();
        //FPS設定
        if (UserInfo.Instance.FpsDown) {
            Application.targetFrameRate = 30;
        } else {
            Application.targetFrameRate = 60;
        }

        // The as-cast yields null if the root loader is some other loader type.
        swfLoader = MovieClipPlayer.rootResourceLoader as BuiltinResourceLoader;
        TextureManager.instance = new TextureManager();

        // Downloaded bundles expire after 3*24*60*60 = 259200 seconds unused.
        int cacheExpire = 3*24*60*60; //3日
        Caching.expirationDelay = cacheExpire;

        if (PlayerPrefs.GetInt("DeleteCache", 0) != DELETE_CACHE) {
            Caching.CleanCache();
            PlayerPrefs.SetInt ("DeleteCache", DELETE_CACHE);
        }

        HideFrame(); //少しでも早く隠す

        UserInfo.Instance.LoadUUID();
        StartCoroutine(this.WaitForResolveUuidAndAfterAwake());
    }

    //Escキー押下時の処理
    void Update(){
        if(Input.GetKeyDown(KeyCode.Escape)){

            if(escapeClicked){
                return;
            }
            escapeClicked = true;

            //ストーリー終了待機時にESC押下された場合は、この処理を抜けて終了時に前のページに戻る
            if(currentPage is Story && ((Story)currentPage).IsAfterStory()){
                escapeClicked=false;
                return;
            }

            if (IsTutorial()){
                escapeClicked=false;
                return;
            }

            if(storyTrigger.storyViewer != null){
                escapeClicked=false;
                return;
            }

            // Of all objects tagged Backable, the one with the smallest world z gets an OnClick
            // message; on equal z the later one in the array wins because of <=.
            // DontRequireReceiver keeps the call from erroring when nothing handles OnClick.
            GameObject[] backableGos = GameObject.FindGameObjectsWithTag("Backable");
            Transform tmp = null;
            foreach(GameObject go in backableGos){
                if(tmp == null || go.transform.position.z <= tmp.position.z){
                    tmp = go.transform;
                }
            }
            if(tmp != null){
                tmp.gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
                escapeClicked=false;
                return;
            }

            //クエスト中はオプション画面に遷移
            if(currentPage != null && currentPage is Quest){
                Quest quest = (Quest)currentPage;
                if (quest.menuPopup.IsShow())
                {
                    quest.ResumeByUser();
                    quest.menuPopup.Hide();
                }
                else if (quest.menuShowable())
                {
                    quest.PauseByUser();
                    quest.menuPopup.Show();
                }
                escapeClicked=false;
                return;
            }

            //ガチャ演出中はlvまで戻れるようにし、ガチャ演出前後はホームに戻る
            if(currentPage != null && currentPage is GachaResult)
            {
                GachaResult gachaResult = (GachaResult)currentPage;
                if (gachaResult.IsBackable)
                {
                    CurrentPageCloseAndBack();
                    escapeClicked=false;
                    audioManager.PlaySE("sound/S-4", 1f, 0f, 1f);
                }
                else
                {
                    escapeClicked = false;
                }
                return;
            }

            if(isLoading){
                escapeClicked = false;
                return;
            }

            //ページモーダルは一つ戻る
            if(currentPage != null && currentPage.parentPage != null && "Show"!=currentPage.methodMessage && currentPage.IsShown()){
                CurrentPageCloseAndBack();
                escapeClicked=false;
                audioManager.PlaySE("sound/S-4", 1f, 0f, 1f);
                TouchEnable();
                return;
            }

            //それ以外はアプリ終了
            modal.ShowYesNoModal(
                Localization.instance.Get("COMMON_TITLE_CONFIRM"),
                Localization.instance.Get ("C_COMMON_INFO_APP_CLOSE_CONF"),
                () =>
                {
                    Application.Quit();
                }, null
            );
            escapeClicked = false;
        }
    }

    /// <summary>
    /// If no UUID is stored, a requester prefab is instantiated and polled every 0.1 s until it
    /// reports the UUID as loaded. It is then destroyed. AfterAwake runs in either case.
    /// </summary>
    private IEnumerator WaitForResolveUuidAndAfterAwake()
    {
        if(UserInfo.Instance.IsUUIDBlank())
        {
            GameObject _prefab = (GameObject)Resources.Load("Common/App/UuidRequester");
            uuidRequesterObject = (GameObject)Instantiate(_prefab, new Vector3(0, 0, 0), Quaternion.identity);
            uuidRequester = uuidRequesterObject.GetComponent<UuidRequesterAndroid>();
            uuidRequester.TriggerLoadFlow(UuidPlugin.ServiceType.CDID, true, true, true);

            while(!uuidRequester.IsUuidLoaded())
            {
                yield return new WaitForSeconds(0.1f);
            }

            Destroy(uuidRequesterObject);
        }
        AfterAwake();
        yield break;
    }

    private void ClearPushNotify (){
    }

    /// <summary>
    /// Reads the saved step, which is 0 (Opening) if none is saved. A server game_status of 2
    /// forces ServerUserRegistFinish and persists it. The server can only move the step to
    /// finished, never backward.
    /// </summary>
    private void LoadTutorialStatus()
    {
        tutorialStep = (TutorialStep)PlayerPrefs.GetInt(TUTORIAL_STEP_KEY);
        if(user == null){
            return;
        }

        if(user.i("game_status",0) == 2){
            tutorialStep = TutorialStep.ServerUserRegistFinish;
            PlayerPrefs.SetInt (TUTORIAL_STEP_KEY, (int)tutorialStep);
            PlayerPrefs.Save ();
        }
    }


    /// <summary>
    /// The coroutines are started by string name so that ShowPage and CancelShowPage can stop
    /// PrepareAndShowPage by name. loadingPage is set to top before that coroutine starts, so the
    /// first pass prepares and shows the top page.
    /// </summary>
    private void AfterAwake()
    {
        //ブーストキャンペーンのステータスを取得する
        BoostPromoter boost = BoostPromoter.GetInstance();
        boost.Init();

        Debug.Log("UUID: " + UserInfo.Instance.UUID);
        ClearPushNotify();

        StartCoroutine("InitAssetResources");

        // スケーリング調整
        uiRootScale.AdjustUIRootScale();

        //エラー表示用メッセージ
        top.pageMessage = new PageMessage("");

        loadingPage = top;

        StartCoroutine("PrepareAndShowPage");
    }

    /// <summary>
    /// Builds one key_N parameter per area id and shows a Quest page with them. For example, index
    /// 0 and area 97 add "&amp;key_0=97_uuid_&lt;UUID&gt;".
    /// </summary>
    void ShowTestPage()
    {
        //チュートリアルを飛ばしてしまうので今は消しておく
        top.gameObject.SetActive(false);
        tutorialStep = TutorialStep.ServerUserRegistFinish;

        //テスト表示するページのパラメータ(基本的にここをいじれば大丈夫。)

        //Area
        string areaKeys = "";
        int index = 0;
        List<int> areaIds = new List<int>{
                97,
                2,
                153,
                157,
                25
            };
        string uuid = UserInfo.Instance.UUID;
        foreach (var areaId in areaIds) {
            areaKeys += string.Format("&key_{0}={1}_uuid_{2}", index, areaId, uuid);
            index+=1;
        }

        //Quest
        string quest_id = "1";
        string difficulty_id = "normal";

        PageMessage pm = new PageMessage("name=Quest&base=Quest/Quest&mode=quest&id=" + quest_id + "&difficulty_id=" + difficulty_id + areaKeys);

        ShowPage(pm);
    }
    #endregion

    #region "ページ管理系"
    public PageBase ShowPage(string _message, Document _additionalOption = null)
    {
        PageMessage pm = new PageMessage(_message);
        return ShowPage(pm,_additionalOption);
    }
    /// <summary>
    /// While a load is running, the outcome depends on the request. The same page type returns the
    /// page already loading. Another type cancels the running load when cancelling is allowed.
    /// Otherwise the call returns null. After that, rest pages, a pending version update and
    /// maintenance each show a modal and return null. Otherwise a page is created and
    /// PrepareAndShowPage is restarted.
    /// </summary>
    public PageBase ShowPage(PageMessage _pageMessage, Document _additionalOption = null)
    {
        string name = _pageMessage.data["name"];

        if(isLoading){

            if(ShowPageCancelable()){
                // type holds the "name" value CreatePage copied from the message, so this compares
                // page names and not instance names.
                if(loadingPage.type == name){
                    //既にローディング中なので何もしない
                    return loadingPage;
                }else{
                    // Passing the new message lets an "interrupt" key keep the loading screen up
                    // across the switch.
                    CancelShowPage(_pageMessage);
                }
            } else {
                //ローディング中の切り替え不可な時は何もしない
                return null;
            }
        }

        // Expired cache entries are checked on every navigation attempt, before any early return
        // for rest pages or maintenance.
        cache.CheckExpireDataCache();


        if(restPageNames.Contains(name)) {
            modal.ShowOkModal(Localization.instance.Get("C_COMMON_TITLE_REST_PAGE"), Localization.instance.Get("C_COMMON_INFO_REST_PAGE"));
            return null;
        }

        isLoading = true;
        isShowPageCancelable = true;

        // Without a "method" key the page replaces the whole stack ("Show"); "Stack" and "SlideIn"
        // keep the previous page behind it.
        string methodMessage = "Show";
        if(_pageMessage.data.ContainsKey("method")){
            methodMessage = _pageMessage.data["method"];
        }

        //Showの場合はアップデートチェック
        if(methodMessage == "Show" && !_pageMessage.data.ContainsKey("ignoreUpdate")){
            //アップデートチェック
            int latestVersion = 0;
            // A missing android_version reads as 0, which never triggers the update modal.
            latestVersion = cache.Get("env").i("android_version",0);
            if(UserInfo.Instance.VersionNumber < latestVersion){
                shouldVersionUp = true;
            }
            if(shouldVersionUp){
                SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
                    Localization.instance.Get("C_COMMON_TITLE_VERSION_UP")
                    ,Localization.instance.Get("C_COMMON_INFO_VERSION_UP"),
                    ()=>{
                        string StoreUrl = Setting.StoreURL;
                        Application.OpenURL(StoreUrl);
                        Application.Quit();
                    } 
                );
                SingletonAppMonoBehaviour<Common>.instance.modal.okButton.UpdateTargetLabelText(Localization.instance.Get("MODAL_FORCE_UPDATE_TO_STORE"));
                return null;
            }else if(shouldPreloadAgain){
                // The requested page is dropped and Top is shown with forcePreload=true instead.
                _pageMessage = new PageMessage("name=Top&base=Common/Pages/Top&forcePreload=true");
                shouldPreloadAgain = false;
            }
        }


        // The message is read only while the field is empty, so once set it stays until the
        // modal's OK callback clears it.
        if(maintenanceMessage == string.Empty) {
            maintenanceMessage = cache.Get("env").s("maintenance_message", string.Empty);
        }
        if(maintenanceMessage != string.Empty){
            string _maintenanceUrl = cache.Get("env").s("maintenance_url", string.Empty);
            SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
                Localization.instance.Get("C_COMMON_TITLE_MAINTENANCE")
                ,maintenanceMessage
                ,()=>{
                    this.maintenanceMessage = string.Empty;
                    if(_maintenanceUrl != string.Empty){
                        Application.OpenURL(_maintenanceUrl);
                    }
                    Application.Quit();
                } 
            );

            return null;
        }

        // Assigning loadingPage before the restart means the new run of PrepareAndShowPage
        // prepares this page; the StopCoroutine drops any run still working on an older one.
        loadingPage = CreatePage(_pageMessage, _additionalOption);

        StopCoroutine ("PrepareAndShowPage");
        StartCoroutine ("PrepareAndShowPage");

        return loadingPage;
    }

    /// <summary>
    /// When the message has no base, a page named Home uses Common/Pages/Home and any other name
    /// uses Common/Pages/Basic. The page object is named "&lt;name&gt;_&lt;pageIndex&gt;", for
    /// example "Home_3" for the third page created. Its parentPage is whatever page is current at
    /// creation time. The prefab must carry a PageBase component.
    /// </summary>
    public PageBase CreatePage(PageMessage _pageMessage, Document _additionalOption = null)
    {
        //リソース上のベースファイルを指定
        //BasicでもHomeでもなければ背景等が透明になるので注意。
        string baseName;
        if(_pageMessage.data.ContainsKey("base")){
            baseName = _pageMessage.data["base"];
        }
        else if (_pageMessage.data["name"] == "Home") {
            baseName = "Common/Pages/Home";
        }
        else{
            baseName = "Common/Pages/Basic";
        }

        GameObject _prefab = (GameObject)Resources.Load(baseName);

        //HUD初期化
        touchProtectExceptHUDGo.SetActive(true);
        GameObject page = (GameObject)InstantiateByRatio(_prefab);
        page.SetActive(true);
        page.transform.parent = pageBaseTr;
        page.transform.localScale = Vector3.one;
        page.name = string.Format("{0}_{1}", _pageMessage.data["name"], ++pageIndex);
        PageBase pageBase = page.GetComponent<PageBase>();
        pageBase.type = _pageMessage.data["name"];
        pageBase.common = this;
        pageBase.parentPage = currentPage;
        pageBase.additionalOption = _additionalOption;
        pageBase.pageMessage = _pageMessage;
        // With a "local" key the page reads its data from local files instead of the server, as
        // the tutorial story and quest messages request.
        if (_pageMessage.data.ContainsKey("local")) {
            pageBase.dataLocation = Document.DataLocation.Local;
        }
        return pageBase;
    }
    /// <summary>
    /// Waits in two stages. Stage one waits for IsPrepared; loading appears after 0.3 s, and after
    /// 20 s a retry modal restarts InitAssetResources and this coroutine. Stage two runs the page's
    /// Prepare. waitSec keeps counting from stage one, so loading appears once the total wait
    /// reaches 1 s. For example, 0.2 s in stage one leaves 0.8 s in stage two.
    /// </summary>
    public virtual IEnumerator PrepareAndShowPage()
    {
        float startTime = Time.time;
        float waitSec = 0f;
        const float showLoadingSec = 0.3f;
        const float timeoutSec = 20f;
        bool loadingShown = false;
        // If the tips loading screen is already up from an earlier load, only its page name is
        // updated.
        if (loading.IsTipsShown())
        {
            loading.SetPageName(loadingPage.name);
        }
        if (loadingPage.pageMessage.data.ContainsKey("tipsLoading")) {
            loading.TipsShow();
            loadingShown = true;
        }

        while(!IsPrepared())
        {
            waitSec += Time.deltaTime;
            if (!loadingShown && showLoadingSec <= waitSec)
            {
                loadingShown = true;
                loading.Show();
            }
            if (timeoutSec < waitSec) {
                modal.ShowOkModal(Localization.instance.Get("COMMON_TITLE_COMMUNICATION_ERR"),Localization.instance.Get("C_COMMON_INFO_COMMUNICATION_ERR"),//"通信エラー","通信に失敗しました。"
                    () => {
                        StartCoroutine("InitAssetResources");
                        StartCoroutine("PrepareAndShowPage");
                    }
                );
                yield break;
            }
            yield return 0;
        }

        //ページ遷移前に実行する…タイマーのリセットなど
        if(loadingPage.methodMessage == "Show"){
            pageCoroutine.ResetCoroutine();
        }

        //pageBeginApiの実行を開始したりなんだり
        loadingPage.StartCoroutine(loadingPage.Prepare());
        //準備に1秒以上かかった場合はローディングを表示する
        const float showLoadingSec2 = 1;
        while (!loadingPage.IsPrepared())
        {
            waitSec += Time.deltaTime;
            if (!loadingShown && showLoadingSec2 <= waitSec) {
                loadingShown = true;
                loading.Show();
            }
            yield return 0;
        }

        // From here CancelShowPage returns immediately and a new ShowPage returns null until
        // isLoading is cleared.
        isShowPageCancelable = false; //枕投げ防止

        //前のページを終了する。
        if(currentPage != null){
            currentPage.ExecCallback("Leave",null);
        }

        switch (loadingPage.methodMessage)
        {
            // Closes every registered page except the current one and destroys every child of
            // pageBaseTr except the new page. It then waits for the old page's DisposeAndClose and
            // starts pages afresh, so the new page becomes its only entry.
            case "Show":
                foreach (KeyValuePair<string,PageBase> _kvp in pages)
                {
                    if (_kvp.Value != currentPage)
                    {
                        _kvp.Value.Close();
                    }
                }

                foreach(Transform _child in pageBaseTr)
                {
                    if(_child.gameObject != loadingPage.gameObject)
                    {
                        Destroy(_child.gameObject);
                    }
                }

                //前のページを消す。一部のページはDisposeも行う。
                if (currentPage != null) {
                    yield return StartCoroutine(currentPage.DisposeAndClose());
                }
                pages = new Dictionary<string, PageBase>();

                break;
                
            // The previous page stays registered and is only sent behind; HeaderBack later brings
            // it to the front again.
            case "Stack":
                //戻れるモーダル表示するけど、前のページは消えない
                if(currentPage!=null){
                    currentPage.GotoBack();
                }
                break;
            case "SlideIn":
                //右からスライドしてくるモーダル表示。
                loadingPage.transform.position = new Vector3(568f / screenRatio, 0f, 0f);

                break;

        }

        HideOverlay();
        // Called with loadingPage before currentPage is reassigned, so ShowOverlayModal reads the
        // new page's close-button setting.
        UpdateOverlayModalStatus(loadingPage);

        currentPage = loadingPage;
        
        // Names include pageIndex, so a clash only happens when the same page object is registered
        // twice; that case only logs a warning.
        if(pages.ContainsKey(loadingPage.gameObject.name)){
            Debug.LogWarning("Already registed : " + loadingPage.gameObject.name);
        }else{
            pages.Add(loadingPage.gameObject.name,loadingPage);
        }

        //ページを表示する…トランジションの都合上非同期
        yield return loadingPage.StartCoroutine(loadingPage.Show());

        // isLoading stays true until Show has finished, so the Escape handler and HeaderBack
        // ignore input during the transition.
        isLoading = false;

        //画面ロードが終了したらタップ可能にする
        TouchEnable();

        //表示後の処理を記述。
        //「ページが表示されたらサーバーからのリクエストを飛ばしたい」
        //→ここに書かずにShowのサブルーチンの末尾で実行してください
        loadingPage.CallOnLoad();
        loadingPage.ExecCallback("AfterShow",null);

        loadingPage.firstTimeShow = false;

        //アセットの解放
        if(loadingPage.methodMessage == "Show" && loadingPage != top){
            StartPageCoroutine(this.UnloadAssets());
        }

        if (!this.loadingPage.hasBeenDestroyed) {
            Debug.Log("Page Load Done : " + loadingPage.gameObject.name + "\nTime : " + (Time.time - startTime));
        }
    }

    /// <summary>
    /// The 0.1 s wait lets the destroyed previous page go away before textures, bundles and movie
    /// clips are unloaded, followed by Resources.UnloadUnusedAssets.
    /// </summary>
    IEnumerator UnloadAssets()
    {
        yield return new WaitForSeconds (0.1f);
        asset.UnloadUselessTexturesAndAssetBundle();

        StartPageCoroutine(SWFBase.WaitAndUnloadMovieClip());
        Resources.UnloadUnusedAssets ();
    }

    /// <summary>
    /// Requests the bundle, polls every 0.1 s until the request is done, then instantiates the
    /// _name2 entry at half scale with local z -10.
    /// </summary>
    IEnumerator LoadPieceBundleForTest(string _name, string _name2)
    {
        AssetResources.instance.LoadAssetBundleByName(_name);

        while(!AssetResources.instance.IsRequestDone()){
            yield return new WaitForSeconds(0.1f);
        }

        var _objects = AssetResources.instance.GetAllContents(_name);

        GameObject _obj = (GameObject)Instantiate(_objects[_name2]);
        _obj.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
        _obj.transform.localPosition = new Vector3(0,0,-10.0f);
    }

    //キャンセル用、前ページ遷移終了において上書きすべき処理を記述しておく
    public void CancelShowPage(PageMessage _pageMessage = null)
    {
        if (!ShowPageCancelable())
        {
            return;
        }

        StopCoroutine("PrepareAndShowPage");

        loadingPage.CancelPrepare();

        // pages.Add happens only after cancelling is disabled, so the name is normally absent and
        // Remove does nothing.
        pages.Remove(loadingPage.gameObject.name);

        //interruptがついてたら引き継ぎ
        if(_pageMessage == null || !_pageMessage.data.ContainsKey("interrupt")){
            loading.Hide();
            TouchEnable();

            SetAsLoadable();

            storyTrigger.DestroyStoryViewer();
        }
    }
    #endregion

    #region "共通コンポーネント系"

    //リロード作用を無視する為に、登録したページの名前リストを作っておく
    public List<string> GetPageNames(){

        List<string> pagenames = pages.Keys.ToList();
        pagenames.Add(loadingPage.gameObject.name);

        return pagenames;
    }

    /// <summary>
    /// Parents the opening movie under HUD0. Subtracting (0,0,-5) raises its local z by 5, for
    /// example from 0 to 5, and the movie starts immediately.
    /// </summary>
    public Opening ShowOpening(bool skippable = true)
    {
        //Openingビジュアルを表示する。何度も呼ばないでください。
        GameObject _prefab = (GameObject)Resources.Load("Common/Pages/Opening");
        GameObject movie = (GameObject)Instantiate(_prefab, Vector3.zero, Quaternion.identity);

        movie.transform.parent = transform.Find("HUD0");
        Vector3 _pos = movie.transform.localPosition;
        movie.transform.localPosition = _pos - new Vector3(0, 0, -5);
        Opening _opening = movie.GetComponent<Opening>();
        _opening.StartMovie(skippable);

        return _opening;
    }

    public void ShowHome()
    {
        PageMessage _pageMessage = new PageMessage("name=Home&base=Common/Pages/Home");
        ShowPage(_pageMessage);
    }

    /// <summary>
    /// TouchDisable and TouchEnable must be paired. TouchDisable starts the loading watchdog, so if
    /// TouchEnable does not follow within the timeout, the failure modal sends the user back to
    /// Top.
    /// </summary>
    public void TouchDisable() {
        ChangeLoadingTimeoutState(true);
        touchProtectAllGo.SetActive(true);
        touchProtectExceptHUDGo.SetActive(true);
        loading.Show();
    }

    public void TouchEnable() {
        ChangeLoadingTimeoutState(false);
        touchProtectAllGo.SetActive(false);
        touchProtectExceptHUDGo.SetActive(false);
        loading.Hide();
    }

    /// <summary>
    /// Uses activeInHierarchy, so this also reads false when a parent of the protector is inactive.
    /// </summary>
    public bool IsTouchProtected() {
        return touchProtectAllGo.activeInHierarchy;
    }

    public void ShowTap() {
        tapGo.SetActive(true);
    }

    public void HideTap() {
        tapGo.SetActive(false);
    }

    /// <summary>
    /// Both frame sprites must exist under HUD0, or Find returns null and the call fails.
    /// </summary>
    public void ShowFrame() {
        transform.Find("HUD0/LeftFrameSprite").gameObject.SetActive(true);
        transform.Find("HUD0/RightFrameSprite").gameObject.SetActive(true);
    }

    public void HideFrame() {
        transform.Find("HUD0/LeftFrameSprite").gameObject.SetActive(false);
        transform.Find("HUD0/RightFrameSprite").gameObject.SetActive(false);
    }

    /// <summary>
    /// The close button follows loadingPage rather than currentPage, because
    /// UpdateOverlayModalStatus runs before currentPage is reassigned.
    /// </summary>
    public void ShowOverlayModal()
    {
        overlayModalGo.SetActive(true);
        overlayModalCloseButtonGo.SetActive(loadingPage.overlayModalCloseButtonMessage == "show");
    }
    public void HideOverlayModal()
    {
        overlayModalGo.SetActive(false);
    }

    /// <summary>
    /// Scales the object from zero to 1.05 over 0.035 s, then settles to 1 over 0.015 s, while the
    /// overlay fades to alpha 1 over 0.2 s. The callback is attached only to the overlay fade, so
    /// it runs only when _overlayGo is given.
    /// </summary>
    public void TweenZoomIn(GameObject _go, GameObject _overlayGo = null, Action _callback = null)
    {
        _go.transform.localScale = new Vector3();
        _go.SetActive(true);
        var _tween = TweenScale.Begin(_go, 0.035f, new Vector3(1.05f, 1.05f, 1f));
        _tween.onFinished = ((UITweener _tween2) => 
        {
            TweenScale.Begin(_go, 0.015f, new Vector3(1f,1f,1f));
        });
        if (_overlayGo != null)
        {
            _overlayGo.SetActive(true);
            var _overlayTween = TweenAlpha.Begin(_overlayGo, 0.2f, 1);
            _overlayTween.onFinished = ((UITweener _tween2) => 
            {
                if(_callback != null)
                {
                    _callback();
                }
            });
        }
    }
    /// <summary>
    /// Scales to 1.05 and then to zero before deactivating. With no overlay, the callback runs
    /// after the scale-down. With an overlay, the 0.2 s fade to 0 deactivates it and runs the
    /// callback instead, so the callback runs exactly once.
    /// </summary>
    public void TweenZoomOut(GameObject _go, GameObject _overlayGo = null, Action _callback = null)
    {
        var _tween = TweenScale.Begin(_go, 0.035f, new Vector3(1.05f, 1.05f, 1f));
        _tween.onFinished = ((UITweener _first) =>
        {
            var _tween2 = TweenScale.Begin(_go, 0.015f, new Vector3());
            _tween2.onFinished = ((UITweener _second) =>
            {
                _go.SetActive(false);
                if (_overlayGo == null)
                {
                    if(_callback != null)
                    {
                        _callback();
                    }
                }
            });
        });
        if (_overlayGo != null)
        {
            _overlayGo.SetActive(true);
            var _overlayTween = TweenAlpha.Begin(_overlayGo, 0.2f, 0);
            _overlayTween.onFinished = ((UITweener _tween2) =>
            {
                _overlayGo.SetActive(false);
                if(_callback != null)
                {
                    _callback();
                }
            });
        }
    }

    /// <summary>
    /// ShowOverlay and HideOverlay set both the active state and the texture alpha, so a tween left
    /// half-way does not leave the overlay partly visible.
    /// </summary>
    public void ShowOverlay()
    {
        overlayGo.SetActive(true);
        overlayTexture.alpha = 1f;
    }

    public void HideOverlay()
    {
        overlayGo.SetActive(false);
        overlayTexture.alpha = 0f;
    }
    /// <summary>
    /// The popup is placed at HUD0's origin with unit scale under the fixed name "PopupParts" and
    /// shown with the given document.
    /// </summary>
    public PopupParts ShowDetailPopup(Document _document)
    {
        GameObject _prefab = (GameObject)Resources.Load("Common/PageParts/PopupParts");
        GameObject _popup = (GameObject)SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(_prefab);
        _popup.transform.parent = transform.FindChild("HUD0");
        _popup.transform.localPosition = Vector3.zero;
        _popup.transform.localScale = Vector3.one;
        _popup.name = "PopupParts";
        PopupParts _script = _popup.GetComponent<PopupParts>();
        _script.Show(_document);
        return _script;
    }

    /// <summary>
    /// Only SlideIn and Stack pages have a parent to return to; a page opened with Show is left as
    /// it is.
    /// </summary>
    public void CurrentPageCloseAndBack(){
        switch (currentPage.methodMessage)
        {
            case "SlideIn":
                HeaderBackButton();
                break;
            case "Stack":
                HeaderBackButton();
                break;
        }
    }
    /// <summary>
    /// Keeps the overlay modal visible only while the page is a Stack page whose overlayModal
    /// message is "show": a visible modal is hidden for any other page, and a hidden one is shown
    /// for a qualifying page.
    /// </summary>
    private void UpdateOverlayModalStatus(PageBase _page) {
        bool _showOverlayModal = overlayModalGo.activeInHierarchy;
        if (_showOverlayModal)
        {
            if (_page.methodMessage != "Stack" || _page.overlayModalMessage != "show")
            {
                HideOverlayModal();
            }
        }
        else
        {
            if (_page.methodMessage == "Stack" && _page.overlayModalMessage == "show")
            {
                ShowOverlayModal();
            }
        }
    }
    /// <summary>
    /// Started by name; HeaderBack returns at once if a load is already running.
    /// </summary>
    public void HeaderBackButton()
    {
        StartCoroutine("HeaderBack");
    }
    /// <summary>
    /// Walks one level back from the current page. A Stack page's parent is brought to the front
    /// first. The current page gets its Leave callback and is removed from pages, and the parent
    /// re-prepares. The current page is then disposed, and the parent is shown with SlideBack after
    /// a SlideIn or StackClose otherwise.
    /// </summary>
    IEnumerator HeaderBack()
    {
        //ローディング中は何もしない
        if(isLoading){
            yield break;
        }

        isLoading = true;
        isShowPageCancelable = false; //枕投げ防止

        if(currentPage.methodMessage == "Stack"){
            currentPage.parentPage.GotoFront();
        }

        // With one page or fewer there is nothing to go back to. Only the overlay modal is hidden,
        // and loading is allowed again.
        if(pages.Count <= 1){
            HideOverlayModal();
            SetAsLoadable();
            yield break;
        }
        //前のページを終了する。
        if(currentPage != null){
            currentPage.ExecCallback("Leave",null);
        }

        PageBase page = currentPage;
        // loadingPage points at the parent during the return, so overlay settings are read from
        // the page being returned to.
        loadingPage = page.parentPage;
        pages.Remove(page.gameObject.name);
        yield return StartCoroutine(page.parentPage.PrepareReshow());
        UpdateOverlayModalStatus(page.parentPage);

        //前のページを消す。一部のページはDisposeも行う。
        yield return StartCoroutine(page.DisposeAndClose());

        currentPage = page.parentPage;

        if(page.methodMessage == "SlideIn"){
            yield return StartCoroutine(currentPage.Show("SlideBack"));
        }else{
            yield return StartCoroutine(currentPage.Show("StackClose"));
        }

        isLoading = false;
        isShowPageCancelable = true;
    }

    public void OverlayModalCloseButton()
    {
        currentPage.OverlayModalCloseButton();
    }

    /// <summary>
    /// Same sequence as HeaderBack, except that the parent is brought to the front only after it
    /// re-prepares, and it is shown with "ModalClosed".
    /// </summary>
    IEnumerator OverlayModalClose()
    {
        //ローディング中は何もしない
        if(isLoading){
            yield break;
        }

        isLoading = true;
        isShowPageCancelable = false; //枕投げ防止

        if(pages.Count <= 1){
            HideOverlayModal();
            yield break;
        }

        //前のページを終了する。
        if(currentPage != null){
            currentPage.ExecCallback("Leave",null);
        }

        PageBase page = currentPage;
        loadingPage = page.parentPage;
        pages.Remove(page.gameObject.name);
        yield return StartCoroutine(page.parentPage.PrepareReshow());
        UpdateOverlayModalStatus(page.parentPage);

        page.parentPage.GotoFront();

        //前のページを消す。一部のページはDisposeも行う。
        yield return StartCoroutine(page.DisposeAndClose());

        currentPage = page.parentPage;
        yield return StartCoroutine(currentPage.Show("ModalClosed"));

        isLoading = false;
        isShowPageCancelable = true;

        // オプション画面表示中にモーダル閉じられた場合はここでReasumeする
        if (currentPage is Quest && currentPage.pageMessage.data.ContainsKey("record") && LobiRecBridge.IsCapturing() && LobiRecBridge.IsPaused())
        {
            LobiRecBridge.ResumeCapturing();
        }
    }
    #endregion

    #region "便利関数系"

    /// <summary>
    /// With vague set, 10 s or less reads as "now". Under an hour, delta/60 minutes are shown, e.g.
    /// 125 gives 2. Under a day, delta/3600 hours are shown; the precise form adds the remaining
    /// minutes, e.g. 3725 gives 1 h 2 min. Anything longer shows whole days, e.g. 200000 gives 2.
    /// The suffix defaults to the localized "before" string.
    /// </summary>
    public static string NiceTime(long delta, string suffix = null, bool vague = true) {
        if (suffix == null)
        {
            suffix = Localization.instance.Get("C_COMMON_STATE_TIME_BEFORE");
        }

        if (vague && delta <= 10){
            return Localization.instance.Get("C_COMMON_STATE_TIME_NOW");
        }
        if (delta < 60) {
            if (vague) {
                return string.Format(Localization.instance.Get("C_COMMON_FORMAT_TIME_SEC_ABOUT"), delta / 10, suffix);
            } else {
                return string.Format(Localization.instance.Get("C_COMMON_FORMAT_TIME_SEC"), delta, suffix);
            }
        }

        if (delta < 3600) {
            if (vague) {
                return string.Format(Localization.instance.Get("C_COMMON_FORMAT_TIME_MIN_ABOUT"), delta / 60, suffix);
            } else {
                return string.Format(Localization.instance.Get("C_COMMON_FORMAT_TIME_MIN"), delta / 60, suffix);
            }
        }

        if (delta < 3600 * 24) {
            if (vague) {
                return string.Format(Localization.instance.Get("C_COMMON_FORMAT_TIME_HOUR_ABOUT"), delta / 3600, suffix);
            } else {
                return string.Format(Localization.instance.Get("C_COMMON_FORMAT_TIME_HOUR"), delta / 3600, delta % 3600 / 60, suffix);
            }
        }

        return string.Format(Localization.instance.Get("C_COMMON_FORMAT_TIME_DAY"),delta / (3600 * 24), suffix);
    }

    /// <summary>
    /// Adds back the 32400 s (nine hours) that ChangeToServerTime subtracts, so this is Now's raw
    /// seconds since UNIX_EPOCH.
    /// </summary>
    public static long CurrentUnixTime() //JST
    {
        return Common.ChangeToServerTime(Common.Now) + 32400;
    }

    public static long GetServerTime()
    {
        return ChangeToServerTime(Now);
    }

    /// <summary>
    /// Counts seconds from UNIX_EPOCH regardless of the DateTime's Kind, then subtracts 32400. For
    /// example, 1970-01-01 09:00:00 gives 0.
    /// </summary>
    public static long ChangeToServerTime(System.DateTime _serverLocalTime)
    {
        return (long)(_serverLocalTime - UNIX_EPOCH).TotalSeconds - 32400; // サーバ時刻をUTCに修正、localtimeを返す処理が根本的に間違っている可能性もあるが他に影響あると怖いので固めうち
    }

    /// <summary>
    /// Does not add the nine hours back, so ChangeToDateTime(ChangeToServerTime(t)) is t minus nine
    /// hours; for example, 09:00 becomes 00:00.
    /// </summary>
    public static System.DateTime ChangeToDateTime(long _unixTime)
    {
        return UNIX_EPOCH.AddSeconds(_unixTime);
    }

    /// <summary>
    /// Uses DateTime.Now directly, without TimeDiff, which is why UpdateTimeDiff and the
    /// push-interval checks use it as the device-side reference.
    /// </summary>
    public long CurrentServerTime()
    {
        return (long)(System.DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds - 32400;
    }
    #endregion

    #region "Response関連"

    /// <summary>
    /// ResponseデータにModal表示データ、ページ遷移データ、APIリクエストデータが積まれていた時の処理 ※notifications-必ず行う
    /// 該当した時はtrueを返すので、個別の処理では処理を中断する
    /// </summary>
    public bool ResponseFilter(JSONObject _json, bool _silent = false, bool _updateCache = true)
    {
        Document _doc = new Document(_json);
        return ResponseFilter(_doc, _silent, _updateCache);
    }

    /// <summary>
    /// ResponseデータにModal表示データ、ページ遷移データ、APIリクエストデータが積まれていた時の処理 ※notifications-必ず行う
    /// 該当した時はtrueを返すので、個別の処理では処理を中断する
    /// </summary>
    public bool ResponseFilter(Document _doc, bool _silent = false, bool _updateCache = true)
    {
        if (!_silent && JSONRequester.HasLastError())
        {
            modal.ShowErrorModal(JSONRequester.lastError);
            return true;
        }
        if (_doc.Count <= 0)
        {
            return false;
        }
        if(_updateCache){
            cache.UpdateDataByResponse(_doc);
        }

        List<Document> notifications;

        if(_doc.has ("notifications")) {
            notifications = _doc.docs ("notifications");
            UpdateNotifications (notifications);
        }

        if (0 < _doc.i ("party_event", 0)) {
            SingletonAppMonoBehaviour<Tracking>.instance.SendEvent (_doc.i ("party_event", 0));
        }

        if (_doc.has("redirect"))
        {
            // Cancelling first clears isLoading, so the redirect's ShowPage takes the normal path
            // rather than the loading branch.
            if(_doc.doc("redirect").b("cancel",false)){
                CancelShowPage();
            }
            ShowPage(_doc.doc("redirect").s("message"), null);
            return false;
        }
        if(_doc.has("url"))
        {
            string url = _doc.s("url");
            // The follow-up response goes through ResponseFilter again with default arguments, so
            // it can chain further redirects or modals.
            JSONRequester.GetFromServer(url, (JSONObject _json) =>
            {
                SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(_json);
            });
            return false;
        }
        if(_doc.has("modal") && !_silent)
        {
            Document _modalDoc = _doc.doc("modal");
            string _type = _modalDoc.s("type");
            switch (_type)
            {
                case "yes_no":
                    // The modal's callbackRequest is read before Init; init_callback true discards
                    // it. The OK action is chosen by priority: page_message first, then the kept
                    // callbackRequest, then the url alone.
                    var callbackRequest = modal.callbackRequest;
                    if(_modalDoc.b("init_callback", false)) {
                        callbackRequest = null;
                    }
                    modal.Init(_modalDoc.s("title"), true);
                    string body;
                    body = _modalDoc.s ("body");
                    // Converts literal backslash-n sequences from the server text into real line
                    // breaks.
                    body = body.Replace ("\\n", "\n");
                    modal.SetBody(body);
                    if(_modalDoc.has("page_message")) {
                        modal.SetCallbackPageMessage(_modalDoc.s("page_message"));
                    } else if(callbackRequest != null) {
                        modal.SetCallback(_modalDoc.s("url"), callbackRequest);
                    } else {
                        modal.SetCallback(_modalDoc.s("url"));
                    }
                    modal.ShowYesNoModal();
                    break;
                case "two_btn":
                    modal.InitCustom(_modalDoc);
                    modal.ShowTwoModal();
                    break;
                case "one_btn":
                    modal.InitCustom(_modalDoc);
                    modal.ShowOneModal();
                    break;
                case "number_select":
                    ShowNumberSelectModal(_modalDoc);
                    break;
                // Any unrecognized type is shown as an OK modal with title and body;
                // show_page_message and current_page_close_and_back each register an OK callback.
                default:
                    modal.Init(_modalDoc.s("title"), true);
                    body = _modalDoc.s("body");
                    body = body.Replace("\\n", "\n");
                    modal.SetBody(body);
                    if (_modalDoc.has("show_page_message"))
                    {
                        modal.SetCallback(() =>
                        {
                            PageMessage pageMessage = new PageMessage(_modalDoc.s ("show_page_message"));
                            ShowPage(pageMessage);
                        });
                    }
                    if (_modalDoc.has("current_page_close_and_back"))
                    {
                        modal.SetCallback(() =>
                        {
                            CurrentPageCloseAndBack();
                        });
                    }
                    modal.ShowOkModal();
                    break;
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Cancels every listed key first so that re-sent notifications replace their alarms instead of
    /// duplicating them. Each remaining one is registered only if its "time" is still in the future
    /// by server time. For example, time 5000 at server time 4000 gives delay 1000, so the alarm is
    /// set 1000 s after the device's current epoch seconds.
    /// </summary>
    public void UpdateNotifications(List<Document> notifications){

        CancelNotifications (notifications);

        AndroidJavaClass jc = new AndroidJavaClass ("jp.co.beltedor.unity_plugins.NotificationUtils");

        foreach(Document n in notifications) {
            int delay = n.i ("time",0) - (int)GetServerTime();
            if (0 < delay) {
                int epoch = (int)((DateTime.Now - UNIX_EPOCH.ToLocalTime()).TotalSeconds + delay);
                jc.CallStatic ("register", n.s ("message"), epoch, NotificationId (n.s ("key")));
            }
        }
    }

    /// <summary>
    /// Uses the same NotificationId as registration, so each key cancels exactly the alarm
    /// registered under it.
    /// </summary>
    public void CancelNotifications(List<Document> notifications){

        AndroidJavaClass jc = new AndroidJavaClass ("jp.co.beltedor.unity_plugins.NotificationUtils");

        foreach(Document n in notifications) {
            jc.CallStatic ("cancel", NotificationId (n.s ("key")));
        }
    }

    // The same in every launch (string.GetHashCode differs in each process), so a later launch
    // cancels the alarm an earlier one registered.
    static int NotificationId(string key){
        // For example, "ab" gives 97*31+98 = 3105 and an empty key gives 0; large keys wrap around
        // in the default unchecked int arithmetic.
        int id = 0;
        foreach (char c in key) {
            id = id * 31 + c;
        }
        return id;
    }

    #endregion

    #region "Story関連"

    /// <summary>
    /// When the new viewer becomes current, a viewer still running is terminated first. The viewer
    /// goes under HUD3 unless a parent is given, sits at local z 0 and gets this instance as
    /// common. Only with _asCurrent does it replace currentStoryViewer.
    /// </summary>
    public StoryViewer CreateStoryViewer(Transform _parent = null, bool _asCurrent = true)
    {
        //唐突なコマンド実行で潰れないようにする
        if(_asCurrent && currentStoryViewer != null && !currentStoryViewer.IsTerminated())
        {
            currentStoryViewer.Terminate();
        }

        if(_parent == null){
            _parent = this.transform.Find("HUD3");
        }

        GameObject _prefab = (GameObject)storyViewerPrefab;
        GameObject _storyObj = (GameObject)InstantiateByRatio(_prefab);

        _storyObj.transform.parent = _parent;

        Vector3 velpos = _storyObj.transform.localPosition;
        velpos.z = 0.0f;
        _storyObj.transform.localPosition = velpos;

        StoryViewer _storyViewer = _storyObj.GetComponent<StoryViewer>();
        _storyViewer.common = this;

        if(_asCurrent){
            currentStoryViewer = _storyViewer;
        }

        return _storyViewer;
    }
    #endregion

    #region とりあえずここに
    public void EnableTapEffect()
    {
        SingletonAppMonoBehaviour<AppCamera>.instance.showTapEffect = true;
    }

    public void DisableTapEffect()
    {
        SingletonAppMonoBehaviour<AppCamera>.instance.showTapEffect = false;
    }

    /// <summary>
    /// Does nothing when the user turned tap effects off. The effect comes from ObjectPool under
    /// HUD0, and a tap effect's movie clip is restarted at frame 0; drag effects are not restarted.
    /// </summary>
    public void TapEffect(Vector3 position, bool _dragged)
    {
        if (!UserInfo.Instance.TapEffect) {
            return;
        }
        GameObject preRes = _dragged ? dragEffectPrefab : tapEffectPrefab;
        GameObject effect = ObjectPool.Get(preRes, Hud0Transform);
        effect.transform.position = position;
        if (!_dragged) {
             effect.GetComponentInChildren<InteractiveMovieClipBehaviour>().movieClip.gotoAndPlay(0);
        }
    }

    /// <summary>
    /// Converts the screen point to world space, moves it to _from's z, and returns every hit along
    /// _from.forward within the given distance.
    /// </summary>
    public RaycastHit[] BackRaycastHits(Vector3 _screenPoint, Transform _from, float _distanceAsGlobal = 1.0f)
    {
        Vector3 pos = SingletonAppMonoBehaviour<AppCamera>.instance.camera.ScreenToWorldPoint(_screenPoint);
        pos.z = _from.position.z;
        return Physics.RaycastAll(pos, _from.forward, _distanceAsGlobal);
    }

    /// <summary>
    /// Counts only characters outside brackets, with '[' through ']' uncounted, and stops once
    /// _length-1 visible characters are taken. For example, "ab[x]cd" with _length 4 returns
    /// "ab[x]c": a, b and c count, while the bracket part does not. A _length of 1 or less returns
    /// an empty string.
    /// </summary>
    public string TextByLength(string _text, int _length)
    {
        int length = 0; //テキストの長さ
        int i;
        bool isRuby = false;

        for(i=0; length < (_length-1);i++)
        {
            if(_text [i] == '['){
                isRuby = true;
            }

            if (isRuby != true)
            {
                length += 1;
            }

            if(_text[i] == ']'){
                isRuby = false;
            }
        }

        return _text.Substring(0, i);
    }

    public bool IsMaintenance()
    {
        return maintenanceMessage != string.Empty;
    }

    #endregion

    //チュートリアル進行度json保存
    public void ProgressTutorialStep(TutorialStep _next)
    {
        tutorialStep = _next;

        PlayerPrefs.SetInt (TUTORIAL_STEP_KEY, (int)tutorialStep);
        PlayerPrefs.Save ();

        SwitchByTutorialStatus ();
    }

    /// <summary>
    /// Runs the tutorial as a chain: each step shows its screen and registers a callback that calls
    /// ProgressTutorialStep with the next step. Opening moves straight on to Terms.
    /// </summary>
    public void SwitchByTutorialStatus()
    {
        PageBase page;
        switch(tutorialStep)
        {
            case TutorialStep.Opening:
                ProgressTutorialStep (TutorialStep.Terms);
                break;
            case TutorialStep.Terms:
                // The terms panel is shown on the top page with the overlay; its OnYesClick
                // callback advances to Introduce.
                top.termGo.SetActive (true);
                SingletonAppMonoBehaviour<TermParts>.instance.SetTutorialMode ();
                overlayGo.SetActive (true);
                TweenZoomIn (top.termGo, overlayGo);
                top.SetCallback ("OnYesClick", (_object) => {
                                         ProgressTutorialStep(TutorialStep.Introduce);
                                     });
                break;
            case TutorialStep.Introduce:
                page = ShowPage("name=IntroduceText&base=Common/Pages/IntroduceText");
                page.SetCallback ("OnFinish", (_object) => {
                                                  ProgressTutorialStep(TutorialStep.Story1);
                                              });
                break;
            case TutorialStep.Story1:
                page = ShowPage("name=Story&base=Common/Pages/Story&background=hide&id=1&local=true");
                page.SetCallback ("OnStoryEnd", (_object) => {
                                                    ProgressTutorialStep(TutorialStep.Quest1);
                                               });
                break;
            case TutorialStep.Quest1:
                page = ShowPage("name=TutorialQuest&base=Quest/Quest&mode=quest&id=1&local=true");
                page.SetCallback ("OnTutorialQuestFinished", (_object) => {
                                                                ProgressTutorialStep(TutorialStep.Story2);
                                                                questExecuteDocumentPool = null;
                                                             });
                break;
            case TutorialStep.Story2:
                page = ShowPage("name=Story&base=Common/Pages/Story&background=hide&id=2&local=true");
                page.SetCallback ("OnStoryEnd", (_object) => {
                                  // Loading is shown here and hidden by the gacha animation's
                                  // onPlay when the story viewer exists, covering the gap before
                                  // the animation starts.
                                  loading.Show ();
                                  ProgressTutorialStep(TutorialStep.Gacha1);
                                              });
                break;
            case TutorialStep.Gacha1:
                // Plays the gacha animation from the cached temp_gacha_result list, then moves on
                // to Story3 when it finishes.
                var _animation = GachaAnimation.Create(cache.Get("temp_gacha_result").docList);
                if(currentStoryViewer != null)
                {
                    _animation.onPlay = () => {
                        loading.Hide();
                        currentStoryViewer.Terminate();
                    };
                }
                _animation.onFinish = () => {
                    ProgressTutorialStep(TutorialStep.Story3);
                };
                break;
            case TutorialStep.Story3:
                page = ShowPage("name=Story&base=Common/Pages/Story&background=hide&id=3&local=true");
                // Once Story3 is shown, a leftover tutorial gacha SWF, if set, is destroyed.
                page.SetCallback ("AfterShow", (_object) => {
                                                   if (tutorialSwfGacha != null) {
                                                       tutorialSwfGacha.DestroyByManual();
                                                   }
                                               });
                page.SetCallback ("OnStoryEnd", (_object) => {
                                                    ProgressTutorialStep(TutorialStep.End);
                                               });
                page.SetCallback ("OnDispose", (_object) => {
                                                    currentStoryViewer.Terminate();
                                               });
                break;

            case TutorialStep.End:
                // Reports the tutorial as finished to the server. Only a "success" status advances
                // to ServerUserRegistFinish and sends the tracking event. On a null response, the
                // error modal's OK re-runs this switch and retries the request, since the step is
                // still End.
                string url = Setting.getBaseURL() + "/users/update";
                Dictionary<string,string> _param = new Dictionary<string,string>();
                _param.Add("tutorial_finish", "true");
                _param.Add("user_name", UserInfo.Instance.NickName);
                JSONRequester.SendToServer(url, _param, (JSONObject _json)=>
                    {
                        ResponseFilter(_json);
                        if(_json != null) {
                            Document resDoc = new Document(_json);
                            if(resDoc.s("status","") == "success") {
                                ProgressTutorialStep (TutorialStep.ServerUserRegistFinish);
                                SingletonAppMonoBehaviour<Tracking>.instance.SendTutorialFinishEvent();
                            }
                        } else {
                            modal.ShowOkModal(Localization.instance.Get("COMMON_TITLE_ERR")//"エラー"
                                ,Localization.instance.Get("C_COMMON_INFO_COMMUNICATION_ERR_2")//"通信に失敗しました。\r\n時間が経ってからリトライしてくだされ。"
                                ,() =>
                                {
                                    SwitchByTutorialStatus();
                                }
                            );
                        }
                    }, true);
                break;
            case TutorialStep.ServerUserRegistFinish:
                ShowPage ("name=Home&base=Common/Pages/Home");
                break;
        }
    }

    #region "デバッグコード"
    //モードレイヤーサーチ用
    public void DebugMc(MovieClip _mc, string _pre = "", string _path = "")
    {
        for (int i = 0; i < _mc.numChildren; i++)
        {
            var _child = _mc.getChildAt(i);
            if (_child is MovieClip)
            {
                _path = ((MovieClip)_child).getSymbolName() + " - ";
                DebugMc((MovieClip)_child, _pre + i + ":", _path);
            }
            else
            {
                Debug.Log(string.Format("{0} - {1}{2}", _pre + i, _path, _child));
            }
        }
    }
    #endregion

    #region "ページコンテンツ管理"
    /// <summary>
    /// SWF生成 デフォルトでは共通のSWFBaseをアタッチした上で生成し
    /// _parentの下に配置します。
    /// </summary>
    /// <param name="_prefabPath">SWFのPrefabのパス</param>
    /// <returns>生成したSWFのSWFBaseのインスタンス</returns>
    public SWFBase CreateSWF(string _prefabPath, PageBase _parent)
    {
        var _parentZ = transform.Find("HUD3").position.z;
        return CreateSWF(_prefabPath, _parent, _parentZ);
    }

    /// <summary>
    /// SWF生成 デフォルトでは共通のSWFBaseをアタッチした上で生成し
    /// _parentの下に配置します。
    /// </summary>
    /// <param name="_prefabPath">SWFのPrefabのパス</param>
    /// <returns>生成したSWFのSWFBaseのインスタンス</returns>
    public SWFBase CreateSWF(string _prefabPath, PageBase _parent, float _z)
    {
        // The object is instantiated before the parent check, then destroyed and null returned if
        // the page is already gone, so callers must handle null.
        GameObject _prefab = (GameObject)Resources.Load(_prefabPath);
        GameObject _swfObj = (GameObject)InstantiateByRatio(_prefab);
        if (_parent.hasBeenDestroyed) {
            Destroy (_swfObj);
            return null;
        }
        _swfObj.transform.parent = _parent.transform;
        Vector3 _pos = _swfObj.transform.position;
        _pos.z = _z;
        _swfObj.transform.position = _pos;
        SWFBase _swfBase = _swfObj.GetComponent<SWFBase>();
        _swfBase.common = this;

        return _swfBase;
    }

    /// <summary>
    /// SWF生成 デフォルトでは共通のSWFBaseをアタッチした上で生成し
    /// _parentの下に配置します。
    /// </summary>
    /// <param name="_prefabPath">SWFのPrefabのパス</param>
    /// <param name="_parent">省略時はHUD3。</param>
    /// <returns>生成したSWFのSWFBaseのインスタンス</returns>
    public SWFBase CreateSWF(string _prefabPath, Transform _parent = null)
    {

        if(_parent == null){
            _parent = transform.Find("HUD3");
        }

        GameObject _prefab = (GameObject)Resources.Load(_prefabPath);
        GameObject _swfObj = (GameObject)InstantiateByRatio(_prefab);
        _swfObj.transform.parent = _parent;
        Vector3 _pos = _swfObj.transform.localPosition;
        _pos.z = 0f;
        _swfObj.transform.localPosition = _pos;
        _swfObj.transform.localScale = Vector3.one;
        SWFBase _swfBase = _swfObj.GetComponent<SWFBase>();
        _swfBase.common = this;

        return _swfBase;
    }

    /// <summary>
    /// Uses plain Instantiate without the ratio scaling, places the object at local z -10 under the
    /// parent, and plays the named clip.
    /// </summary>
    public SWFBasic ShowSWF(Transform _parent, string _swfName, string _linkName, int _lastFrame, bool _looping = false)
    {
        GameObject _prefab = (GameObject)Resources.Load("Common/SWF/SWFBasic");
        GameObject _swfObj = (GameObject)Instantiate(_prefab);
        _swfObj.transform.parent = _parent;
        Vector3 _pos = _swfObj.transform.localPosition;
        _pos.z = -10f;
        _swfObj.transform.localPosition = _pos;
        SWFBasic _swfBasic = _swfObj.GetComponent<SWFBasic>();
        _swfBasic.Play(_swfName, _linkName, _lastFrame, _looping);
        return _swfBasic;
    }
    /// <summary>
    /// サーバから返ってきたガチャデータを元にガチャアニメーションを実行する。
    /// </summary>
    /// <param name="_json"> サーバから渡されたガチャデータそのもの</param>
    public void ShowUnitGetAnimation(JSONObject _json)
    {
        Document _serverDoc = new Document(_json);
        Document _doc = _serverDoc.doc("data").doc("temp_gacha_result");
        if(0 < _doc.Count) {
            TouchDisable();
            ShowPage("name=GachaResult&base=Common/Pages/GachaResult&method=Stack");
        } else {
            modal.ServerErrorModal();
        }
    }
    #endregion


    /// <summary>
    /// Works out to manualHeight / 2; for example, a manualHeight of 640 gives 160/(320/640) = 320.
    /// Without a uiRoot it is 1.
    /// </summary>
    public float screenRatio {
        get {
            if (!uiRoot)
                return 1f;
            return 160f / (AppScreenHeight / uiRoot.manualHeight);
        }
    }

    /// <summary>
    /// Multiplies both scale and position by 160 / screenRatio, which is 320 / manualHeight; for
    /// example, a manualHeight of 640 halves both.
    /// </summary>
    public GameObject InstantiateByRatio(GameObject _prefab, Vector3 _position, Quaternion _rotate, bool _convertByRatio = true)
    {
        GameObject _instance = (GameObject)Instantiate(_prefab, _position, _rotate);

        if (_convertByRatio) {
            ((GameObject)_instance).transform.localScale *= 160f / screenRatio;
            ((GameObject)_instance).transform.position *= 160f / screenRatio;
        }

        return _instance;
    }

    /// <summary>
    /// Uses the prefab's own position and no rotation.
    /// </summary>
    public GameObject InstantiateByRatio(GameObject _prefab)
    {
        return InstantiateByRatio(_prefab, _prefab.transform.position, Quaternion.identity);
    }

    /// <summary>
    /// Runs on the pageCoroutine component rather than on this one, so the coroutine's lifetime
    /// follows that object.
    /// </summary>
    public Coroutine StartPageCoroutine(IEnumerator _routine)
    {
        return this.pageCoroutine.StartCoroutine(_routine);
    }


    //プッシュ通知送信を禁止する
    public void SetPushNotifyTime()
    {
        int limit = 3600; //一時間

        long nextSendableTime = CurrentServerTime() + limit;
        PlayerPrefs.SetInt (PUSH_NOTIFY_SEND_INTERVAL_KEY, (int)nextSendableTime);
    }

    /// <summary>
    /// An unset key reads 0 and allows sending. Otherwise sending waits until the stored time
    /// passes; for example, a stored 4600 at time 4000 returns false.
    /// </summary>
    public bool PushNotifySendable()
    {
        int interval = PlayerPrefs.GetInt(PUSH_NOTIFY_SEND_INTERVAL_KEY);

        //0は未設定なのでとりあえずtrue
        //interval < currentServerTimeであればtrue
        if(interval == 0){ return true; }

        return interval < CurrentServerTime();
    }
    public static DateTime Now
    {
        get
        {
            DateTime now = System.DateTime.Now;
            now = now.AddSeconds(-TimeDiff);
            return now;
        }
    }
    /// <summary>
    /// A forced update always replaces TimeDiff. Otherwise the new offset is taken only when it
    /// differs by more than 10 s; for example, with TimeDiff 100, a new 105 is ignored but 115
    /// replaces it.
    /// </summary>
    public void UpdateTimeDiff(long _time, bool _force = true)
    {
        if (_force) {
            TimeDiff = CurrentServerTime() - _time;
        } else {
            long _diff = CurrentServerTime() - _time;
            if (10 < Mathf.Abs (TimeDiff - _diff)) {
                TimeDiff = _diff;
            }
        }
    }

    #region "Battle関連"
    /// <summary>
    /// Both values load lazily from PlayerPrefs on the first call. The result is true when the
    /// stored message-shown time is earlier than the stored comment time; for example, 10 and 20
    /// give true.
    /// </summary>
    public bool HasNewGuildComment()
    {
        if (battleCommentslastReadAt == -1)
        {
            this.battleCommentslastReadAt = PlayerPrefs.GetInt("battle_comments_last_update_at", 0);
        }
        if (battleMessageShownAt == -1)
        {
            this.battleMessageShownAt = PlayerPrefs.GetInt("battle_message_shown_at", 0);
        }
        return this.battleMessageShownAt < this.battleCommentslastReadAt;
    }

    /// <summary>
    /// Both update methods write to PlayerPrefs only when the value actually changes.
    /// </summary>
    public void UpdateBattleCommentslastReadAt(int _val)
    {
        if (this.battleCommentslastReadAt != _val)
        {
            this.battleCommentslastReadAt = _val;
            PlayerPrefs.SetInt("battle_comments_last_update_at", _val);
            PlayerPrefs.Save();
        }
    }

    public void UpdateBattleMessagesShownAt(int _val)
    {
        if (this.battleMessageShownAt != _val)
        {
            this.battleMessageShownAt = _val;
            PlayerPrefs.SetInt("battle_message_shown_at", _val);
            PlayerPrefs.Save();
        }
    }
    #endregion
    #region LobiFunction
    /// <summary>
    /// Stops if recording is unsupported or already running. With the auto setting, capture starts
    /// without asking. Otherwise a yes/no modal is shown and this waits while it is open; the yes
    /// callback sets the local flag. Starting resets Lobi_Meta_Set, switches the message and footer
    /// parts to record mode, and applies the mic setting before capture starts.
    /// </summary>
    public IEnumerator LobiStartRec()
    {
        if (!LobiRecBridge.IsSupported())
        {
            yield break;
        }
        if (recording)
        {
            yield break;
        }
        bool startRec = false;
        if (PlayerPrefs.GetInt("Lobi_Enabled_Auto", 0) == 1)
        {
            startRec = true;
        }
        else
        {
            Common.instance.modal.ShowYesNoModal(Localization.instance.Get("COMMON_TITLE_CONFIRM"), "動画の撮影を行いますか?",
                                                 () =>
                                                 {
                                                     startRec = true;
                                                 },
                                                 () =>
                                                 {
                                                     Debug.Log("Noop");
                                                 });
            while (modal.IsShow())
            {
                yield return null;
            }
        }
        if (!startRec)
        {
            yield break;
        }
        recording = true;
        PlayerPrefs.SetInt("Lobi_Meta_Set", 0);
        message.StartRecordMode();
        footer.StartRecordMode();
        if (PlayerPrefs.GetInt("Lobi_Mic", 0) == 1) {
            LobiRecBridge.SetMicEnable(true);
            LobiRecBridge.SetMicVolume(1.0f);
        } else {
            LobiRecBridge.SetMicEnable(false);
        }
        LobiRecBridge.SetGameSoundVolume(1.0f);
        LobiRecBridge.SetCapturePerFrame(2);
        LobiRecBridge.StartCapturing();
    }
    /// <summary>
    /// Accepts metadata only once per recording, tracked by Lobi_Meta_Set, and stores it in
    /// PlayerPrefs for the post offered by LobiFinishRec.
    /// </summary>
    public void LobiSetMeta(string name, string desc, int score, string category, JSONObject meta)
    {
        if (!recording)
        {
            return;
        }
        if (PlayerPrefs.GetInt("Lobi_Meta_Set") == 1) {
            return;
        }
        PlayerPrefs.SetInt("Lobi_Meta_Set", 1);
        PlayerPrefs.SetString("Lobi_Last_Name", name);
        PlayerPrefs.SetString("Lobi_Last_Description", desc);
        PlayerPrefs.SetInt("Lobi_Last_Score", score);
        PlayerPrefs.SetString("Lobi_Last_Category", category);
        PlayerPrefs.SetString("Lobi_Last_Meta", meta.print());
    }
    /// <summary>
    /// Stops capture, leaves record mode and offers to post. The post reads whatever metadata was
    /// last stored, which comes from an earlier recording if none was set during this one.
    /// </summary>
    public void LobiFinishRec()
    {
        if (!recording)
        {
            return;
        }
        recording = false;
        LobiRecBridge.StopCapturing();
        message.FinishRecordMode();
        footer.FinishRecordMode();
        modal.ShowYesNoModal(
            Localization.instance.Get("COMMON_TITLE_CONFIRM")
            ,Localization.instance.Get("LOBI_CONFIRM_POST_NOW")
            ,()=>
            {
                LobiRecBridge.PresentLobiPost(PlayerPrefs.GetString("Lobi_Last_Name"),
                                              PlayerPrefs.GetString("Lobi_Last_Description"),
                                              PlayerPrefs.GetInt("Lobi_Last_Score"),
                                              PlayerPrefs.GetString("Lobi_Last_Category"),
                                              PlayerPrefs.GetString("Lobi_Last_Meta"));
            }
            ,()=>{
                Debug.Log("Noop");
            }
            );
    }
    #endregion

    #region TweenAnimation
    /// <summary>
    /// Builds a temporary black panel at local z -300 that fades in over 0.1 s while the target
    /// sits 1000 units further along its own z. At full black the target moves back, the panel
    /// fades out over 0.1 s, and _overlayGo, if given, fades in. When the panel's fade-out ends,
    /// the callback runs and the panel is destroyed.
    /// </summary>
    public void TweenFadeIn(GameObject _go, GameObject _overlayGo = null, Action _callback = null)
    {
        GameObject overlay = new GameObject();
        
        _go.SetActive(true);
        _go.transform.localScale = Vector3.one;
        _go.transform.Translate(0, 0, 1000);
        
        overlay.transform.SetParent(transform);
        overlay.transform.localPosition = new Vector3(0, 0, -300);
        UIPanel _panel = overlay.AddComponent<UIPanel>();
        _panel.alpha = 0f;
        GameObject textureGo = new GameObject();
        textureGo.transform.SetParent(overlay.transform);
        UITexture _texture = textureGo.AddComponent<UITexture>();
        _texture.shader = Shader.Find("Unlit/Transparent Colored");
        _texture.mainTexture = Resources.Load<Texture>("Common/Image/9s_black_100");
        _texture.transform.localScale = Vector3.one * 800;
        _texture.transform.localPosition = Vector3.zero;
        
        var _tween = TweenAlpha.Begin(overlay, 0.1f, 1);
        _tween.onFinished = (_) => {
            var _tween2 = TweenAlpha.Begin(overlay, 0.1f, 0);
            if (_overlayGo != null) {
                TweenAlpha.Begin(_overlayGo, 0.1f, 1f);
            }
            _go.transform.localScale = Vector3.one;
            _go.transform.Translate(0, 0, -1000);
            _tween2.onFinished = (__) => {
                if (_callback != null) {
                    _callback();
                }
                Destroy(overlay);
            };
        };
    }
    
    /// <summary>
    /// Uses the same temporary black panel. At full black the target is deactivated and _overlayGo,
    /// if given, fades to 0 and is deactivated; the callback runs when the panel has faded out.
    /// </summary>
    public void TweenFadeOut(GameObject _go, GameObject _overlayGo = null, Action _callback = null) {
        GameObject overlay = new GameObject();
        overlay.transform.SetParent(transform);
        overlay.transform.localPosition = new Vector3(0, 0, -300);
        UIPanel _panel = overlay.AddComponent<UIPanel>();
        _panel.alpha = 0f;
        GameObject textureGo = new GameObject();
        textureGo.transform.SetParent(overlay.transform);
        UITexture _texture = textureGo.AddComponent<UITexture>();
        _texture.shader = Shader.Find("Unlit/Transparent Colored");
        _texture.mainTexture = Resources.Load<Texture>("Common/Image/9s_black_100");
        _texture.transform.localScale = Vector3.one * 800;
        _texture.transform.localPosition = Vector3.zero;
        
        var _tween = TweenAlpha.Begin(overlay, 0.1f, 1);
        _tween.onFinished = (_) => {
            _go.SetActive(false);
            var _tween2 = TweenAlpha.Begin(overlay, 0.1f, 0);
            if (_overlayGo != null) {
                TweenAlpha.Begin(_overlayGo, 0.1f, 0).onFinished = (__) => {
                    _overlayGo.SetActive(false);
                };
            }
            _tween2.onFinished = (___) => {
                if (_callback != null) {
                    _callback();
                }
                Destroy(overlay);
            };
        };
    }

    /// <summary>
    /// The callback runs at full black, while the screen is covered, and is called without a null
    /// check, so it must be given.
    /// </summary>
    public void TweenFadeOutIn(Action _callback) {
        GameObject overlay = new GameObject();
        overlay.transform.SetParent(transform);
        overlay.transform.localPosition = new Vector3(0, 0, -300);
        UIPanel _panel = overlay.AddComponent<UIPanel>();
        _panel.alpha = 0f;
        GameObject textureGo = new GameObject();
        textureGo.transform.SetParent(overlay.transform);
        UITexture _texture = textureGo.AddComponent<UITexture>();
        _texture.shader = Shader.Find("Unlit/Transparent Colored");
        _texture.mainTexture = Resources.Load<Texture>("Common/Image/9s_black_100");
        _texture.transform.localScale = Vector3.one * 800;
        _texture.transform.localPosition = Vector3.zero;
        
        var _tween = TweenAlpha.Begin(overlay, 0.1f, 1);
        _tween.onFinished = (_) => {
            _callback();
            var _tween2 = TweenAlpha.Begin(overlay, 0.1f, 0);
            _tween2.onFinished = (___) => {
                Destroy(overlay);
            };
        };
    }
    #endregion
    #region ModalFunction
    /// <summary>
    /// The modal is parented under HUD0 and initialized with the response document and the current
    /// page.
    /// </summary>
    public void ShowNumberSelectModal(Document _doc)
    {
        GameObject _prefab = (GameObject)Resources.Load("Common/PageParts/NumberSelectModal");
        GameObject _modalObj = (GameObject)InstantiateByRatio(_prefab);

        _modalObj.transform.parent = transform.Find("HUD0");

        NumberSelectModal _selectModal = _modalObj.GetComponent<NumberSelectModal>();

        _selectModal.Init(_doc,currentPage);
        _selectModal.Show();
    }
    #endregion
}
