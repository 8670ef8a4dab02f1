/*
 * Runs one quest battle page. It loads the quest's execute data, stories and asset bundles and
 * builds the field, then drives waves in which monsters, helper units and battle bosses appear
 * from timed tables until the wave is cleared or lost. OnPrepare fetches or reuses the execute
 * data and loads everything, OnShow places the main character, and OnLoad starts the first wave.
 * Each wave runs StartWave, then InitWaveCondition starts three polling coroutines that spawn from
 * the wave's tables by comparing waveSec with each entry's millisecond time, while Update ticks
 * timers, slip damage and the time limit. Clear, Lose and Escape share the isClearOrLose latch so
 * only one ending runs; a continue rewinds the appear tables from recorded monster hit points, and
 * the clear path flows through rewards, evolution and after-story to GoNextPage, which tears the
 * field down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class Quest : PageBase
{
	/// <summary>
	/// World x given to the main character's base in SetMainCharacter.
	/// </summary>
	public const float MAIN_CHARACTER_START_X = -192.0f;
	public const float UNIT_START_X           = -192.0f;
	/// <summary>
	/// Monsters spawn at this x plus their front_offset_x_base, so a monster with an offset of 20
	/// starts at 252.
	/// </summary>
	public const float MONSTER_START_X        =  232.0f;
	public const float FLAG_X                 =  480.0f;
	public const float PROGRESS_WAVE_TWEEN_LOCAL_X = 340.0f;
	
	/// <summary>
	/// Shared period: the spacing between SortPieces runs, and also the poll interval of the spawn
	/// watchers and most waiting loops in this class.
	/// </summary>
	public const float PIECE_SORT_INTERVAL = 0.1f;

	/// <summary>
	/// Prepare covers loading and the gaps between waves; Paused is set only by Pause; Cleared only
	/// after the last wave; Lose by both Lose and Escape.
	/// </summary>
	public enum State
	{
		Prepare,
		Paused,
		Playing,
		Cleared,
		Lose,
	}
	
	public enum TutorialState
	{
		Playing,
		ClearAnimationFinished,
		End
	}
	
	/// <summary>
	/// Gates Update and the menu separately from State; Waiting is set while loading and during the
	/// clear sequence, and Playing once a wave has started.
	/// </summary>
	public enum UserPlayState
	{
		Playing,
		Waiting,
	}

	public string mode;
	public State state; // Quest自身の状態
	public TutorialState tutorialState = TutorialState.Playing;
	public UserPlayState userPlayState; // ユーザ操作(キャラアクションを含む)の状態
	/// <summary>
	/// Filled by SetUserPlayState with the value it replaces.
	/// </summary>
	public UserPlayState beforeUserPlayState;
	/// <summary>
	/// Latch that lets Clear, Lose and Escape run their ending only once; StartWave and the
	/// continue path reopen it.
	/// </summary>
	bool _isClearOrLose = false;
	public bool isShowingModal = false;
	public QuestExecuteDocument questExecuteDocument;
	
	public Dictionary<string, EncryptInt> calcDamages = new Dictionary<string, EncryptInt>();
	public QuestDocument document;
	
	public Document resultDocument;
	
	public List<Unit> units = new List<Unit>();
	public List<Monster> monsters = new List<Monster>();
	/// <summary>
	/// Non-help units by uuid. Help units are not stored, so IsUnitSpawnable counts only the
	/// player's own units, and AddUnit returns the existing unit when a uuid repeats.
	/// </summary>
	public Dictionary<string, Unit> unitMap = new Dictionary<string, Unit>();
	/// <summary>
	/// Documents of every story unit that has appeared, by unit id; kept across continues so
	/// ContinueCoroutine can bring back those that died.
	/// </summary>
	public Dictionary<int, Document> allStoryUnitMap = new Dictionary<int, Document>();
	/// <summary>
	/// Story units currently on the field, by id; AddUnit returns the existing one instead of
	/// spawning a second.
	/// </summary>
	public Dictionary<int, Unit> liveStoryUnitMap = new Dictionary<int, Unit>();
	/// <summary>
	/// First monster spawned for each id; later spawns of the same id are not stored.
	/// </summary>
	public Dictionary<int, Monster> monsterMap = new Dictionary<int, Monster>();
	/// <summary>
	/// Seconds into the current wave, matched against the appear tables' ms values; a continue
	/// rewinds it to just before the earliest unfinished entry.
	/// </summary>
	public float waveSec = 0.0f;
	/// <summary>
	/// Separate clock for time_limit; reset to zero for each wave and on continue, unlike waveSec.
	/// </summary>
	public float waveSecForTimeLimit = 0.0f;
	/// <summary>
	/// Whole-quest clock, shown when the wave has no time limit.
	/// </summary>
	public float questSec = 0.0f;
	
	public GameObject protectGo;
	
	/// <summary>
	/// Bundle contents by bundle name, then by object name; unit and monster prefabs are read as
	/// ["unit/unit_&lt;id&gt;"]["unit_&lt;id&gt;"].
	/// </summary>
	public Dictionary<string, Dictionary<string, Object>> bundleObjects = new Dictionary<string, Dictionary<string, Object>>();
	public Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
	
	public Dictionary<int, StoryReadDocument> waveStory = new Dictionary<int, StoryReadDocument>();
	
	/// <summary>
	/// Progress points: reaching 100 in AddWaveClearPt triggers Clear, and reaching 100 in
	/// AddWaveLosePt triggers Lose.
	/// </summary>
	public float waveClearPt = 0.0f;
	public float waveLosePt = 0.0f;
	/// <summary>
	/// Starts at 0, and StartWave increments it before use, so wave ids are 1-based and match
	/// GetWaveConf and the appear tables.
	/// </summary>
	public EncryptInt currentWaveId = (EncryptInt)0;
	
	/// <summary>
	/// Countdown in seconds to the next slip damage tick; Update lowers it and InitWaveCondition
	/// reloads it from dot_interval_sec.
	/// </summary>
	private float DotTime = 3.0f;
	/// <summary>
	/// waveSec value after which SortPieces may sort again.
	/// </summary>
	private float nextSortSec;
	/// <summary>
	/// Makes the result modals in AfterStory show only on the first run.
	/// </summary>
	private bool afterStoryFirstShown = true;
	
	/// <summary>
	/// Drop counts by item id, summed in ShowDropIcon and passed to the menu popup.
	/// </summary>
	public Dictionary<int, int> powerupItemRewards = new Dictionary<int, int>();
	public Dictionary<int, int> seedRewards = new Dictionary<int, int>();
	public Dictionary<int, int> skillRewards = new Dictionary<int, int>();
	
	public MainCharacter mainCharacter;
	public PowerupButton powerupButton;

	public MenuPopup menuPopup;
	public MenuPopupButton menuPopupButton;
	
	public Background background;
	public GameObject attrDescriptionSprite;
	
	public GameObject flag;
	
	public GameObject pieceIconPrefab;
	public GameObject droppedIconPrefab;
	public DroppedIconPanel seedIconTarget;
	public DroppedIconPanel materialIconTarget;
	public DroppedIconPanel gachaPointIconTarget;
	public DroppedIconPanel powerIconTarget;
	public DroppedIconPanel skillIconTarget;
	public DroppedIconPanel evoSeedIconTarget;

	public bool isSelfGuildBattle { get { return mode == "self_battle"; } }
	/// <summary>
	/// self_battle also counts as a guild battle.
	/// </summary>
	public bool isGuildBattle { get { return mode == "battle" || isSelfGuildBattle; } }
	public bool isRaidBattle { get { return mode == "raid"; } }
	
	public UILabel waveLabel;
	public UILabel timeLabel;
	public RestMonster restMonster;

	public FieldMap fieldMap;

	public GameObject damageLabelPrefab;
	public GameObject IyashiEffectPrefab;
	public FastButton fastButton;
	
	public StoryViewer storyViewer;
	
	public UITexture overlayTexture;
	
	public GameObject cutinOverlayGo;
	
	public Transform L7Tr;
	
	public bool feverParticleAdded = false;
	public string nextPageMessage;
	
	public SWFQuestCurtain swfQuestCurtain;
	public SWFQuestCutin swfQuestCutin;
	public SWFWaveStart swfWaveStart;
	
	/// <summary>
	/// Appear entries of the current wave, keyed by consecutive index from 0; WatchAppearTable and
	/// GetRestRewards stop at the first missing key.
	/// </summary>
	public Dictionary<int, Document> waveAppearTable;
	/// <summary>
	/// Battle bosses of the current wave, in spawn order; each entry gains current_hp once it
	/// spawns, so a continue can restore it.
	/// </summary>
	public List<Document> battleBossDocuments;
	
	public Dictionary<int, Document> waveHelpTable;
	
	/// <summary>
	/// Next appear entry to spawn; GetRestRewards also advances it past the entries it pays out.
	/// </summary>
	public int currentAppearIndex = 0;
	public int currentBattleBossAppearIndex = 0;
	/// <summary>
	/// Value of currentAppearIndex when the wave's watchers last started; a continue falls back to
	/// it when every entry has been passed.
	/// </summary>
	public int waveStartAppearIndex = 0;
	
	public int currentHelpIndex = 0;
	
	public bool firstWaveStarted = false;

	public bool isTimeup = false;

	/// <summary>
	/// Held true by StartWave until the wave-start animation finishes.
	/// </summary>
	bool swfWaveWait = true;


	/// <summary>
	/// Latest hit points per appear index, or -1 for entries that have not spawned;
	/// InitWaveCondition writes them back into the table on continue.
	/// </summary>
	public Dictionary<int, int> waveAppearMonsterHpMap = new Dictionary<int, int>();
	public Dictionary<int, int> battleBossAppearMonsterHpMap = new Dictionary<int, int>();
	
	public UnitControllerPanel[] unitControllerPanel;
	public SeedControllerPanel[] seedControllerPanel;
	public SwipePanel swipePanel;
	
	public SWFQuestClear swfQuestClear;
	public SWFQuestLose swfQuestLose;
	
	public RaidHelpModal raidHelpModal;
	
	/// <summary>
	/// Created lazily by GetCachedPrefab.
	/// </summary>
	Dictionary<string, GameObject> cachedPrefabs;
	
	/// <summary>
	/// True while the continue bonus animation drops power icons; ContinueCoroutine waits on it.
	/// </summary>
	bool waitForContinueBonus = false;

	public int continuedCount = 0;
	
	/// <summary>
	/// Negative while shakes are queued; QuakeStageEffectCoroutine counts it back up to zero.
	/// </summary>
	public int quakeStageEffectNum = 0;
	
	public Transform scrollTransform {
		get { return scroll.transform; }
	}
	
	public GameObject scroll;

	// このWaveの条件
	public WaveConf CurrentWaveConf {
		get { return document.GetWaveConf((int)currentWaveId); }
	}
	
	protected TutorialQuest tutorialQuest;
	
	/// <summary>
	/// Set by RaidAppearClick to let the raid animation in AfterStory continue.
	/// </summary>
	bool raidAppearClick = false;
	
	/// <summary>
	/// Slip damage overlay, created once on the first wave that has dot_damage and switched on or
	/// off per wave.
	/// </summary>
	GameObject slipDamageBase = null;

	public void SetState(State _val) {
		state = _val;
	}

	public bool IsPrepare() { return state == State.Prepare; }
	public bool IsPlaying() { return state == State.Playing; }
	public bool IsPaused() { return state == State.Paused; }
	public bool IsCleared() { return state == State.Cleared; }
	public bool IsLosed() { return state == State.Lose; }
	
	public int guildAssetRewards = 0;
	public int gachaPointRewards = 0;

	/// <summary>
	/// Quest id 12 in mode raid gives "&amp;mode=raid&amp;current_id=12";
	/// "&amp;quest_help_enable=false" is appended when the user has turned quest help off.
	/// </summary>
	public override string messageQuery {
		get {
			string query = "&mode=" + mode + "&current_id=" + document.s("id");
			if(!UserInfo.Instance.QuestUserHelpEnable){
				query += "&quest_help_enable=false";
			}
			return query;
		}
	}

	/// <summary>
	/// With no unit_count_limit key, any number of units may spawn. Otherwise unitMap, which holds
	/// only non-help units, must stay below the limit: a limit of 3 allows spawning while 0 to 2
	/// are mapped.
	/// </summary>
	public bool IsUnitSpawnable() {
		return !document.has("unit_count_limit") || unitMap.Count < document.i("unit_count_limit", 5);
	}

	public bool isClearOrLose {
		get { return _isClearOrLose; }
		set { _isClearOrLose = value; }
	}

	public bool hasUnits {
		get { return units.Count > 0; }
	}

	public bool HasMonster() {
		return 0 < monsters.Count;
	}

	/// <summary>
	/// Loads each Resources path once and keeps the result, including a null, for later calls.
	/// </summary>
	public GameObject GetCachedPrefab(string _name) {
		if (cachedPrefabs == null) {
			cachedPrefabs = new Dictionary<string, GameObject>();
		}
		if (!cachedPrefabs.ContainsKey(_name)) {
			cachedPrefabs.Add(_name, (GameObject) Resources.Load(_name));
		}
		return cachedPrefabs[_name];
	}

	/// <summary>
	/// Converts a world position into the local space of the scroll's parent.
	/// </summary>
	public Vector3 ConvertToScrollPosition(Vector3 pos) {
		return scroll.transform.parent.InverseTransformPoint(pos);
	}

	public Vector3 ConvertToScrollPosition(float x) {
		return ConvertToScrollPosition(new Vector3(x, 0, 0));
	}

	public Transform dropIconParentTr;

	/// <summary>
	/// Any failure here cancels the page and shows a modal; in the tutorial, or when coming from a
	/// story page, it then returns to the top. The rest of this class relies on document,
	/// questExecuteDocument, bundleObjects, textures and the curtain and cut-in animations being
	/// set here.
	/// </summary>
	public override IEnumerator OnPrepare(){
		SetState(State.Prepare);
		SetUserPlayState(UserPlayState.Waiting);
		
		mode = (string)pageMessage.data["mode"];
		
		if (common.IsTutorial()) {
			protectGo.SetActive(true);
		}
		common.TouchDisable();

		// pool
		if (!common.IsTutorial()) {
			if (common.questExecuteDocumentPool != null) {
				if (common.questExecuteDocumentPool.quest == null) {
					common.questExecuteDocumentPool = null;
				}
				if (!pageMessage.data.ContainsKey("id")) {
					common.questExecuteDocumentPool = null;
				}
			}
			if (common.questExecuteDocumentPool != null &&
				common.questExecuteDocumentPool.quest.s("id") == (string)pageMessage.data["id"] &&
				pageMessage.data.ContainsKey("difficulty_id") &&
				common.questExecuteDocumentPool.quest.s("difficulty_id") == (string)pageMessage.data["difficulty_id"])
			{
				questExecuteDocument = common.questExecuteDocumentPool;
			}
		}

		// questExecuteDocument
		if (questExecuteDocument == null) {
			questExecuteDocument = new QuestExecuteDocument();
			questExecuteDocument.Load(pageMessage, dataLocation, false);
			while (!questExecuteDocument.IsPrepared()) { yield return 0; }
			if (!questExecuteDocument.IsRequestSuccess()) {
				common.CancelShowPage();
				common.modal.ShowErrorModal(questExecuteDocument.errorType, delegate {
					if (common.IsTutorial() || common.currentPage is Story) {
						common.InitAndGotoTop();
					}
				});
				yield break;
			}
			if (questExecuteDocument.modalShownByResponse) {
				common.CancelShowPage();
				if (common.IsTutorial() || common.currentPage is Story) {
					common.InitAndGotoTop();
				}
				yield break;
			}
			// The no-AP modal is shown and waited for before the page is cancelled.
			if (questExecuteDocument.has("no_ap")) {
				GameObject _prefab = (GameObject) Resources.Load("Common/PageParts/List/NoApModal");
				GameObject _obj = (GameObject) GameObject.Instantiate(_prefab, new Vector3(0f, 0f, -110.0f), Quaternion.identity);
				var noApModal = _obj.GetComponent<NoApModal>();
				_obj.transform.parent = common.transform.Find("HUD0");
				noApModal.document = questExecuteDocument.doc("no_ap") ;
				noApModal.Show();
				while(!noApModal.isShown){ yield return 0; }
				common.CancelShowPage();
				if (common.IsTutorial() || common.currentPage is Story) {
					common.InitAndGotoTop();
				}
				yield break;
			}
			// The document is pooled only after all checks pass, so a later entry into the same
			// quest can skip the request.
			common.questExecuteDocumentPool = questExecuteDocument;
		}
		document = questExecuteDocument.quest;

		// story
		if (questExecuteDocument.beforeStory != null) {
			string _storyId = questExecuteDocument.beforeStory.storyDocument.s("id");
			if (!StoryReadDocument.HasRead(_storyId)) {
				string _pageMessage = "name=Story&base=Common/Pages/Story&beforeStory=true&autoDestroy=true&interrupt=true&ignoreUpdate=true&withCloseButton=true";
				if (pageMessage.data.ContainsKey("record")) {
					_pageMessage += "&record=true";
				}
				var page = common.ShowPage(_pageMessage, null);
				page.SetCallback("OnStoryEnd", (object _obj) => { questExecuteDocument.beforeStory.FlagRead(); });
				yield break;
			}
		}

		// wave_story
		for (int i = 0; i < document.GetWaveConf().Count; i++) {
			int _waveId = i + 1;
			WaveConf _conf = document.GetWaveConf(_waveId);

			if (_conf.storyId == string.Empty) { continue; }
			if (_conf.storyId == "null") { continue; }
			if (!StoryReadDocument.HasRead(_conf.storyId)) {
				StoryReadDocument _storyReadDocument = new StoryReadDocument();
				//245〜260はローカルから取得
				if(245 <= int.Parse(_conf.storyId) && int.Parse(_conf.storyId) <= 260) {
					_storyReadDocument.Load(new PageMessage("id="+_conf.storyId), Document.DataLocation.Local);
				} else {
					_storyReadDocument.Load(new PageMessage("id="+_conf.storyId));
				}

				waveStory[_waveId] = _storyReadDocument;
			}
		}
		
		// Every requested story must load; a single failure cancels the whole page.
		foreach(KeyValuePair<int, StoryReadDocument> _kvp in waveStory) {
			while(!_kvp.Value.IsPrepared()) { yield return 0; }
			
			// error
			if (!_kvp.Value.IsRequestSuccess()) {
				common.CancelShowPage();
				common.modal.AssetDownloadErrorModal(delegate {
					if (common.IsTutorial() || common.currentPage is Story) {
						common.InitAndGotoTop();
					}
				});
				yield break;
			}
		}
		
		// Help messages queued before this quest are discarded, so UserHelpWait starts with an
		// empty queue.
		common.message.helps.Clear();

		// asset bundles
		SingletonAppMonoBehaviour<AssetResources>.instance.ClearError();
		foreach(string _name in questExecuteDocument.assetNames) {
			Asset _asset = SingletonAppMonoBehaviour<AssetResources>.instance.GetAssetByName(_name);
			if(_asset == null || (_asset.type == "effect" && UserInfo.Instance.QuestEffectCut)) {
				continue;
			}
			
			SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName(_name);
		}
		
		// bgm
		SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName(questExecuteDocument.BgmName(this));

		// Backgroundのassets
		foreach (KeyValuePair<string, Document> _kvp in document.Background()) {
			if (_kvp.Value.has("assets")) {
				bool _shouldLoadBackgroundAssets = true;
				if (_kvp.Value.has("timezones")) {
					_shouldLoadBackgroundAssets = false;
					foreach (JSONObject j in questExecuteDocument.timezoneTableDocument.json.list) {
						if (_kvp.Value.ints("timezones").Contains((int)j.n)) {
							_shouldLoadBackgroundAssets = true;
							break;
						}
					}
				}
				if (_shouldLoadBackgroundAssets) {
					foreach (Document _assetDoc in _kvp.Value.docs("assets")) {
						SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName(_assetDoc.s("asset"));
					}
				}
			}
		}

		// Waits for every bundle load started above, including the BGM and the backgrounds.
		while(!SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone()) { yield return 0; }
		if(SingletonAppMonoBehaviour<AssetResources>.instance.IsError()) {
			common.CancelShowPage();
			common.modal.AssetDownloadErrorModal(delegate {
				if (common.IsTutorial() || common.currentPage is Story) {
					common.InitAndGotoTop();
				}
			});
			yield break;
		}
		
		// bundleObjects, textures作成
		foreach(string _name in questExecuteDocument.assetNames) {
			Asset _asset = SingletonAppMonoBehaviour<AssetResources>.instance.GetAssetByName(_name);
			if (_asset == null) {
				continue;
			}

			switch(_asset.type) {
			case "unit":
			case "monster":
			case "background":
			case "effect":
				if(_asset.type == "effect" && UserInfo.Instance.QuestEffectCut) { break; }
				Dictionary<string, Object> _objects = SingletonAppMonoBehaviour<AssetResources>.instance.GetAllContents(_name);
				if(_objects == null) {
					common.CancelShowPage();
					common.modal.AssetDownloadErrorModal(delegate {
						if (common.IsTutorial() || common.currentPage is Story) {
							common.InitAndGotoTop();
						}
					});
					yield break;
				}
				bundleObjects.Add(_name, _objects);
				break;
			case "unit_btn":
			case "unit_large":
			case "monster_btn":
			case "monster_large_ns":
			case "common":
				if (_asset.name != "common/ssshader") {
					textures.Add(_name, SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture>(_name));
				}
				break;
			}
			yield return 0;
		}

		// Characters, monsters and the flag are parented under this transform.
		L7Tr = transform.Find("Scroll/L7_Line1");


		// curtain
		string _path = "Common/SWF/SWFQuestCurtain";
		float _z = common.transform.Find("HUD4").position.z;
		swfQuestCurtain = (SWFQuestCurtain)common.CreateSWF(_path, this, _z);
		StartCoroutine(swfQuestCurtain.Prepare(this));

		// cutin
		_path = "Common/SWF/SWFQuestCutin";
		_z = transform.Find("L5").position.z;
		swfQuestCutin = (SWFQuestCutin)common.CreateSWF(_path, this, _z);
		StartCoroutine(swfQuestCutin.Prepare(this));
		

		// difficulty label
		UILabel _label = transform.Find("L6/TitleBar/DifficultyLabel").GetComponent<UILabel>();
		_label.text = document.s("difficulty_option_name") + document.s("difficulty_name");

		//--------------------------------
		// material
		//--------------------------------
		damageLabelPrefab = (GameObject) Resources.Load("Quest/DamageLabel");

		// ユニット
		Dictionary<int,float> _unitNumReachMap = new Dictionary<int,float>();
		int _num = 0;
		
		// The panel index is also the unit slot key; a panel whose slot has no document is not
		// initialized.
		foreach(UnitControllerPanel _unitControllerPanel in unitControllerPanel) {
			Document _unitDocument = null;
			if(questExecuteDocument.unitDocuments.ContainsKey(_num)) {
				_unitDocument = questExecuteDocument.unitDocuments[_num];
			}
			
			if(_unitDocument != null) {
				_unitControllerPanel.InitPanel(this, _unitDocument, _num);
				SeedControllerPanel _seedControllerPanel = _unitControllerPanel.seedControllerPanel;
				_seedControllerPanel.InitPanel(this, _unitDocument, _num);
				_seedControllerPanel.unitControllerPanel = _unitControllerPanel;
				_unitNumReachMap.Add(_num, _unitDocument.f("reach"));
			}
			
			_num++;
		}
		
		timeLabel.pivot = UIWidget.Pivot.TopRight;
		timeLabel.transform.localPosition = new Vector3(221, -22, -1);
		
		powerupButton.SetDocument(questExecuteDocument.mainCharacterDocument);
		
		seedIconTarget.InitPanel(isGuildBattle);
		skillIconTarget.InitPanel(isGuildBattle);
		evoSeedIconTarget.InitPanel(isGuildBattle);

		// MenuPopup 要素の初期化
		menuPopupButton.quest = this;
		menuPopup.quest = this;
		menuPopup.SetDocument(questExecuteDocument.quest);

		// curtain を開く
		while(!swfQuestCurtain.loaded) { yield return 0; }
		
		// 背景を更新
		background.timezoneId = questExecuteDocument.GetTimezone(1);
		background.Init();
		
		// フラグ
		SetFlag(document.GetWaveConf(1).length);
		
		
		// ページ遷移
		nextPageMessage = questExecuteDocument.s("next_page_message");
		
		// レイドヘルプモーダル
		raidHelpModal = transform.Find("HUD0/RaidHelpModal").GetComponent<RaidHelpModal>();
		
		// A seed attack rate of exactly 0 swaps the seed toggle for its disabled version.
		if (document.f("seed_atack_rate", 1.0f) == 0.0f) {
			transform.Find("L4/UnitSeedRadioButton").gameObject.SetActive(false);
			transform.Find("L4/UnitSeedRadioButtonDisable").gameObject.SetActive(true);
		}

		if (common.IsTutorial()) {
			tutorialQuest = gameObject.AddComponent<TutorialQuest>();
			tutorialQuest.quest = this;
			StartCoroutine(tutorialQuest.OnPrepare());
		}
		
		while(!swfQuestCutin.loaded) { yield return 0; }
		swfQuestCutin.gameObject.SetActive(false);

		// AP use must be confirmed by the server before the curtain closes on wave 1.
		yield return StartCoroutine(SyncApUseToServer());
		yield return StartCoroutine(swfQuestCurtain.Close(1, background.timezoneId, true));
	}

	/// <summary>
	/// Creates the flag once from the flag texture, at half the texture's size, then moves it to x.
	/// The y is a quarter of the texture height plus 47.75 (72.75 for a 100-pixel texture); it is
	/// turned into world space under L7Tr before the world x is overwritten with _x.
	/// </summary>
	private void SetFlag(float _x) {
		if(flag == null) {
			GameObject _prefab = (GameObject) Resources.Load("Quest/Flag");
			flag = (GameObject) GameObject.Instantiate(_prefab, new Vector3(_x, 0, L7Tr.position.z), Quaternion.identity);
			flag.transform.parent = L7Tr;
			string _textureName = questExecuteDocument.s("flag_image_name", "common/flag");
			// textures must hold the flag image loaded in OnPrepare; a missing name throws here.
			Texture _texture = textures[_textureName];
			flag.GetComponent<UITexture>().mainTexture = _texture;
			flag.transform.localScale = new Vector3(_texture.width / 2, _texture.height / 2, 1);
		}
		float _y = flag.GetComponent<UITexture>().mainTexture.height / 4 + 47.75f;
		Vector3 localPosition = flag.transform.parent.TransformPoint(0, _y, CalcZFromFootY(60));
		localPosition.x = _x;
		flag.transform.position = localPosition;
	}
	
	/// <summary>
	/// Runs its setup only on the first show and relies on the curtain and execute data from
	/// OnPrepare; questSec restarts at the end.
	/// </summary>
	public override IEnumerator OnShow(){
		if (firstTimeShow) {
			if (PlayerPrefs.GetInt("Lobi_Enabled", 0) == 1) {
				yield return StartCoroutine(SingletonAppMonoBehaviour<Common>.instance.LobiStartRec());
				SingletonAppMonoBehaviour<Common>.instance.loading.TipsHide();
			}
			
			// In the tutorial and while recording, the attribute description and its arrow move up
			// by 35.
			if (common.IsTutorial() || common.IsRecording) {
				attrDescriptionSprite.transform.localPosition += new Vector3(0, 35, 0);
				attrDescriptionSprite.transform.parent.Find("AttrArrowSprite").localPosition += new Vector3(0, 35, 0);
			}
			if (common.IsRecording) {
				common.message.UpdateRecordModeDisplay();
			}

			yield return StartCoroutine(swfQuestCurtain.WaitTipsAndClose());

			if(storyViewer != null) {
				yield return StartCoroutine(storyViewer.WaitAndTerminate());
			}
			
			if(document.s("weather") != string.Empty) {
				GameObject _prefab = (GameObject) Resources.Load(document.s("weather"));
				GameObject _obj = (GameObject) GameObject.Instantiate(_prefab);
				_obj.transform.parent = this.transform;
			}
			
			// キャラクターだけ先に設定
			SetMainCharacter(questExecuteDocument.mainCharacterDocument);
			
			// 初期配置
			fieldMap.SetQuest(this);
			
			questSec = 0.0f;
		}
	}
	
	/// <summary>
	/// The first wave runs to completion before helpers may join: the tutorial takes over, or
	/// UserHelpWait starts polling for help requests. StartWave and UserHelpWait are started by
	/// name, so they can also be stopped by name.
	/// </summary>
	public override IEnumerator OnLoad(){
		yield return StartCoroutine("StartWave", true);
		if (common.IsTutorial()){
			StartCoroutine(tutorialQuest.OnShow());
		}else{
			StartCoroutine("UserHelpWait");
		}
	}
	
	
	/// <summary>
	/// Every half second, takes at most one queued help message and waits until that helper is
	/// added before looking again. It runs until the page goes away, and exits at once when quest
	/// help is off.
	/// </summary>
	public IEnumerator UserHelpWait(){
		if(!UserInfo.Instance.QuestUserHelpEnable) { yield break; }
		while(true) {
			yield return new WaitForSeconds(0.5f);
			if (0 < common.message.helps.Count) {
				HelpMessage _row = common.message.helps.Dequeue();
				yield return StartCoroutine(PrepareAndAddUnit(_row.userName, _row.document));
			}
		}
	}
	
	/// <summary>
	/// Loads, one at a time, any of the unit's model, attack effect and target effect bundles not
	/// yet in bundleObjects, then spawns the unit. Names that are empty, unknown to AssetResources
	/// or cut effects are skipped. Only unit and effect bundles are stored, and a bundle with no
	/// contents ends the coroutine with no unit.
	/// </summary>
	public IEnumerator PrepareAndAddUnit(string _helpName, Document _unitDocument) {
		string[] _names = new string[] { _unitDocument.s("asset_name"), _unitDocument.s("attack_effect"), _unitDocument.s("target_effect") };
		bool _hasError = false;
		foreach(string _name in _names) {
			if (_name != string.Empty && !bundleObjects.ContainsKey(_name)) {
				
				Asset _asset = SingletonAppMonoBehaviour<AssetResources>.instance.GetAssetByName(_name);
				
				if(_asset == null || (_asset.type == "effect" && UserInfo.Instance.QuestEffectCut)) { continue; }
				
				SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName(_name);
				while(!SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone(_name)) {
					yield return new WaitForSeconds(PIECE_SORT_INTERVAL);
				}
				
				switch(_asset.type) {
				case "unit":
				case "effect":
					Dictionary<string, Object> _objects = SingletonAppMonoBehaviour<AssetResources>.instance.GetAllContents(_name);
					if(_objects == null) {
						_hasError = true;
					} else {
						if(!bundleObjects.ContainsKey(_name)) {
							bundleObjects.Add(_name, _objects);
						}
					}
					break;
				}
				
				yield return new WaitForSeconds(PIECE_SORT_INTERVAL);
			}
			if(_hasError) { yield break; }
		}

		// Errors from AddUnit are logged and the helper is not shown. The name label reads like
		// "Name(Lv.12)".
		if(!_hasError) {
			try {
				Unit _helpUnit = AddUnit(_unitDocument);
				_helpUnit.helpUserName(string.Format("{0}(Lv.{1})", _helpName , _unitDocument.i("level")), _unitDocument.s("text_color"));
			}
			catch (System.Exception e) {
				Debug.LogWarning("PrepareAndAddUnit Exception : \n" + e.Message + ":\n" + e.ToString());
			}
		}
	}

	/// <summary>
	/// Does nothing unless both State and UserPlayState are Playing. Each frame handles, in order:
	/// the time limit, slip damage, the clocks, sorting, the seed panels, then the main character's
	/// defeat.
	/// </summary>
	public virtual void Update()
	{
		if (!IsPlaying()) { return; }
		if (!IsUserPlayPlaying()) { return; }
		
		// Loses once waveSecForTimeLimit passes time_limit; a limit of 60 loses on the first frame
		// after 60 seconds.
		if (CurrentWaveConf.Has("time_limit") && 0 > (CurrentWaveConf.timeLimit - waveSecForTimeLimit)) {
			isTimeup = true;
			Lose();
			return;
		}

		// Slip damage: when the countdown falls below zero, each targetable unit takes dotDamage
		// plus dotIncrease per rounded wave second, e.g. 10 + 2 × round(4.6) = 20. The overshoot
		// carries into the next interval: 3 + (-0.02) = 2.98.
		if (CurrentWaveConf.Has("dot_damage") && CurrentWaveConf.Has("dot_interval_sec")) {
			DotTime -= Time.deltaTime;
			if (DotTime < 0.0f) {
				int _dotDamage = CurrentWaveConf.dotDamage + (CurrentWaveConf.dotIncrease * Mathf.RoundToInt(waveSec));
				foreach (Unit _unit in units) {
					if (_unit.IsTargetable()) {
						_unit.Damaged(_dotDamage);
					}
				}
				DotTime = CurrentWaveConf.dotIntervalSec + DotTime;
			}
		}

		UpdateTimeLabel();
		waveSec += Time.deltaTime;
		waveSecForTimeLimit += Time.deltaTime;
		questSec += Time.deltaTime;
		SortPieces();
		UpdateSeedControllerPanel();
		if (mainCharacter.loseAlready) {
			Lose();
			return;
		}
		
	}
	
	void UpdateSeedControllerPanel() {
		foreach (SeedControllerPanel _panel in seedControllerPanel) {
			_panel.updateCallbackSec();
		}
	}
	
	/// <summary>
	/// Every 0.1 s, checks whether waveSec has reached the ms of the entry at currentAppearIndex,
	/// and handles at most one entry per tick. An entry with type is a special event, one with
	/// current_hp is a restored monster, and any other is a new monster whose hp is written back as
	/// current_hp. It ends after the last consecutive index; while the current index is missing, it
	/// keeps polling until stopped.
	/// </summary>
	IEnumerator WatchAppearTable(){
		if (common.IsTutorial()) {
			yield break;
		}
		int _nextMs = 0;
		if(waveAppearTable.ContainsKey(currentAppearIndex)) {
			_nextMs = waveAppearTable[currentAppearIndex].i("ms");
		}
		
		Monster _monster = null;
		
		while(true) {
			yield return new WaitForSeconds(PIECE_SORT_INTERVAL);
			
			if(!waveAppearTable.ContainsKey(currentAppearIndex)) { continue; }
			if((int)(waveSec * 1000) < _nextMs) { continue; }
			if(waveAppearTable[currentAppearIndex].has("type")) {
				string _type = waveAppearTable[currentAppearIndex].s("type");
				
				switch(_type) {
				case "unit_appear":
					Document _unitDocument = waveAppearTable[currentAppearIndex].doc("unit");
					// Story helpers join only when the user enables story help or the unit carries
					// wave lose points.
					if(UserInfo.Instance.StoryHelpEnable || 0 < _unitDocument.f("wave_lose_pt")) {
						_unitDocument.AddField("is_story", true);
						StartCoroutine(PrepareAndAddUnit(_unitDocument.s("main_name"), _unitDocument));
					}
					break;
				// Pauses the battle for the boss animation: frame 7 plays the sound, and frame 47
				// resumes unless a cut-in is running.
				case "boss_appear":
					Pause();
					
					SWFBasic _bossSWF = common.ShowSWF(transform, "uniSWF/SWF/bossAppear.swf", "root", 48);
					_bossSWF.AddFrameScript(7, () => {
						common.audioManager.PlaySE("sound/S-46");
					});
					_bossSWF.AddFrameScript(47, () => {
						if (!swfQuestCutin.IsCalling()) {
							Resume();
						}
					});
					Vector3 _bossSWFPosition = _bossSWF.transform.localPosition;
					_bossSWFPosition.x = -286;
					_bossSWF.transform.localPosition = _bossSWFPosition;
					break;
				}
			}else if (waveAppearTable[currentAppearIndex].has("current_hp")) {
				int _hp = waveAppearTable[currentAppearIndex].i("current_hp");
				// Restored entries with no hp left are skipped, but the index still advances.
				if (0 < _hp) {
					_monster = AddMonster(waveAppearTable[currentAppearIndex]);
					_monster.appearsIndex = currentAppearIndex;
					_monster.hp = (EncryptInt)_hp;
					_monster.SetQuestWaveAppearMonsterHp();
					if (_monster.showLifeBar && _monster.lifeBar != null) {
						_monster.lifeBar.UpdateDisplay();
					}

					// weak_rate also adds an attack-down icon to the restored monster.
					if (waveAppearTable[currentAppearIndex].has("weak_rate")) {
						_monster.weakRate = waveAppearTable[currentAppearIndex].f("weak_rate");
						_monster.AddPieceIcon("icon-atkdown", 0, false);
					}
				}
			}else {
				_monster = AddMonster(waveAppearTable[currentAppearIndex]);
				_monster.appearsIndex = currentAppearIndex;
				// Recording the starting hp in the entry makes a later continue take the
				// current_hp branch.
				waveAppearTable[currentAppearIndex].AddField("current_hp", (int)_monster.hp);
				_monster.SetQuestWaveAppearMonsterHp();
			}
			
			currentAppearIndex++;
			if(waveAppearTable.ContainsKey(currentAppearIndex)) {
				_nextMs = waveAppearTable[currentAppearIndex].i("ms");
			}else {
				yield break;
			}
		}
	}
	
	/// <summary>
	/// Spawns battle bosses in list order. After each spawn, it skips the following bosses whose
	/// current_hp is 0 or less (absent counts as 1), keeps the largest interval_sec among them, and
	/// schedules the next boss at waveSec plus that interval: a boss spawned at 5 s with interval
	/// 10 makes the next appear at 15000 ms. Starting _nextMs at the current time makes the first
	/// boss appear on the first tick.
	/// </summary>
	IEnumerator WatchBattleBossAppearTable(){
		if (common.IsTutorial()) {
			yield break;
		}
		
		int _nextMs = (int)(waveSec * 1000);
		
		Monster _monster = null;
		
		while(true) {
			yield return new WaitForSeconds(PIECE_SORT_INTERVAL);
			
			if ((int)(waveSec * 1000) < _nextMs) {
				continue;
			}
			
			if (battleBossDocuments.Count <= currentBattleBossAppearIndex) {
				yield break;
			}
			
			Document _bossDocument = battleBossDocuments[currentBattleBossAppearIndex];
			
			bool _appeared = false;
		
			if (_bossDocument.has("current_hp")) {
				int _hp = _bossDocument.i("current_hp");
				if (0 < _hp) {
					_monster = AddMonster(_bossDocument);
					_monster.appearsIndex = currentBattleBossAppearIndex;
					_monster.isBattleBoss = true;
					_monster.hp = (EncryptInt)_hp;
					_monster.SetQuestWaveAppearMonsterHp();
					if (_monster.showLifeBar && _monster.lifeBar != null) {
						_monster.lifeBar.UpdateDisplay();
					}
					_appeared = true;

					if (_bossDocument.has("weak_rate")) {
						_monster.weakRate = _bossDocument.f("weak_rate");
						_monster.AddPieceIcon("icon-atkdown", 0, false);
					}
				}
			}else {
				_monster = AddMonster(_bossDocument);
				_monster.appearsIndex = currentBattleBossAppearIndex;
				_monster.isBattleBoss = true;
				_bossDocument.AddField("current_hp", (int)_monster.hp);
				_monster.SetQuestWaveAppearMonsterHp();
				_appeared = true;
			}

			float intervalSec = _bossDocument.f("interval_sec");
			while (true) {
				currentBattleBossAppearIndex++;
				if (battleBossDocuments.Count <= currentBattleBossAppearIndex) {
					yield break;
				}

				Document _document = battleBossDocuments[currentBattleBossAppearIndex];
				if (0 < _document.i("current_hp", 1)) {
					break;
				}
				intervalSec = Mathf.Max(_document.f("interval_sec"), intervalSec);
			}
			
			// A skipped entry leaves _nextMs unchanged, so the next boss is checked on the next
			// tick.
			if (_appeared) {
				_nextMs = (int)((waveSec + intervalSec) * 1000);
			}
		}
	}

	/// <summary>
	/// Does nothing while another battle boss lives. When bosses remain, it restarts the watcher,
	/// which spawns the next one almost at once because the restart resets the schedule to now;
	/// otherwise it clears the wave.
	/// </summary>
	public void OnBattleBossDead() {
		foreach (Monster _monster in monsters) {
			if (_monster.isBattleBoss && !_monster.act.isAlreadyDead()) {
				return;
			}
		}

		if (currentBattleBossAppearIndex < battleBossDocuments.Count) {
			StopCoroutine("WatchBattleBossAppearTable");
			StartCoroutine("WatchBattleBossAppearTable");
			return;
		}

		Clear();
	}

	/// <summary>
	/// Clear may be reached more than once, but ClearAnimation's latch runs the ending only once.
	/// </summary>
	public void AddWaveClearPt(float _val) {
		waveClearPt += _val;
		if (100.0f <= waveClearPt) {
			Clear();
		}
	}
	
	public void AddWaveLosePt(float _val) {
		waveLosePt += _val;
		if (100.0f <= waveLosePt) {
			Lose();
		}
	}

	/// <summary>
	/// Adds the wave's help-table units in index order, waiting for each to finish loading. _nextMs
	/// starts at 0, so entry 0 is taken on the first tick; later entries wait for their own ms.
	/// Skipped in the tutorial and when unit help is off.
	/// </summary>
	IEnumerator WatchHelpTable(){
		if (common.IsTutorial()) {
			yield break;
		}

		if(!UserInfo.Instance.QuestUnitHelpEnable) { yield break; }
		
		int _nextMs = 0;

		while(true) {
			yield return new WaitForSeconds(PIECE_SORT_INTERVAL);
			
			if(!waveHelpTable.ContainsKey(currentHelpIndex)) { continue; }
			if((int)(waveSec * 1000) < _nextMs) { continue; }
			
			Document _unitDocument = waveHelpTable[currentHelpIndex];
			yield return StartCoroutine(PrepareAndAddUnit(_unitDocument.s("main_name"), _unitDocument));
			
			currentHelpIndex++;
			if(waveHelpTable.ContainsKey(currentHelpIndex)) {
				_nextMs = waveHelpTable[currentHelpIndex].i("ms");
			}else {
				yield break;
			}
		}
	}
	
	// 頻繁に並び替えると処理が重くなるので間隔を作る
	public void SortPieces() {
		if(nextSortSec < waveSec) {
			nextSortSec = waveSec + PIECE_SORT_INTERVAL;
			
			units.Sort(delegate(Unit a, Unit b) {
				return (int)(b.Range.frontX - a.Range.frontX);
			});
			
			monsters.Sort(delegate(Monster a, Monster b) {
				return (int)(a.Range.frontX - b.Range.frontX);
			});
		}
	}
	
	/// <summary>
	/// Maps foot height to depth as (footY + 10) / 60 × 10, so footY 50 gives 10 and footY -10
	/// gives 0. The random 0.001 to 0.002 keeps pieces on the same row from sharing exactly one z.
	/// </summary>
	public static float CalcZFromFootY(float _footY, bool _withRandom = true) {
		_footY += 10.0f;
		
		if(_withRandom) {
			return ((_footY / 60.0f) * 10.0f) + UnityEngine.Random.Range(0.001f, 0.002f);
		} else {
			return ((_footY / 60.0f) * 10.0f);
		}
	}
	
	/// <summary>
	/// Builds the same two-level object as AddUnit and AddMonster: a base with a UIPanel under L7Tr
	/// that holds the position, and a piece at quarter scale that holds the SSHelper animation and
	/// the component. Requires the unit bundle loaded in OnPrepare. Depth comes from the foot
	/// offset 10: (20 / 60) × 10 ≈ 3.33, plus jitter.
	/// </summary>
	public void SetMainCharacter(Document mainCharacterDocument){
		int _id = mainCharacterDocument.i("id");
		string _reqKey = "unit/unit_" + _id;
		string _resKey = "unit_" + _id;
		GameObject _resObject = (GameObject) bundleObjects[_reqKey][_resKey];
		
		float _offsetY = 10; // 足元をオフセット
		float _footY = 50.0f + _offsetY; // 足元
		float _z = CalcZFromFootY(_offsetY);
		Vector3 _position = L7Tr.TransformPoint(0, _footY, _z);
		_position.x = MAIN_CHARACTER_START_X;
		
		GameObject _baseGameObject = new GameObject();
		Transform _baseTr = _baseGameObject.transform;
		_baseTr.parent = L7Tr;
		_baseTr.localScale = new Vector3(1, 1, 1);
		_baseTr.position = _position;
		_baseTr.name = _resObject.name;

		GameObject _pieceGameObject = new GameObject();
		_pieceGameObject.transform.parent = _baseTr;
		_pieceGameObject.transform.localPosition = new Vector3(0, 0, UnityEngine.Random.Range(0.0f, 0.05f));
		_pieceGameObject.transform.localScale = new Vector3(0.25f, 0.25f, 1.0f);
		_pieceGameObject.name = _resObject.name;

		_baseGameObject.AddComponent<UIPanel>();

		SSHelper _ssHelper = SSHelper.InitAssetBundle(_resObject, _pieceGameObject.transform);
		_ssHelper.gameObject.SetActive(true);
		_ssHelper.assetKey = _reqKey;
		
		mainCharacter = _pieceGameObject.AddComponent<MainCharacter>();
		mainCharacter.quest = this;
		mainCharacter.baseTr = _baseTr;
		mainCharacter.ssHelper = _ssHelper;
		mainCharacter.offsetY = 15f;
		mainCharacter.SetDocument(mainCharacterDocument);
		
		// A second animation from Resources is added on the base, just in front of the character.
		_resObject = (GameObject)Resources.Load("SS/effect_syujinko/Prefab/effect_syujinko");

		_ssHelper = SSHelper.InitAssetBundle(_resObject, _baseTr);
		_z = mainCharacter.transform.localPosition.z + UnityEngine.Random.Range(0.001f, 0.002f);
		_ssHelper.transform.localPosition = new Vector3(-5, 20, _z);
		_ssHelper.transform.localScale = new Vector3(0.35f, 0.35f, 1);
		
		fieldMap.AddMainCharacterPosition(mainCharacter);
	}
	
	/// <summary>
	/// Spawns one monster from an appear or boss entry. params are merged into a clone, so the
	/// shared monster document stays unchanged. Size is the entry's scale times base_scale, and
	/// offset_y_base scales with it: scale 1.2 and base 0.5 give 0.6 and an offset of 0.6 ×
	/// offset_y_base. Without footY, the row is random between -10 and 40.
	/// </summary>
	public Monster AddMonster(Document _monsterParamDocument){
		int _id = _monsterParamDocument.i("id");
		string _reqKey = "monster/monster_" + _id;
		string _resKey = "monster_" + _id;
		GameObject _resObject = (GameObject) bundleObjects[_reqKey][_resKey];
		
		Document _monsterDocument = questExecuteDocument.monsterDocuments[_id];
		if (_monsterParamDocument.has("params")) {
			_monsterDocument = _monsterDocument.Clone().Merge(_monsterParamDocument.doc("params"));
		}
		
		float _baseScale = _monsterDocument.f("base_scale", 1f);
		float _scale = _monsterParamDocument.f("scale");
		bool _showLifeBar = _monsterParamDocument.b("gauge");
		
		float _resultScale = _scale * _baseScale;
		float _offsetYBase = _monsterDocument.f("offset_y_base");
		float _offsetY = _offsetYBase * _resultScale;
		
		float _footY;
		if(_monsterParamDocument.has("footY")) {
			_footY = _monsterParamDocument.f("footY");
		}else {
			_footY = UnityEngine.Random.Range(-10f, 40f);
		}
		
		float _z = CalcZFromFootY(_footY);
		Vector3 _position = L7Tr.TransformPoint(0, _footY + _offsetY, _z);
		_position.x = MONSTER_START_X + _monsterDocument.f("front_offset_x_base");
		
		GameObject _baseGameObject = new GameObject();
		Transform _baseTr = _baseGameObject.transform;
		_baseTr.parent = L7Tr;
		_baseTr.localScale = new Vector3(1, 1, 1);
		_baseTr.position = _position;
		_baseTr.name = _resObject.name;

		GameObject _pieceGameObject = new GameObject();
		_pieceGameObject.transform.parent = _baseTr;
		_pieceGameObject.transform.localPosition = new Vector3(0, 0, UnityEngine.Random.Range(0.0f, 0.05f));
		_pieceGameObject.transform.localScale = new Vector3(0.25f, 0.25f, 1.0f) * _resultScale;
		_pieceGameObject.name = _resObject.name;

		_baseGameObject.AddComponent<UIPanel>();

		SSHelper _ssHelper = SSHelper.InitAssetBundle(_resObject, _pieceGameObject.transform);
		_ssHelper.gameObject.SetActive(true);
		
		Monster _monster = _pieceGameObject.AddComponent<Monster>();
		_monster.scale = _scale;
		_monster.offsetY = _offsetY;
		_monster.footY = _footY;
		_monster.quest = this;
		_monster.baseTr = _baseTr;
		_monster.ssHelper = _ssHelper;
		_ssHelper.hFlip = true;
		_ssHelper.assetKey = _reqKey;
		_monster.showLifeBar = _showLifeBar;
		_monster.PowerUpRate = _monsterParamDocument.f("powerup_rate", 1f);
		_monster.SetDocument(_monsterDocument);
		_monster.rewards = _monsterParamDocument.docs("rewards");
		_monster.calcDamageKey = _monsterParamDocument.s("calc_damage_key");
		_monster.waveClearPt = _monsterParamDocument.f("wave_clear_pt");
		_monster.escape = _monsterParamDocument.b("escape");

		// These thresholds read the entry's scale alone, not base_scale. Up to 1.55 adds nothing;
		// up to 1.7 adds a Big icon; above that adds TooBig, so 1.6 gives Big. Both larger cases
		// make the main character and every unit show a surprised icon.
		if (_scale <= 1.35f) {
			
		}
		else if (_scale <= 1.55f) {
			
		}
		else if (_scale <= 1.7f) {
			string _path = "Common/SWF/SWFQuestMonsterIcon";
			SWFQuestMonsterIcon _swf = (SWFQuestMonsterIcon)common.CreateSWF(_path, _monster.baseTr);
			_swf.type = SWFQuestMonsterIcon.Type.Big;
			mainCharacter.ShowSurprizedIcon();
			foreach(Unit _unit in units)
			{
				_unit.ShowSurprizedIcon();
			}
		}
		else {
			string _path = "Common/SWF/SWFQuestMonsterIcon";
			SWFQuestMonsterIcon _swf = (SWFQuestMonsterIcon)common.CreateSWF(_path, _monster.baseTr);
			_swf.type = SWFQuestMonsterIcon.Type.TooBig;
			mainCharacter.ShowSurprizedIcon();
			foreach(Unit _unit in units)
			{
				_unit.ShowSurprizedIcon();
			}
		}
		
		monsters.Add(_monster);
		if(!monsterMap.ContainsKey(_id)) {
			monsterMap.Add(_id, _monster);
		}
		
		fieldMap.AddMonsterPosition(_monster);
		
		return _monster;
	}
	
	private IEnumerator OneFrame(System.Action callback) {
		yield return null;
		callback();
	}

	/// <summary>
	/// Returns the existing unit when the uuid already belongs to a non-help unit, or when a story
	/// unit with this id is alive, so repeated calls do not duplicate. Otherwise it spawns at the
	/// main character's spawnPointX, on row footY taken from the document or from slot _num. It
	/// then registers the unit in units, in unitMap if it is not a helper, in the story maps, and
	/// in fieldMap.
	/// </summary>
	public Unit AddUnit(Document unitDocument, int _num = -1, UnitControllerPanel _unitControllerPanel = null) {
		int _id = unitDocument.i("id");
		string _reqKey = "unit/unit_" + _id;
		string _resKey = "unit_" + _id;
		
		string _uuid = unitDocument.s("uuid");

		// already member not help
		if (unitMap.ContainsKey(_uuid)) {
			return unitMap[_uuid];
		}
		// already add story unit
		if (unitDocument.b("is_story", false) && liveStoryUnitMap.ContainsKey(_id)) {
			return liveStoryUnitMap[_id];
		}

		GameObject _resObject = (GameObject) bundleObjects[_reqKey][_resKey];

		float _offsetYBase = unitDocument.f("offset_y_base");
		float _offsetY = _offsetYBase;
		float _footY;
		if(unitDocument.has("footY")) {
			_footY = unitDocument.f("footY");
		} else {
			_footY = GetUnitFootYByNum(_num);
		}
		
		float _z = CalcZFromFootY(_footY);
		Vector3 _position = L7Tr.TransformPoint(0, _footY + _offsetY, _z);
		_position.x = mainCharacter.spawnPointX;
		
		GameObject _baseGameObject = new GameObject();
		Transform _baseTr = _baseGameObject.transform;
		_baseTr.parent = L7Tr;
		_baseTr.localScale = new Vector3(1, 1, 1);
		_baseTr.position = _position;
		_baseTr.name = _resObject.name;
		
		GameObject _pieceGameObject = new GameObject();
		_pieceGameObject.transform.parent = _baseTr;
		_pieceGameObject.transform.localPosition = new Vector3(0, 0, UnityEngine.Random.Range(0.0f, 0.05f));
		_pieceGameObject.transform.localScale = new Vector3(0.25f, 0.25f, 1.0f);
		_pieceGameObject.name = _resObject.name;

		_baseGameObject.AddComponent<UIPanel>();

		SSHelper _ssHelper = SSHelper.InitAssetBundle(_resObject, _pieceGameObject.transform);
		_ssHelper.gameObject.SetActive(true);
		_ssHelper.assetKey = _reqKey;
		
		Unit _unit = _pieceGameObject.AddComponent<Unit>();
		_unit.unitControllerPanel = _unitControllerPanel;
		_unit.quest = this;
		_unit.baseTr = _baseTr;
		_unit.ssHelper = _ssHelper;
		_unit.offsetY = _offsetY;
		_unit.showLifeBar = unitDocument.b("has_gauge");

		_unit.SetDocument(unitDocument);

		// Level is initial_level, multiplied by battle_rank_help_level_rate when that is present;
		// without initial_level the base is 1.
		int _level = 1;
		if (unitDocument.has("initial_level")) {
			_level = unitDocument.i("initial_level");
			if (questExecuteDocument.has("battle_rank_help_level_rate")) {
				_level *= questExecuteDocument.i("battle_rank_help_level_rate");
			}
		}

		// At most one guts bonus applies, tried from the largest: guts_rate_4 0.1 and guts_rate_3
		// 0.3 give +3 with 10% chance and +2 with 0.9 × 0.3 = 27%.
		float _guts4 = unitDocument.f("guts_rate_4");
		float _guts3 = unitDocument.f("guts_rate_3");
		float _guts2 = unitDocument.f("guts_rate_2");
		if (_guts4 > 0 && UnityEngine.Random.Range(0.0f, 1.0f) <= _guts4) {
			_level += 3;
		}
		else if (_guts3 > 0 && UnityEngine.Random.Range(0.0f, 1.0f) <= _guts3) {
			_level += 2;
		}
		else if (_guts2 > 0 && UnityEngine.Random.Range(0.0f, 1.0f) <= _guts2) {
			_level += 1;
		}
		_unit.SetLevel(_level);
		
		// Helpers stay without limit, for help_time seconds, or for help_base_sec (default 25)
		// plus level × help_sec_level_rate (default 0.1), so level 20 gives 27 s. The level is
		// read from the unit's document, not from the boosted _level.
		if (_unit.IsHelp()) {
			if (unitDocument.has("no_limit")) {
				_unit.helpLimit = false;
			} else if (unitDocument.has("help_time")) {
				_unit.helpAvailableTime = unitDocument.d("help_time");
			} else if (document.has("help_sec_level_rate")) {
				_unit.helpAvailableTime = document.d("help_base_sec", 25) + _unit.document.i("level", 1) * document.d("help_sec_level_rate", 0.1);
			}
		}

		units.Add(_unit);
		if (!_unit.IsHelp()) {
			unitMap.Add(_uuid, _unit);
		}
		if (_unit.IsStory() && !liveStoryUnitMap.ContainsKey(_id)) {
			liveStoryUnitMap.Add(_id, _unit);
			if (!allStoryUnitMap.ContainsKey(_id)) {
				allStoryUnitMap.Add(_id, unitDocument);
			}
		}
		fieldMap.AddUnitPosition(_unit, _unit.IsHelp());
		return _unit;
	}
	
	/// <summary>
	/// Slot n sits at n × 15 - 10, so slots 0, 1 and 2 get -10, 5 and 20; a negative slot, the
	/// default, picks a random row from -10 to 50.
	/// </summary>
	public float GetUnitFootYByNum(int _num) {
		if(0 > _num) {
			return UnityEngine.Random.Range(-10f, 50f);
		}else {
			return (_num * 15 - 10);
		}
	}
	
	/// <summary>
	/// Stops the three spawn watchers by name before ClearAnimation, so nothing spawns during the
	/// clear sequence.
	/// </summary>
	public void Clear(){
		StopCoroutine("WatchAppearTable");
		StopCoroutine("WatchBattleBossAppearTable");
		StopCoroutine("WatchHelpTable");
		
		StartCoroutine("ClearAnimation");
	}
	
	/// <summary>
	/// Shows the wave's prefetched story, if there is one, as an overlay with the battle paused,
	/// then marks it read and resumes.
	/// </summary>
	IEnumerator NaviStoryHelp() {
		if(waveStory.ContainsKey((int)currentWaveId)) {
			while(!waveStory[(int)currentWaveId].IsPrepared()) { yield return new WaitForSeconds(PIECE_SORT_INTERVAL); }
			Pause();
			storyViewer = common.CreateStoryViewer(null, true);
			storyViewer.SetAsOverlay();
			storyViewer.Prepare(waveStory[(int)currentWaveId]);
			yield return StartCoroutine(storyViewer.WaitForPrepared());
			storyViewer.ShowByManual();
			yield return StartCoroutine(storyViewer.WaitAndTerminate());
			storyViewer.storyReadDocument.FlagRead();
			Resume();
		}
	}
	
	/// <summary>
	/// Last stage of the clear path. It shows the unread after-story, then the result modals once
	/// per quest, then the raid appearance if the result holds one, and ends in GoNextPage. Modal
	/// callbacks clear local flags that the loops poll every 0.1 s.
	/// </summary>
	IEnumerator AfterStory() {
		bool _storyShow = false;
		PageBase _page = null;
		if (questExecuteDocument.afterStory != null) {
			string _storyId = questExecuteDocument.afterStory.storyDocument.s("id");
			if (StoryReadDocument.HasRead(_storyId)) {
			} else {
				_storyShow = true;
				questExecuteDocument.afterStory.FlagRead();

				_page = common.ShowPage("name=Story&base=Common/Pages/Story&method=Stack&afterStory=true&ignoreUpdate=true&withCloseButton=true", null);
				_page.SetCallback("OnStoryEnd", (object _obj) => { _storyShow = false; });
			}
		}

		while(_storyShow) { yield return new WaitForSeconds(PIECE_SORT_INTERVAL); }

		// At most one of these is raised, in this order of priority: the URL-scheme modal, the
		// progress reward modal, the review request.
		if (afterStoryFirstShown) {
			afterStoryFirstShown = false;

			bool _hasModal = false;
			if(resultDocument.has("url_scheme_message")){
				string _key = "scheme_opened_" + resultDocument.doc("url_scheme_message").s("key");
				// The scheme message shows once per key. Either answer stores the key, except a
				// yes where the app check fails, which opens the store page and leaves the key
				// unset.
				if(!PlayerPrefs.HasKey(_key)){
					_hasModal = true;
					string _title = resultDocument.doc("url_scheme_message").s("title");
					string _body  = resultDocument.doc("url_scheme_message").s("body");
					_body = _body.Replace("\\n", "\n");
					common.modal.ShowYesNoModal(_title, _body, delegate {
						_hasModal = false;
						string _url = resultDocument.doc("url_scheme_message").s("scheme");
						string _pkg_name_chk = resultDocument.doc("url_scheme_message").s("packege_name_check");
						if(NativeUtils.CheckInstalled(_url, _pkg_name_chk)){
							PlayerPrefs.SetInt(_key, 1);
							PlayerPrefs.Save();
							string _pkg_name = resultDocument.doc("url_scheme_message").s("package_name");
							Application.OpenURL(_pkg_name);
						}else{
							// アプリページを開く
							Application.OpenURL(resultDocument.doc("url_scheme_message").s("play_store_url"));
						}
					}
					, delegate {
						string _noBody = resultDocument.doc("url_scheme_message").s("no_body");
						if (_noBody != string.Empty) {
							common.modal.ShowOkModal(string.Empty, _noBody, delegate {
								_hasModal = false;
							});
						} else {
							_hasModal = false;
						}
						PlayerPrefs.SetInt(_key, 1);
						PlayerPrefs.Save();
					});
				}
			}
			if (!_hasModal) {
				if(resultDocument.has("progress_rate_reward_message")){
					_hasModal = true;
					string _title = resultDocument.doc("progress_rate_reward_message").s("title");
					string _body  = resultDocument.doc("progress_rate_reward_message").s("body");
					_body = _body.Replace("\\n", "\n");
					common.modal.ShowOkModal(_title, _body, delegate {
						_hasModal = false;
					});
				}
			}
			
			// レビューの依頼
			if (!_hasModal && resultDocument.has("show_review_modal")) {
				_hasModal = true;
				common.modal.Init(Localization.instance.Get("C_QUEST_TITLE_REVIEW"), true);
				common.modal.SetBody(Localization.instance.Get("C_QUEST_INFO_REVIEW"));
				common.modal.SetCallback(delegate {
					common.loading.Show();
					// A yes reports the review to the server, and opens the store page only after
					// the reply arrives; _hasModal stays true until then.
					JSONRequester.GetFromServer(Setting.getBaseURL() + "/users/wrote_review", delegate (JSONObject _json) {
						common.loading.Hide();
						common.ResponseFilter(_json, false, true);
						string _url = Setting.GooglePlayURL;
						_hasModal = false;
						Application.OpenURL(_url);
					});
				});
				common.modal.SetNoCallback(delegate {
					_hasModal = false;
				});
				common.modal.ShowYesNoModal();
			}
			
			while(_hasModal) { yield return new WaitForSeconds(PIECE_SORT_INTERVAL); }
		}
		
		if (resultDocument.doc("data").has("raid_monster")) {
			// If the after-story page was opened, it is closed first so the raid animation shows
			// over the quest.
			if(_page != null){
				common.CurrentPageCloseAndBack();
			}
			
			SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-61");
			GameObject _prefab = (GameObject) Resources.Load("SS/raid/Prefab/AnimBase");
			GameObject _obj = (GameObject) GameObject.Instantiate(_prefab);
			_obj.transform.parent = transform.Find("HUD4");
			float _z = mainCharacter.transform.localPosition.z - 30.0f;
			_obj.transform.localPosition = new Vector3(0, 0, _z);
			_obj.GetComponent<UIButtonMessage>().target = gameObject;
			Script_SpriteStudio_PartsRoot _root = _obj.GetComponentInChildren<Script_SpriteStudio_PartsRoot>();
			yield return 0;
			_root.PlayTimes = 1;
			_root.AnimationPlay();

			bool waitingForRaidAnimation = true;
			// Plays to frame 24 and holds there until RaidAppearClick, then lets the animation
			// finish and shows the raid modal once FunctionPlayEnd fires.
			while (waitingForRaidAnimation) {
				yield return 0;
				if (24 <= _root.FrameNoNow) {
					_root.AnimationPause(true);
					waitingForRaidAnimation = false;
				}
			}
			
			raidAppearClick = false;
			while (raidAppearClick == false) {
				yield return 0;
			}
			
			_root.AnimationPause(false);
			
			Document _raid = resultDocument.doc("data").doc("raid_monster");
			
			_prefab = (GameObject) Resources.Load("Common/PageParts/List/RaidAppearModal");
			_obj = (GameObject) GameObject.Instantiate(_prefab, Vector3.zero, Quaternion.identity);
			RaidAppearModal _script = _obj.GetComponent<RaidAppearModal>();
			_obj.transform.parent = transform.Find("HUD0");
			_obj.transform.localPosition = new Vector3(0, 0, -30.0f);
			_script.document = _raid;
			_script.quest = this;
			
			bool modalShowable = false;
			
			_root.FunctionPlayEnd = (GameObject _sprite) =>
			{
				modalShowable = true;
				return true;
			};
			while (!modalShowable) {
				yield return new WaitForSeconds(0.2f);
			}
			yield return StartCoroutine(_script.Show());
		}
		GoNextPage();
	}
	
	/// <summary>
	/// Receiver for the raid animation's button, whose UIButtonMessage targets this object.
	/// </summary>
	void RaidAppearClick()
	{
		raidAppearClick = true;
	}
	
	/// <summary>
	/// Final step of both the clear and lose paths; while recording, it first sends metadata with
	/// the result. It resets the time scale, drops the execute pool so the next run requests new
	/// data, and tears down the field, after which units, monsters and bundleObjects are null. A
	/// next_page_message in the result overrides the one from the execute data.
	/// </summary>
	public void GoNextPage() {
		if (SingletonAppMonoBehaviour<Common>.instance.IsRecording) {
			JSONObject _meta = new JSONObject(questExecuteDocument.j("lobi_meta").print());
			switch (state) {
			case State.Cleared:
				_meta.AddField("cleartype", continuedCount <= 0 ? "ノーコンクリア" : "クリア");
				break;
			case State.Lose:
				_meta.AddField("cleartype", "敗北");
				break;
			}
			SingletonAppMonoBehaviour<Common>.instance.LobiSetMeta(document.s("name"), document.s("description"), 0, questExecuteDocument.s("lobi_category"), _meta);
		}

		Time.timeScale = 1.0f;
		common.questExecuteDocumentPool = null;
		TerminateQuest();
		if(resultDocument != null && resultDocument.has("next_page_message")) { nextPageMessage = resultDocument.s("next_page_message"); }
		PageBase page = common.ShowPage(new PageMessage(nextPageMessage), null);
		page.SetCallback("AfterShow", (object _obj) => {
			if (common.currentStoryViewer != null) { common.currentStoryViewer.Terminate(); }
		});
	}
	
	/// <summary>
	/// Stops every piece's animation, then drops the lists; mainCharacter is stopped but kept.
	/// </summary>
	private void TerminateQuest() {
		if(units != null) {
			foreach(Unit _unit in units) { _unit.TerminateAnimation(); }
		}
		
		if(monsters != null) {
			foreach(Monster _monster in monsters) { _monster.TerminateAnimation(); }
		}
		
		units = null;
		monsters = null;
		bundleObjects = null;
		
		mainCharacter.TerminateAnimation();
	}

	/// <summary>
	/// Ends a story viewer that is still open when the page closes.
	/// </summary>
	public override void OnClose() {
		if(storyViewer != null) {
			storyViewer.Terminate();
		}
	}

	/// <summary>
	/// When rush_ended is set, waits for frame 36 of the fever-finished animation before
	/// UnitEvolution; otherwise goes straight on.
	/// </summary>
	void FeverEndAnimation() {
		if (questExecuteDocument.b("rush_ended", false)) {
			SWFBasic _swf = common.ShowSWF(swfQuestClear.transform, "uniSWF/SWF/feverFinished.swf", "root", 37);
			_swf.AddFrameScript(36, () => {
				StartCoroutine(UnitEvolution());
			});
		} else {
			StartCoroutine(UnitEvolution());
		}
	}

	/// <summary>
	/// Shows the evolution animation only when the result names both the before and after unit ids.
	/// AfterStory follows either way, from onFinish when the animation plays.
	/// </summary>
	IEnumerator UnitEvolution() {
		string _beforeEvolutionUnitId = resultDocument.s("before_evolution_unit_id");
		string _afterEvolutionUnitId = resultDocument.s("after_evolution_unit_id");
		if (_beforeEvolutionUnitId != string.Empty && _afterEvolutionUnitId != string.Empty) {
			yield return new WaitForSeconds(0.02f);
			swfQuestClear.DestroyByManual();
			SingletonAppMonoBehaviour<Common>.instance.ShowOverlay();
			string _path = "Common/SWF/SWFEvolution";
			SWFEvolution _swf = (SWFEvolution)SingletonAppMonoBehaviour<Common>.instance.CreateSWF(_path, SingletonAppMonoBehaviour<Common>.instance.transform.Find("HUD0"));
			_swf.ShowAnimation(_beforeEvolutionUnitId, _afterEvolutionUnitId);
			Vector3 _pos = _swf.transform.localPosition;
			_pos.z = -10.0f;
			_swf.transform.localPosition = _pos;
			_swf.flashCallback = () => {
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-37");
			};
			_swf.onFinish = () => {
				SingletonAppMonoBehaviour<Common>.instance.HideOverlay();
				StartCoroutine(AfterStory());
			};
		} else {
			StartCoroutine(AfterStory());
		}
	}

	/// <summary>
	/// Runs the clear sequence once per latch. It first waits until loading ends, this page is
	/// current and no cut-in runs, then stops play. On the last wave it shows the quest clear
	/// animation while the rest rewards are collected alongside. On other waves it collects them
	/// first, plays the wave-clear animation and starts the next wave before resuming units.
	/// </summary>
	IEnumerator ClearAnimation() {
		if (isClearOrLose) {
			yield break;
		}
		isClearOrLose = true;

		while (SingletonAppMonoBehaviour<Common>.instance.IsLoading()) {
			yield return new WaitForSeconds(PIECE_SORT_INTERVAL);
		}
		while (SingletonAppMonoBehaviour<Common>.instance.currentPage != this) {
			yield return new WaitForSeconds(PIECE_SORT_INTERVAL);
		}
		while (swfQuestCutin != null && swfQuestCutin.IsCalling()) {
			yield return new WaitForSeconds(PIECE_SORT_INTERVAL);
		}

		SetState(State.Prepare);
		SetUserPlayState(UserPlayState.Waiting);
		PauseForWaveCleared();

		// The last wave is the one whose id equals LastWaveId.
		bool _allCleared = questExecuteDocument.appearTableDocument.LastWaveId == (int)currentWaveId;
		if (_allCleared) {
			PausePower();
			SetState(State.Cleared);
			swfQuestCurtain.DestroyByManual();
			yield return 0;
			fastButton.ChangeSpeedToNormal();
			StartCoroutine("GetRestRewards");
			if (!common.IsTutorial()) {
				Time.timeScale = 1.0f;
				string _path = "Common/SWF/SWFQuestClear";
				swfQuestClear = (SWFQuestClear)common.CreateSWF(_path, this);
				swfQuestClear.destroiable = false;
				swfQuestClear.quest = this;
				bool _clicked = false;
				// onFinish may fire more than once; _clicked lets only the first call continue to
				// FeverEndAnimation.
				swfQuestClear.onFinish = () => {
					if (_clicked) { return; }
					_clicked = true;
					FeverEndAnimation();
				};
			}
		} else {
			yield return new WaitForSeconds(0.5f);
			yield return StartCoroutine("GetRestRewards");

			bool _isSwfEnd = false;
			string _path = "Common/SWF/SWFWaveClear";
			SWFWaveClear _swf = (SWFWaveClear)common.CreateSWF(_path, this);
			_swf.onFinish = () => {
				_isSwfEnd = true;
			};
			_swf.Play(this);
			while (!_isSwfEnd) { yield return new WaitForSeconds(PIECE_SORT_INTERVAL); }

			yield return StartCoroutine("StartWave", false);
			ResumeForWaveCleared();
		}
	}

	/// <summary>
	/// Called when the curtain closes between waves. Live units are moved 30 to 50 behind the main
	/// character, and dead ones are collected and destroyed after the loop, so units is not walked
	/// while they are torn down. The main character is fully healed, and the flag and field
	/// positions are reset for the new wave's length.
	/// </summary>
	public void ProgressWave() {
		List<Unit> _deadUnits = new List<Unit>();
		foreach (Unit _unit in units) {
			if (!_unit.act.isAlreadyDead()) {
				_unit.OnProgressWave();
				Vector3 _unitPosition = _unit.baseTr.localPosition;
				_unitPosition.x = mainCharacter.baseTr.localPosition.x - UnityEngine.Random.Range(30, 50);
				_unit.baseTr.localPosition = _unitPosition;
			} else {
				_deadUnits.Add(_unit);
			}
		}
		foreach (Unit _unit in _deadUnits) {
			_unit.DestoryUnit();
		}

		mainCharacter.HealHpMax();
		SetFlag(document.GetWaveConf((int)currentWaveId).length);
		fieldMap.InitPosition();
	}

	/// <summary>
	/// Advances currentWaveId and sets the curtain callbacks that do the work. On close, the field
	/// is reset and the background changed if the timezone differs; on open, the wave-start
	/// animation plays, and its end starts the BGM and InitWaveCondition. The first wave skips
	/// closing the curtain here, because OnPrepare already closed it. Play state returns only after
	/// the animation and any wave story end.
	/// </summary>
	public IEnumerator StartWave(bool _first = false) {
		currentWaveId = (EncryptInt)((int)currentWaveId + 1);
		int _beforeTimezoneId = background.timezoneId;
		int _timezoneId = questExecuteDocument.GetTimezone((int)currentWaveId);
		// The label reads e.g. "WAVE 2/5".
		waveLabel.text = string.Format("WAVE {0}/{1}", (int)currentWaveId, questExecuteDocument.appearTableDocument.LastWaveId);

		if (CurrentWaveConf.Has("dot_damage") && !questExecuteDocument.b("no_slip_effect", false) && !UserInfo.Instance.QuestEffectCut) {
			if (slipDamageBase == null) {
				GameObject _prefab = (GameObject) Resources.Load("SS/Hardmode/Prefab/slipDamageBase");
				slipDamageBase = (GameObject) GameObject.Instantiate(_prefab);
				slipDamageBase.transform.parent = transform.Find("L7");
				slipDamageBase.transform.localPosition = Vector3.zero;
				slipDamageBase.transform.localScale = new Vector3(0.5f, 0.5f, 1);
			}
			slipDamageBase.SetActive(true);
		} else if (slipDamageBase != null) {
			slipDamageBase.SetActive(false);
		}

		// Cleared by the wave-start animation's onFinish; the loop further down waits on it.
		swfWaveWait = true;
		swfQuestCurtain.onClose = () => {
			ProgressWave();
			if (_timezoneId != background.timezoneId) {
				background.timezoneId = _timezoneId;
				background.Change();
			}
			overlayTexture.alpha = 1.0f;
			// Auto dash uses the battle setting in guild battles and the quest setting otherwise,
			// and applies only on the first wave.
			bool _autoDash = isGuildBattle ? UserInfo.Instance.AutoDashBattleEnable : UserInfo.Instance.AutoDashQuestEnable;
			if (_first && _autoDash) {
				fastButton.ChangeSpeedToFast();
			}
		};
		swfQuestCurtain.onOpen = () => {
			if (swfWaveStart == null) {
				string _path = "Common/SWF/SWFWaveStart";
				swfWaveStart = (SWFWaveStart)common.CreateSWF(_path, this);
			}
			// Outside guild and raid battles, fever particles are added once per quest: during a
			// rush when the timezone id is 3 or more, otherwise on wave 1 when the user has a rush
			// mode or the rush has ended.
			if (!isGuildBattle && !isRaidBattle) {
				bool _addFever = false;
				if (questExecuteDocument.b("rush_started", false)) {
					if (!feverParticleAdded && 3 <= background.timezoneId) {
						_addFever = true;
					}
				} else if ((int)currentWaveId == 1) {
					if (common.user.s("rush_mode") != string.Empty || questExecuteDocument.b("rush_ended", false)) {
						_addFever = true;
					}
				}
				if (_addFever) {
					feverParticleAdded = true;
					GameObject _feverPrefab = (GameObject) Resources.Load("IcoParticle/fever/fever", typeof(GameObject));
					GameObject _feverObj = (GameObject) GameObject.Instantiate(_feverPrefab);
					_feverObj.transform.parent = transform.Find("L2");
					Vector3 _feverPos = _feverObj.transform.localPosition;
					_feverPos.z = 0;
					_feverObj.transform.localPosition = _feverPos;
				}
			}
			swfWaveStart.onFinish = () => {
				StartBgm();
				InitWaveCondition(false);
				swfWaveWait = false;
				// The first wave turns the power effect on; later waves play the units' go-out
				// animation when any units exist.
				if (_first) {
					powerupButton.powerEffect.gameObject.SetActive(true);
				} else if (units.Count > 0) {
					mainCharacter.UnitGoOutAnimation();
				}
			};
			swfWaveStart.Play(this);
		};

		if (_first) {
			common.audioManager.PlayBGM("sound/J-1", false, 1.0f);
		} else {
			yield return StartCoroutine(swfQuestCurtain.Close(_beforeTimezoneId, _timezoneId, false));
		}

		while (swfWaveWait) { yield return new WaitForSeconds(PIECE_SORT_INTERVAL); }

		yield return StartCoroutine("NaviStoryHelp");

		// The latch reopens only once the new wave is playing.
		isClearOrLose = false;
		SetState(State.Playing);
		SetUserPlayState(UserPlayState.Playing);
		if (_first) {
			firstWaveStarted = true;
		}
	}

	/// <summary>
	/// Loads the wave's tables, resets the cut-in limits and the slip countdown, and starts the
	/// three watchers. A fresh wave zeroes clocks and indexes and marks every appear entry as not
	/// spawned (-1). A continue instead writes recorded hp back into the tables, rewinds the appear
	/// and boss indexes to the earliest living entry, and takes the dead off the remaining monster
	/// count.
	/// </summary>
	void InitWaveCondition(bool isContinue = false) {
		swfQuestCutin.isParalysisAvailable = true;
		swfQuestCutin.isParalysis2Count = 0;
		swfQuestCutin.isExtendTimeCount = 0;

		battleBossDocuments = questExecuteDocument.GetBattleBossDocuments((int)currentWaveId);
		waveAppearTable = questExecuteDocument.appearTableDocument.WaveTable[(int)currentWaveId];
		if (questExecuteDocument.helpTableDocument.WaveTable.ContainsKey((int)currentWaveId)) {
			waveHelpTable = questExecuteDocument.helpTableDocument.WaveTable[(int)currentWaveId];
		} else {
			waveHelpTable = new Dictionary<int, Document>();
		}

		// The remaining count is the table's monster count plus the battle bosses.
		int _monsterCount = questExecuteDocument.appearTableDocument.WaveMonsterCounts[(int)currentWaveId];
		_monsterCount += battleBossDocuments.Count;

		if (0 < CurrentWaveConf.dotIntervalSec) {
			DotTime = CurrentWaveConf.dotIntervalSec;
		}

		if (isContinue) {
			int _deadCount = 0;
			foreach (KeyValuePair<int, int> _kvp in waveAppearMonsterHpMap) {
				if (_kvp.Value != -1 && waveAppearTable.ContainsKey(_kvp.Key)) {
					waveAppearTable[_kvp.Key].AddField("current_hp", _kvp.Value);
					if (_kvp.Value <= 0) {
						_deadCount++;
					} else if (_kvp.Key < currentAppearIndex) {
						currentAppearIndex = _kvp.Key;
					}
				}
			}
			foreach (KeyValuePair<int, int> _kvp in battleBossAppearMonsterHpMap) {
				if (_kvp.Key <= battleBossDocuments.Count) {
					battleBossDocuments[_kvp.Key].AddField("current_hp", _kvp.Value);
					if (_kvp.Value <= 0) {
						_deadCount++;
					} else if (_kvp.Key < currentBattleBossAppearIndex) {
						currentBattleBossAppearIndex = _kvp.Key;
					}
				}
			}
			// If every entry has been passed, the appear index falls back to where the wave's
			// watchers started.
			if (waveAppearTable.Count <= currentAppearIndex) {
				currentAppearIndex = waveStartAppearIndex;
			}
			// waveSec is set 10 ms before the resumed entry so that it spawns on the watcher's
			// next tick: ms 12000 gives 11.99 s. It is never below zero.
			waveSec = (waveAppearTable[currentAppearIndex].i("ms") - 10.0f) / 1000.0f;
			waveSec = Mathf.Max(waveSec, 0.0f);
			_monsterCount -= _deadCount;
			restMonster.UpdateCount(_monsterCount);
			waveSecForTimeLimit = 0.0f;
			waveLosePt = 0.0f;
		} else {
			waveClearPt = 0.0f;
			waveSec = 0.0f;
			waveSecForTimeLimit = 0.0f;
			nextSortSec = PIECE_SORT_INTERVAL;
			currentAppearIndex = 0;
			currentBattleBossAppearIndex = 0;
			currentHelpIndex = 0;
			restMonster.UpdateCount(_monsterCount);
			waveAppearMonsterHpMap = new Dictionary<int, int>();
			foreach (KeyValuePair<int, Document> _kvp in waveAppearTable) {
				waveAppearMonsterHpMap[_kvp.Key] = -1;
			}
			battleBossAppearMonsterHpMap = new Dictionary<int, int>();
		}

		waveStartAppearIndex = currentAppearIndex;
		StartCoroutine("WatchAppearTable");
		StartCoroutine("WatchBattleBossAppearTable");
		StartCoroutine("WatchHelpTable");
	}

	/// <summary>
	/// Used between waves: units stop, but State becomes Prepare, so Update stays idle.
	/// </summary>
	public void PauseForWaveCleared() {
		SetState(State.Prepare);
		PauseAllUnits();
	}

	public void ResumeForWaveCleared() {
		SetState(State.Playing);
		ResumeAllUnits();
	}

	/// <summary>
	/// Records a monster's hp under its appear index, in the map for its kind; a continue reads it
	/// back.
	/// </summary>
	public void SetWaveAppearMonsterHp(int _index, bool _isBattleBoss, int _hp) {
		if (_isBattleBoss) {
			battleBossAppearMonsterHpMap[_index] = _hp;
		} else {
			waveAppearMonsterHpMap[_index] = _hp;
		}
	}

	public void Continue() {
		StartCoroutine(ContinueCoroutine());
	}
	
	/// <summary>
	/// Restarts the current wave after a loss. Live units fall back behind the main character,
	/// every monster is destroyed and forgotten, the seed panels reset, and the continue bonus is
	/// paid as dropping power icons. Only then is the main character revived and the watchers
	/// restarted from the recorded hp. Story units seen this quest return: dead ones are re-added,
	/// living ones healed.
	/// </summary>
	private IEnumerator ContinueCoroutine() {
		continuedCount++;
		
		// modelのだす敵は掃除する
		foreach (Unit _unit in units) {
			if (!_unit.act.isAlreadyDead()) {
				_unit.OnProgressWave();
				Vector3 unitPosition =_unit.baseTr.localPosition;
				unitPosition.x = mainCharacter.baseTr.localPosition.x - (int)UnityEngine.Random.Range(30, 50);
				_unit.baseTr.localPosition = unitPosition;
			}
		}
		
		foreach(Monster _monster in monsters) {
			Destroy(_monster.baseTr.gameObject);
		}

		SeedControllerPanel[] seedControllerPanels = seedControllerPanel;
		for (int i=0; i<seedControllerPanels.Length; i++) {
			var _seedControllerPanel = seedControllerPanels[i];
			_seedControllerPanel.ResetResetCallableSec();
		}
		
		monsters = new List<Monster>();
		monsterMap = new Dictionary<int, Monster>();
		
		if (isGuildBattle) {
			powerupButton.InitHelpData();
			powerupButton.UpdateDisplay();
		}

		waitForContinueBonus = true;
		// Started by name with the bonus for this continue, whose count already includes it.
		StartCoroutine("GetContinueBonusPowerAnimation", GetContinueBonusPower(continuedCount));

		while(waitForContinueBonus) { yield return 0; }
		
		mainCharacter.Revive();
		
		StopCoroutine("WatchAppearTable");
		StopCoroutine("WatchBattleBossAppearTable");
		StopCoroutine("WatchHelpTable");

		yield return new WaitForSeconds(0.05f);
		
		InitWaveCondition(true);
		
		_resume();
		isClearOrLose = false;
		SetState(State.Playing);
		StartBgm();
		//累積抵抗ユニットがいたら呼ぶ
		foreach (KeyValuePair<int,Document> ele in allStoryUnitMap) {
			if (!liveStoryUnitMap.ContainsKey(ele.Key)) {
				Document doc = ele.Value;
				doc.AddField ("is_story", true);
				StartCoroutine (PrepareAndAddUnit (doc.s ("main_name"), doc));
			} else {
				liveStoryUnitMap[ele.Key].HealHpMax();
			}
		}
	}

	public void StartBgm() {
		SingletonAppMonoBehaviour<Common>.instance.audioManager.PlayBGM(questExecuteDocument.BgmName(this), true, 1f);
	}

	/// <summary>
	/// Bonus for the given continue count plus the current power.
	/// </summary>
	public int GetContinuePower(int count) {
		return GetContinueBonusPower(count) + powerupButton.power;
	}
	
	/// <summary>
	/// Multiple of initialPower by continue count: 1.5, 2 and 2.5, then 3 from the fourth on (and
	/// for 0 or less). With 100 that gives 150, 200, 250 and 300.
	/// </summary>
	public int GetContinueBonusPower(int count) {
		int _bonus = 0;
		switch(count) {
		case 1:
			_bonus = (int)((int)powerupButton.initialPower * 1.5f);
			break;
		case 2:
			_bonus = (int)powerupButton.initialPower * 2;
			break;
		case 3:
			_bonus = (int)((int)powerupButton.initialPower * 2.5f);
			break;
		default:
			_bonus = (int)powerupButton.initialPower * 3;
			break;
		}
		
		return _bonus;
	}
	
	/// <summary>
	/// Drops the bonus as icons worth up to 50 each, one every 0.05 s, so 130 becomes 50, 50, 30.
	/// After 5 seconds the rest goes in a single icon. Clears waitForContinueBonus when done.
	/// </summary>
	protected IEnumerator GetContinueBonusPowerAnimation(int _bonusPower){
		float _time = Time.time;
		waitForContinueBonus = true;
		Vector3 _baseVec = new Vector3(0.0f, 0.0f, 0.0f);
		while(0 < _bonusPower){
			int _val = Mathf.Min(50, _bonusPower);
			float _y = -10.0f + UnityEngine.Random.Range(-0.001f, 0.001f);
			showDropIcon(_baseVec + new Vector3(UnityEngine.Random.Range(-120f, 120f), _y, Quest.CalcZFromFootY(_y)), this.powerIconTarget, _val, 0, "questdrop_seedPiece", "sound/S-15");
			_bonusPower -= _val;
			if (Time.time - _time > 5.0f) {
				showDropIcon(_baseVec + new Vector3(UnityEngine.Random.Range(-120f, 120f), _y, Quest.CalcZFromFootY(_y)), this.powerIconTarget, _bonusPower, 0, "questdrop_seedPiece", "sound/S-15");
				break;
			}
			yield return new WaitForSeconds(0.05f);
		}
		waitForContinueBonus = false;
	}
	
	/// <summary>
	/// Runs once per latch. It restores the user's time scale, sets Lose, pauses everything and
	/// shows the lose animation, which is continuable unless the quest says otherwise. Its end
	/// leads to GoNextPage, after the fever-finished animation when the rush ended.
	/// </summary>
	public void Lose(){
		if (isClearOrLose) {
			return;
		}
		isClearOrLose = true;
		
		ResumeByUser();
		SetState(State.Lose);
		_pause();
		fastButton.ChangeSpeedToNormal();

		string _path = "Common/SWF/SWFQuestLose";
		float _z = this.transform.position.z + common.transform.Find("HUD3").position.z;
		swfQuestLose = (SWFQuestLose)common.CreateSWF(_path, this, _z);
		swfQuestLose.quest = this;
		swfQuestLose.continuable = document.b("continuable", true);
		swfQuestLose.destroiable = false;
		swfQuestLose.onFinish = () =>
		{
			if (questExecuteDocument.b("rush_ended", false)) {
				SWFBasic _swf = common.ShowSWF(swfQuestLose.transform, "uniSWF/SWF/feverFinished.swf", "root", 37);
				_swf.AddFrameScript(36, () => {
					GoNextPage();
				});
			} else {
				GoNextPage();
			}
		};
	}
	
	/// <summary>
	/// Works like Lose, but the result is never continuable and the speed button is not reset.
	/// </summary>
	public void Escape(){
		if (isClearOrLose) {
			return;
		}
		isClearOrLose = true;
		if(state == State.Lose) { return; }

		ResumeByUser();
		SetState(State.Lose);
		_pause();
		
		string _path = "Common/SWF/SWFQuestLose";
		swfQuestLose = (SWFQuestLose)common.CreateSWF(_path, this);
		swfQuestLose.quest = this;
		swfQuestLose.continuable = false;
		swfQuestLose.destroiable = false;
		swfQuestLose.onFinish = () =>
		{
			if (questExecuteDocument.b("rush_ended", false)) {
				SWFBasic _swf = common.ShowSWF(swfQuestLose.transform, "uniSWF/SWF/feverFinished.swf", "root", 37);
				_swf.AddFrameScript(36, () => {
					GoNextPage();
				});
			} else {
				GoNextPage();
			}
		};
	}

	/// <summary>
	/// Kills any monsters still on the field, then pays out the rewards of every appear entry with
	/// a monster id from currentAppearIndex onward, one monster every 0.1 s, counting each off the
	/// remaining total.
	/// </summary>
	public IEnumerator GetRestRewards() {
		if (0 < monsters.Count) {
			foreach (Monster _monster in monsters) {
				_monster.ReleaseActLock();
				_monster.Dead();
			}
			yield return new WaitForSeconds(1.0f);
		}
		
		Vector3 _originPos = new Vector3(0, 0, 0);
		while (waveAppearTable.ContainsKey(currentAppearIndex)) {
			Document _document = waveAppearTable[currentAppearIndex];
			currentAppearIndex++;
			if (!_document.has("id")) {
				continue;
			}
			
			foreach(Document _reward in _document.docs("rewards")) {
				float _dropY = -10.0f + UnityEngine.Random.Range(-0.001f, 0.001f);
				this.ShowDropIcon(_reward, _originPos + new Vector3(UnityEngine.Random.Range(-120f, 120f), _dropY, Quest.CalcZFromFootY(_dropY)), 0.0f);
				yield return 0;
			}
			
			restMonster.IncrCount(-1);
			
			SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-15");
			yield return new WaitForSeconds(PIECE_SORT_INTERVAL);
		}
	}
	
	public IEnumerator GetRewards(List<Document> _rewards, Vector3 _originPos, float _dropY) {
		for (int i = 0; i < _rewards.Count; i++) {
			ShowDropIcon(_rewards[i], _originPos, _dropY);
			yield return 0;
		}
	}
	
	/// <summary>
	/// Turns one reward into flying icons and totals. Seeds, skills and items each drop one icon
	/// and raise the per-id count shown in the menu. Material and gacha points split count into
	/// icons of up to 20, so 45 gives 20, 20, 5. Power is count × rate × bonusRate, truncated, in
	/// icons of up to 60: 2 × 30 × 1.5 = 90 gives 60 and 30. Unknown keys do nothing.
	/// </summary>
	public void ShowDropIcon(Document _reward, Vector3 _originPos, float _dropY) {
		string _textureName = string.Empty;
		int _count;
		int _valMax = 20;
		
		switch (_reward.s("key")) {
		case	"seed":
			showDropIcon(_originPos, seedIconTarget, 1, _dropY, "questdrop_seedPiece");
			int _id = _reward.i ("id");
			if (seedRewards.ContainsKey (_id)) {
				seedRewards [_id] = seedRewards [_id] + 1;
			} else {
				seedRewards.Add (_id, 1);
			}
			menuPopup.AddDropItem(_reward.s("key"), _id, seedRewards[_id]);
			break;
		case "skill":
			_textureName = "questdrop_skill_" + _reward.s("id");
			showDropIcon(_originPos, skillIconTarget, 1, _dropY, _textureName);
			_id = _reward.i ("id");
			if (skillRewards.ContainsKey (_id)) {
				skillRewards [_id] = skillRewards [_id] + 1;
			} else {
				skillRewards.Add (_id, 1);
			}
			menuPopup.AddDropItem(_reward.s("key"), _id, skillRewards[_id]);
			break;
		case "item":
			_textureName = "questdrop_powerup_item_" + _reward.s("id");
			showDropIcon(_originPos, evoSeedIconTarget, 1, _dropY, _textureName);
			_id = _reward.i ("id");
			if (powerupItemRewards.ContainsKey (_id)) {
				powerupItemRewards [_id] = powerupItemRewards [_id] + 1;
			} else {
				powerupItemRewards.Add (_id, 1);
			}
			menuPopup.AddDropItem(_reward.s("key"), _id, powerupItemRewards[_id]);
			break;
		case	"guild_asset" :
			_count = _reward.i ("count");
			while(0 < _count) {
				showDropIcon(_originPos, materialIconTarget, Mathf.Min(_valMax, _count), _dropY, "questdrop_material");
				_count -= _valMax;
			}
			guildAssetRewards += _reward.i("count");
			break;
		case	"gacha_point" :
			_count = _reward.i ("count");
			while(0 < _count) {
				showDropIcon(_originPos, gachaPointIconTarget, Mathf.Min(_valMax, _count), _dropY, "questdrop_gold");
				_count -= _valMax;
			}
			gachaPointRewards += _reward.i("count");
			break;
		case "power":
			_count = (int) (_reward.f ("count") * powerupButton.rate * powerupButton.bonusRate);
			_valMax = 60;
			while(0 < _count) {
				showDropIcon(_originPos, powerIconTarget, Mathf.Min(_valMax, _count), _dropY, "questdrop_seedPiece");
				_count -= _valMax;
			}
			break;
		}
	}
	
	/// <summary>
	/// Takes a pooled icon under dropIconParentTr at the given world position, adds up to 0.001
	/// depth so stacked icons do not share a z, and starts its drop toward the given panel.
	/// </summary>
	void showDropIcon(Vector3 _originPos, DroppedIconPanel _panel, int _value, float _dropY = 0, string _textureName = "", string _seName = "") {
		GameObject _obj = ObjectPool.Get(droppedIconPrefab, dropIconParentTr);
		_obj.transform.parent = dropIconParentTr;
		_obj.transform.position = _originPos;
		Vector3 _pos = _obj.transform.localPosition;
		_pos.z = _pos.z + Random.Range(0.0f, 0.001f);
		_obj.transform.localPosition = _pos;
		_obj.GetComponent<UISprite>().spriteName = _textureName;
		DroppedIcon _icon = _obj.GetComponent<DroppedIcon>();
		_icon.panel = _panel;
		_icon.value = (EncryptInt)_value;
		_icon.dropY = _dropY;
		_icon.seName = _seName;
		_icon.isSpringPage = false;
		_icon.StartDrop();
	}
	
	public void QuakeStageEffect(int _count=3) {
		StartCoroutine("QuakeStageEffectCoroutine", _count);
	}
	
	/// <summary>
	/// Each call subtracts _count from the shared counter. While the counter is negative, the
	/// scroll is jolted up, then down, 0.06 s each, and the counter climbs by one per cycle, so 3
	/// gives three cycles. Calls made during a shake deepen the same counter. The scroll returns to
	/// y 0 at the end.
	/// </summary>
	private IEnumerator QuakeStageEffectCoroutine(int _count) {
		quakeStageEffectNum += -_count;
		if(quakeStageEffectNum < 0) {
			float _duration = 0.06f;
			while(quakeStageEffectNum < 0) {
				quakeStageEffectNum++;
				
				float _gotoY = Random.Range(0f, 3f);
				Vector3 _pos = scrollTransform.localPosition;
				_pos.y = _gotoY;
				scrollTransform.localPosition = _pos;
				yield return new WaitForSeconds(_duration);
				
				_gotoY = Random.Range(-3f, 0f);
				_pos = scrollTransform.localPosition;
				_pos.y = _gotoY;
				scrollTransform.localPosition = _pos;
				yield return new WaitForSeconds(_duration);
			}
			
			Vector3 _pos2 = scrollTransform.localPosition;
			_pos2.y = 0;
			scrollTransform.localPosition = _pos2;
			quakeStageEffectNum = 0;
		}
	}
	
	/// <summary>
	/// Counts down the time limit when the wave has one, otherwise shows total quest time: 75.34 s
	/// gives "01:15.34", and past an hour the format is like "1:02:03.45".
	/// </summary>
	public string GetCurrentWaveTimeInString() {
		TimeSpan _ts;
		if (CurrentWaveConf.Has("time_limit")) {
			_ts = TimeSpan.FromSeconds(CurrentWaveConf.timeLimit - waveSecForTimeLimit);
		}else {
			_ts = TimeSpan.FromSeconds(questSec);
		}
		if (0 < _ts.Hours){
			return string.Format("{0:D1}:{1:D2}:{2:D2}.{3:D2}", _ts.Hours, _ts.Minutes, _ts.Seconds, _ts.Milliseconds / 10);
		}else{
			return string.Format("{0:D2}:{1:D2}.{2:D2}", _ts.Minutes, _ts.Seconds, _ts.Milliseconds / 10);
		}
	}
	
	public void UpdateTimeLabel(){
		timeLabel.text = this.GetCurrentWaveTimeInString();
	}
	
	public delegate void UnitsLoopCallback(Unit _unit);
	public delegate void MonstersLoopCallback(Monster _monster);
	
	private void LoopAllUnits(UnitsLoopCallback callback) {
		foreach(Unit _unit in units) {
			callback(_unit);
		}
	}
	
	private void LoopAllMonsters(MonstersLoopCallback callback) {
		foreach(Monster _monster in monsters) {
			callback(_monster);
		}
	}
	
	/// <summary>
	/// Unity calls this when the app is paused or resumed. Pausing stops time; resuming restores
	/// the speed and opens the menu, at once if allowed or after a running cut-in ends. Nothing
	/// happens while a message page is open.
	/// </summary>
	public void OnApplicationPause(bool _pauseStatus) {
		if (MessageShowing()) {
			return;
		}

		if (_pauseStatus) {
			Time.timeScale = 0;
		} else {
			fastButton.ReturnCurrentTimeScale();
			if (menuShowable()) {
				PauseByUser();
				menuPopup.Show();
			} else if (swfQuestCutin != null && swfQuestCutin.IsCalling()) {
				StartCoroutine(WaitForQutinEndAndShowMenu());
			}
		}
	}
	
	IEnumerator WaitForQutinEndAndShowMenu() {
		while (swfQuestCutin != null && swfQuestCutin.IsCalling()) {
			yield return 0;
		}
		PauseByUser();
		menuPopup.Show();
	}
	
	/// <summary>
	/// True only outside the tutorial, before the quest ends, with no cut-in running, no message
	/// page open and no live story viewer, and while the user is playing.
	/// </summary>
	public bool menuShowable() {
		if (common.IsTutorial()) {
			return false;
		}
		if (IsCleared() || IsLosed()) {
			return false;
		}
		if (swfQuestCutin != null && swfQuestCutin.IsCalling()) {
			return false;
		}
		if (MessageShowing()) {
			return false;
		}
		if (common.currentStoryViewer == null || common.currentStoryViewer.hasBeenDestroyed) {
			if (IsUserPlayPlaying()) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// True when any open page has type Messages.
	/// </summary>
	private bool MessageShowing() {
		foreach(KeyValuePair<string, PageBase> _kvp in SingletonAppMonoBehaviour<Common>.instance.pages) {
			if(_kvp.Value.type == "Messages") {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Coming back to this page while paused means the menu was open: the menu closes and play
	/// resumes at the saved speed.
	/// </summary>
	public override void OnGotoFront() {
		//メニューページが表示されている
		if(IsPaused()) {
			isShowingModal = false;
			Resume();
			fastButton.ReturnCurrentTimeScale();
			menuPopup.Hide();
		}
	}
	
	/// <summary>
	/// Stops time for a modal without touching State.
	/// </summary>
	public void PauseByUser() {
		isShowingModal = true;
		Time.timeScale = 0;
	}
	
	/// <summary>
	/// Undoes PauseByUser, restoring the speed chosen on the fast button.
	/// </summary>
	public void ResumeByUser() {
		isShowingModal = false;
		fastButton.ReturnCurrentTimeScale();
	}
	
	public void SetUserPlayState(UserPlayState _val) {
		beforeUserPlayState = userPlayState;
		userPlayState = _val;
	}
	
	public bool IsUserPlayPlaying() { return userPlayState == UserPlayState.Playing; }
	public bool IsUserPlayWaiting() { return userPlayState == UserPlayState.Waiting; }
	
	/// <summary>
	/// Pause sets State to Paused, while _pause alone, used by Lose and Escape, leaves State to the
	/// caller. Both stop coroutines, power, units, monsters and particles.
	/// </summary>
	public void Pause() {
		SetState(State.Paused);
		_pause();
	}
	
	private void _pause(){
		CoroutinePause();
		PausePower();
		
		PauseAllUnits();
		PauseAllMonsters();
		PauseAllEffects();
	}
	
	public void Resume() {
		SetState(State.Playing);
		_resume();
	}
	
	private void _resume(){
		CoroutineResume();
		ResumePower();
		
		ResumeAllUnits();
		ResumeAllMonsters();
		ResumeAllEffects();
	}
	
	/// <summary>
	/// Does nothing when no power button is assigned; otherwise also hides the power effect.
	/// </summary>
	public void PausePower(){
		if(powerupButton == null) { return; }

		powerupButton.Pause();
		powerupButton.powerEffect.gameObject.SetActive(false);
	}
	
	public void PauseAllUnits() {
		LoopAllUnits(delegate(Unit _unit) {
			_unit.Pause();
		});
	}
	public void PauseAllMonsters() {
		LoopAllMonsters(delegate(Monster _monster) {
			_monster.Pause();
		});
	}
	/// <summary>
	/// Pauses the particle systems under L7Tr.
	/// </summary>
	public void PauseAllEffects() {
		ParticleSystem[] _particles = ((L7Tr.gameObject.GetComponentsInChildren<ParticleSystem>() as ParticleSystem[]));
		foreach(ParticleSystem var in _particles) {
			var.Pause();
		}
	}
	
	public void ResumePower(){
		if(powerupButton == null) { return; }
		
		powerupButton.Resume();
		powerupButton.powerEffect.gameObject.SetActive(true);
	}
	public void ResumeAllUnits() {
		LoopAllUnits(delegate(Unit _unit) {
			_unit.Resume();
		});
	}
	public void ResumeAllMonsters() {
		LoopAllMonsters(delegate(Monster _monster) {
			_monster.Resume();
		});
	}
	
	/// <summary>
	/// Plays the particle systems under Scroll/Effect.
	/// </summary>
	public void ResumeAllEffects() {
		GameObject _go = transform.Find("Scroll/Effect").gameObject;
		ParticleSystem[] _particles = ((_go.GetComponentsInChildren<ParticleSystem>() as ParticleSystem[]));
		foreach(ParticleSystem var in _particles) {
			var.Play();
		}
	}
	
	public void ClearPowerEffect() {
		if(powerupButton == null) { return; }
		
		powerupButton.ClearEffect();
	}

	public void ShowOverlay(float time = 0.5f) {
		if (overlayTexture == null) {
			return;
		}
		TweenAlpha.Begin(overlayTexture.gameObject, time, 1.0f);
	}
	
	public void HideOverlay(float time = 0.5f) {
		if (overlayTexture == null) {
			return;
		}
		TweenAlpha.Begin(overlayTexture.gameObject, time, 0.0f);
	}
	
	/// <summary>
	/// Moves each monster 140 toward the camera and its life bar 143. It returns the original z of
	/// each moved transform, so BackAllMonsters can restore them.
	/// </summary>
	public Dictionary<Transform, float> FrontAllMonsters() {
		Dictionary<Transform, float> monsters = new Dictionary<Transform, float>();
		foreach (Monster var in this.monsters) {
			monsters.Add(var.transform, var.transform.position.z);
			Vector3 position = var.transform.position;
			position.z -= 140;
			var.transform.position = position;
			if (var != null && var.lifeBar != null && var.lifeBar.container != null) {
				monsters.Add(var.lifeBar.container.transform, var.lifeBar.container.transform.position.z);
				position = var.lifeBar.container.transform.position;
				position.z -= 143;
				var.lifeBar.container.transform.position = position;
			}
		}
		return monsters;
	}

	public void BackAllMonsters(Dictionary<Transform, float> _monsters) {
		foreach (KeyValuePair<Transform, float> var in _monsters) {
			Vector3 position = var.Key.position;
			position.z = var.Value;
			var.Key.position = position;
		}
	}
	
	/// <summary>
	/// Reports AP use and retries until the server answers with status success. It polls for a
	/// reply every second and waits 3 seconds between failed tries, a null reply included, with no
	/// limit on tries. Skipped in the tutorial.
	/// </summary>
	IEnumerator SyncApUseToServer() {
		bool syncComplete = false;
		
		if (common.IsTutorial()) {
			syncComplete = true;
			yield break;
		}

		string url = Setting.getBaseURL () + questExecuteDocument.s ("ap_use_url");
		if (!UserInfo.Instance.QuestUserHelpEnable) {
			url += "&quest_help_enable=false";
		}
		bool hasReturned;
		while (true) {
			hasReturned = false;
			JSONRequester.GetFromServer (url, delegate(JSONObject _json) {
				if (_json != null) {
					Document _document = new Document(_json);
					common.ResponseFilter(_document, false, true);
					if (_document.s ("status") == "success") {
						syncComplete = true;
					}
				}
				hasReturned = true; // 必ずtrueにする
			});
			while (hasReturned == false) {
				yield return new WaitForSeconds(1);
			}
			if (syncComplete == true) {
				yield break;
			}
			yield return new WaitForSeconds(3);
		}
	}

	Transform icreaseEffectIconTr_;
	/// <summary>
	/// Created on first use under the title bar with the up animation; feebleEffectIconTr uses the
	/// same prefab with the down animation.
	/// </summary>
	public Transform icreaseEffectIconTr {
		get {
			if (icreaseEffectIconTr_ == null) {
				SSHelper _ssHelper = SSHelper.InitAssetBundle(
					(GameObject)Resources.Load("SS/feeble_icrease/Prefab/skill"),
					transform.Find("L6/TitleBar")
				);
				_ssHelper.ChangeAnimation("up");
				icreaseEffectIconTr_ = _ssHelper.transform;
			}
			return icreaseEffectIconTr_;
		}
	}
	
	Attr icreaseEffectAttr;
	float icreaseEffectRate;
	
	/// <summary>
	/// Rate 0 hides the icon and zeroes the rate; any other rate records the attribute and rate and
	/// shows the icon. Boost and weakening exclude each other per attribute: setting one on the
	/// other's attribute clears the other.
	/// </summary>
	public void SetIcreaseEffect(Attr _attr, float _rate) {
		if (_rate == 0.0f) {
			icreaseEffectRate = 0.0f;
			icreaseEffectIconTr.gameObject.SetActive(false);
		}else {
			icreaseEffectAttr = _attr;
			icreaseEffectRate = _rate;
			SetEnvEffectIcon(icreaseEffectAttr, icreaseEffectIconTr);
			if (_attr == feebleEffectAttr) {
				SetFeebleEffect(_attr, 0.0f);
			}
		}
	}
	
	/// <summary>
	/// The rate applies only to the recorded attribute; any other attribute gets 0.
	/// </summary>
	public float GetIcreaseEffect(Attr _attr) {
		if (icreaseEffectAttr == _attr) {
			return icreaseEffectRate;
		}else {
			return 0.0f;
		}
	}
	
	Transform feebleEffectIconTr_;
	public Transform feebleEffectIconTr {
		get {
			if (feebleEffectIconTr_ == null) {
				SSHelper _ssHelper = SSHelper.InitAssetBundle(
					(GameObject)Resources.Load("SS/feeble_icrease/Prefab/skill"),
					transform.Find("L6/TitleBar")
					);
				_ssHelper.ChangeAnimation("down");
				feebleEffectIconTr_ = _ssHelper.transform;
			}
			return feebleEffectIconTr_;
		}
	}
	
	Attr feebleEffectAttr = 0;
	float feebleEffectRate = 0.0f;
	
	/// <summary>
	/// Mirror of SetIcreaseEffect: zero hides the icon, and a nonzero rate on the boosted attribute
	/// clears that boost.
	/// </summary>
	public void SetFeebleEffect(Attr _attr, float _rate) {
		if (_rate == 0.0f) {
			feebleEffectRate = 0.0f;
			feebleEffectIconTr.gameObject.SetActive(false);
		}
		else {
			feebleEffectAttr = _attr;
			feebleEffectRate = _rate;
			SetEnvEffectIcon(feebleEffectAttr, feebleEffectIconTr);
			if (_attr == icreaseEffectAttr) {
				SetIcreaseEffect(_attr, 0.0f);
			}
		}
	}
	
	public float GetFeebleEffect(Attr _attr) {
		if (feebleEffectAttr == _attr) {
			return feebleEffectRate;
		} else {
			return 0.0f;
		}
	}
	
	/// <summary>
	/// Places the icon by attribute; an attribute not listed ends up at the local origin. Both
	/// icons are shown at half scale.
	/// </summary>
	void SetEnvEffectIcon(Attr attr, Transform tr) {
		Vector3 _local;
		_local = new Vector3();
		tr.gameObject.SetActive(true);
		switch(attr) {
		case Attr.Fire:
			_local = new Vector3(416.5f ,-43, -1);
			break;
		case Attr.Water:
			_local = new Vector3(427.5f ,-63, -1);
			break;
		case Attr.Wind:
			_local = new Vector3(403.5f ,-63, -1);
			break;
		case Attr.Light:
			_local = new Vector3(451 ,-43, -1);
			break;
		case Attr.Dark:
			_local = new Vector3(451 ,-63, -1);
			break;
		}
		tr.localPosition = _local;
		tr.localScale = new Vector3(0.5f, 0.5f, 1);
	}
}
