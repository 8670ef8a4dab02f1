/*
 * Plays the quest or guild-battle clear screen. Start loads the clear assets and SWF clips, then
 * StartCore plays the banner. A tap lets the banner finish, and CreateWindowUI then counts up
 * gacha points and experience, lays out the dropped icons, and ends with ShowButtons. Alongside
 * this, SyncResultToServer sends the result to the server and retries until it succeeds. It then
 * waits for resultInfoShowable before showing the GP ribbon, the auto-sell board, the BP heal and
 * any message, in that chain. The flags syncComplete, autoSellShowed, healBpShowed,
 * messageShowable and messageShowed are shared between these coroutines and the final tap handler,
 * which calls Finish only when every step is done.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;

public class SWFQuestClear : SWFBase
{
	/// <summary>
	/// Set true only by ShowButtons, after CreateWindowUI has created every drop icon.
	/// SyncResultToServer holds back its display until then, so droppedSeeds and droppedSkills are
	/// already filled when sold prices are written onto them.
	/// </summary>
	public bool resultInfoShowable = false;
	/// <summary>
	/// Shows the healed BP amount. StartHealBpCoroutine scales and moves its parent,
	/// bpHealLabelBase.
	/// </summary>
	public UILabel bpHealLabel;
	public GameObject bpHealLabelBase;
	/// <summary>
	/// Shared by the GP ribbon and the result message: StartShowMessageCoroutine overwrites the GP
	/// text with the message. The label's parent is scaled in, and its grandparent holds the
	/// MovieClipBehaviour that ShowTwincleCoroutineForRibon draws on.
	/// </summary>
	public UILabel gpLabel;

	public GameObject arrowSwf;

	/// <summary>
	/// Set when the server status is success or already_received, or at once for tutorials. Until
	/// then, a tap only opens the communication-wait modal.
	/// </summary>
	public bool syncComplete = false;
	/// <summary>
	/// Set by StartHealBpCoroutine once the heal step ends. Cleared again when the message
	/// coroutine begins, so a second tap cannot start it twice.
	/// </summary>
	bool messageShowable = false;
	bool messageShowed = false;
	bool healBpShowed = false;
	bool autoSellShowed = false;

	public Quest quest;
	MovieClip textMc;

	public GameObject gaugeGo;
	/// <summary>
	/// Index into needExpTable for the level the gauge is drawing. UpdateGauge moves it up by one
	/// each time the gauge fills.
	/// </summary>
	public EncryptInt expIndex;
	public List<float> needExpTable;
	/// <summary>
	/// Experience inside the current table entry, not the total.
	/// </summary>
	public EncryptFloat currentGaugeExp = 0.0f;

	public GameObject dropItemPrefab;
	public GameObject levelupGo;

	public UIPanel f1Panel;
	public UIPanel f2Panel;

	public UILabel gachaPointLabel;
	public UILabel expLabel;
	public UILabel expPercentLabel;
	public UISprite expBarSprite;

	public Transform seedBaseTr;
	public Transform runeBaseTr;
	public Transform itemBaseTr;
	public Transform assetBaseTr;

	public UIGrid rowGrid;
	public GameObject rowSeedGo;
	public GameObject rowGoldGo;
	public GameObject rowSkillGo;
	public GameObject rowItemGo;
	public GameObject rowAssetGo;
	public GameObject rowExpGo;

	public GameObject prayMapGo;

	public GameObject noSeedBaseGo;
	public GameObject noRuneBaseGo;
	public GameObject noItemBaseGo;
	public GameObject noAssetBaseGo;

	/// <summary>
	/// Index 0 is the character texture and index 1 the clear text texture. Start swaps index 1 for
	/// guild battles, and StartCore waits for both before reading them.
	/// </summary>
	string[] assetNames = new string[] {"common/chara_clear", "common/txt-clear"};
	string swfName;
	public UITexture characterTexture;
	public UITexture clearTexture;

	public UILabel autoSellLabel;
	public UITexture autoSellBackTexture;

	/// <summary>
	/// Keyed by the reward key. Each list holds that key's icons in creation order, which is the
	/// order in which SyncResultToServer applies sold prices.
	/// </summary>
	public Dictionary<int, List<DropItemDisplay>> droppedSeeds = new Dictionary<int, List<DropItemDisplay>>();
	public Dictionary<int, List<DropItemDisplay>> droppedSkills = new Dictionary<int, List<DropItemDisplay>>();

	/// <summary>
	/// The expIndex for which a level-up SWF was last shown. It starts at -1 so index 0 can still
	/// show, and it stops the skip path and UpdateGauge from both showing one for the same level.
	/// </summary>
	private int levelupShown = -1;

	/// <summary>
	/// Tutorials skip the server and mark every result step as done, so the final tap can finish at
	/// once.
	/// </summary>
	System.Collections.IEnumerator SyncResultToServer() {
		if (quest.common.IsTutorial ()) {
			syncComplete = true;
			messageShowed = true;
			healBpShowed = true;
			autoSellShowed = true;
			yield break;
		}

		// The URL carries the elapsed quest time plus one flag for each auto-sell option the
		// player switched on. For example, if PlayerPrefs holds a nonzero "skillAutoSellL3", then
		// "&ass3=1" is appended.
		var _url = Setting.getBaseURL	() + quest.questExecuteDocument.s("result_url") + "&time=" + quest.questSec;

		//ここでスキルと素材の自動売却ONを追加
		foreach (var kvs in SingletonAppMonoBehaviour<Common>.instance.cache.consts.docHash("skill_categories"))
		{
			if (PlayerPrefs.GetInt("skillAutoSellL" + kvs.Key, 0) != 0)
			{
				_url += "&ass" + kvs.Key + "=1";
			}
		}

		foreach (var kvs in SingletonAppMonoBehaviour<Common>.instance.cache.consts.docHash("monster_rarities"))
		{
			if (PlayerPrefs.GetInt("monsterAutoSellR" + kvs.Key, 0) != 0)
			{
				_url += "&asm" + kvs.Key + "=1";
			}
		}

		// Each attempt polls once a second until the callback has run. On a null response or
		// another status, it waits 10 seconds and retries with the same URL, with no limit on
		// attempts.
		while(true) {
			var _hasReturned = false;
			// resultDocument and ResponseFilter are updated for any non-null response, even one
			// whose status is neither success nor already_received.
			JSONRequester.GetFromServer(_url, new Action<JSONObject>(delegate(JSONObject _json) {
				if(_json != null) {
					var _jDoc = new Document(_json);
					quest.resultDocument = _jDoc;
					common.ResponseFilter(_jDoc, false, true);
					if(_jDoc.s("status") == "success")
						syncComplete = true;
					else if(_jDoc.s("status") == "already_received")
						syncComplete = true;
				}
				_hasReturned = true;
			}));
			while(!_hasReturned)
				yield return new WaitForSeconds(1.0f);
			// After the sync, display still waits here until ShowButtons releases it.
			if(this.syncComplete) {
				while(!resultInfoShowable) yield return 0;

				// With no message to show, that step counts as done, so the final tap does not
				// wait on it.
				if (!quest.resultDocument.has ("message"))
				{
					messageShowed = true;
				}
				//GPの表示
				var _gp = quest.resultDocument.i("total_gp");
				if (0 < _gp)
				{
					SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-55", 1.0f, 0.0f, 1.0f);
					this.gpLabel.text = string.Format(Localization.instance.Get("C_SWFQUESTCLEAR_INFO_GET_GP"), _gp.ToString("N0"));
					//リボンを出す
					TweenScale.Begin(gpLabel.transform.parent.gameObject, 0.2f, Vector3.one);
					gpLabel.transform.parent.parent.gameObject.SetActive(true);
					StartCoroutine(ShowTwincleCoroutineForRibon(gpLabel.transform.parent.parent.GetComponent<MovieClipBehaviour>()));
				}

				//自動売却の表示
				bool _otherAnimationStarted = false;
				if (quest.resultDocument.has("auto_sell"))
				{
					_otherAnimationStarted = true;
					long selledGachaPoint = quest.resultDocument.doc("auto_sell").l("selled_gacha_point");
					Document droppedSeedGachaPoints = quest.resultDocument.doc("auto_sell").doc("selled_monsters");
					Document droppedSkillGachaPoints = quest.resultDocument.doc("auto_sell").doc("selled_skills");
					//この中は reverse になってる想定
					foreach (var _kvp in droppedSkills)
					{
						// Prices are applied to icons by position and stop at the shorter list.
						// For example, 3 prices for a key with 2 icons (the others hidden by the
						// 14-icon cap) leave the third price unused.
						if (droppedSkillGachaPoints.has(_kvp.Key.ToString()))
						{
							int i = 0;
							foreach (var _price in droppedSkillGachaPoints.ints(_kvp.Key.ToString()))
							{
								if (_kvp.Value.Count <= i) break;
								_kvp.Value[i].UpdateForAutoSell(_price);
								i++;
							}
						}
					}

					foreach (var _kvp in droppedSeeds)
					{
						if (droppedSeedGachaPoints.has(_kvp.Key.ToString()))
						{
							int i = 0;
							foreach (var _price in droppedSeedGachaPoints.ints(_kvp.Key.ToString()))
							{
								if (_kvp.Value.Count <= i) break;
								_kvp.Value[i].UpdateForAutoSell(_price);
								i++;
							}
						}
					}

					SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-15", 1.0f, 0.0f, 1.0f);
					autoSellLabel.text = string.Format(Localization.instance.Get("C_SWFQUESTCLEAR_INFO_AUTO_SELL"), selledGachaPoint.ToString("N0"));
					//アニメスタート
					StartCoroutine(StartAutoSellBoardCoroutine());
				}
				else
				{
					autoSellShowed = true;
				}

				if (!_otherAnimationStarted)
				{
					StartCoroutine(StartHealBpCoroutine());
				}


				yield break;
			}
			yield return new WaitForSeconds(10.0f);
		}
	}

	/// <summary>
	/// Fades in the board background, then the label. Each drops 20 units into its original spot.
	/// After about 0.6 s in all, it marks auto-sell as shown and moves on to the heal-BP step.
	/// </summary>
	public System.Collections.IEnumerator StartAutoSellBoardCoroutine()
	{
		autoSellLabel.transform.parent.gameObject.SetActive(true);
		autoSellLabel.alpha = 0;
		autoSellBackTexture.alpha = 0;
		yield return new WaitForSeconds(0.12333334f);
		TweenAlpha.Begin(autoSellBackTexture.gameObject, 0.12333334f, 1.0f);

		// The position is saved before the offset so the tween returns the board to where it was
		// laid out.
		var _orgPos = autoSellBackTexture.gameObject.transform.localPosition;
		autoSellBackTexture.gameObject.transform.localPosition = autoSellBackTexture.gameObject.transform.localPosition + new Vector3(0, 20.0f, 0);


		TweenPosition.Begin(autoSellBackTexture.gameObject, 0.12333334f, _orgPos);
		yield return new WaitForSeconds(0.09f);
		var _tweenAlphaLabel = TweenAlpha.Begin(autoSellLabel.gameObject, 0.12333334f, 1.0f);
		_orgPos = autoSellLabel.gameObject.transform.localPosition;
		autoSellLabel.gameObject.transform.localPosition = autoSellLabel.gameObject.transform.localPosition + new Vector3(0, 20.0f, 0);

		TweenPosition.Begin(autoSellLabel.gameObject, 0.12333334f, _orgPos);
		yield return new WaitForSeconds(0.39000002f);
		//表示を終了する

		autoSellShowed = true;
		StartCoroutine(StartHealBpCoroutine());
		yield break;
	}


	/// <summary>
	/// Runs after auto-sell or directly from the sync. It animates only for a positive heal,
	/// scaling the label in and raising it 10 units, then drifting 3 more over 1.5 s. Either way it
	/// marks the heal as shown and opens the message step for the next tap.
	/// </summary>
	public System.Collections.IEnumerator StartHealBpCoroutine()
	{
		var _healBp = quest.resultDocument.i("total_heal_bp");
		if (0 < _healBp)
		{
			SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-56", 1.0f, 0.0f, 1.0f);
			this.bpHealLabel.text = "BP +" + _healBp;
			//BPを回復させる
			var _tw = TweenScale.Begin(bpHealLabelBase, 0.2f, UnityEngine.Vector3.one);
			TweenPosition.Begin(bpHealLabelBase, 0.2f, bpHealLabelBase.transform.localPosition + new Vector3(0, 10.0f, 0));
			_tw.onFinished = delegate(UITweener _tween) {
				TweenPosition.Begin(bpHealLabelBase, 1.5f, bpHealLabelBase.transform.localPosition + new Vector3(0, 3.0f, 0));
			};
			yield return new WaitForSeconds(0.39000002f);
		}

		//表示済みにして
		healBpShowed = true;
		//メッセージがあれば表示待ち
		messageShowable = true;
		yield break;
	}

	/// <summary>
	/// Started by a tap from ShowButtons. It fades out the auto-sell board and reuses the GP ribbon
	/// to show the server message.
	/// </summary>
	public System.Collections.IEnumerator StartShowMessageCoroutine()
	{
		messageShowable = false;
		var message = quest.resultDocument.s("message");
		if (message != string.Empty)
		{
			TweenAlpha.Begin(autoSellLabel.gameObject, 0.12333334f, 0.0f);
			TweenAlpha.Begin(autoSellBackTexture.gameObject, 0.12333334f, 0.0f);

			SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-55", 1.0f, 0.0f, 1.0f);
			this.gpLabel.text = message;
			var _tw = TweenScale.Begin(gpLabel.transform.parent.gameObject, 0.2f, Vector3.one);
			// messageShowed is set only when the scale tween finishes, so a tap during the tween
			// does not reach Finish yet.
			_tw.onFinished = delegate(UITweener _tween) {
				messageShowed = true;
			};
			//リボンを出す
			gpLabel.transform.parent.parent.gameObject.SetActive(true);
			StartCoroutine(ShowTwincleCoroutineForRibon(gpLabel.transform.parent.parent.GetComponent<MovieClipBehaviour>()));
		}
		else
		{
			messageShowed = true;
		}
		yield break;
	}

	/// <summary>
	/// Chooses the text SWF and, for guild battles, the battle SWF and its clear text asset. It
	/// then requests both asset bundles and starts StartCore once the movie clips are loaded.
	/// </summary>
	void Start ()
	{
		resultInfoShowable = false;

		swfName = "uniSWF/SWF/questWinText.swf";
		if(quest.isGuildBattle) {
			swfName = "uniSWF/SWF/battleWinText.swf";
			assetNames[1] = "common/txt-win_battle";
		}

		foreach(string _name in assetNames)
			SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName(_name);

		//スワイプしながら読み込みたくはない。
		//背景のSWFが違うので貼り替えるよ
		LoadMovieClips(new string[] { "uniSWF/SWF/questWin.swf", swfName }, () => {
			StartCoroutine(StartCore());
		});
	}

	/// <summary>
	/// Waits for each asset bundle by polling every 0.05 s, resets the result flags, and starts the
	/// server sync. It then sets the music and reward rows by quest mode, builds the background and
	/// text clips, and adds the frame scripts that drive the rest of the screen.
	/// </summary>
	System.Collections.IEnumerator StartCore() {
		foreach(string _name in assetNames) {
			//世にも奇妙な待ち方がある
			while(!SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone(_name))
				yield return new WaitForSeconds(0.05f);
		}

		//ちょっと誰を見ても暇そうだったので
		f1Panel.alpha = 0;
		f2Panel.alpha = 0;
		f1Panel.transform.parent.gameObject.SetActive(true);

		// The flags are reset before the sync starts, because the tutorial path sets them at once.
		syncComplete = false;
		messageShowed = false;
		messageShowable = false;
		healBpShowed = false;
		autoSellShowed = false;
		characterTexture.mainTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture> (assetNames[0]);
		clearTexture.mainTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture> (assetNames[1]);

		//先にJSから畳みかけよう、と言うのが伝統です
		StartCoroutine("SyncResultToServer");

		// A quest shows every row. A raid hides the skill and item rows, and any other mode also
		// hides the seed row. The grid is then repositioned and moved to y = -150 for the shorter
		// list.
		if(quest.mode == "quest") {
			SingletonAppMonoBehaviour<Common>.instance.audioManager.PlayBGM("sound/J-2", false);
		}
		else if(quest.mode == "raid") {
			SingletonAppMonoBehaviour<Common>.instance.audioManager.PlayBGM("sound/J-4", false);
			rowSkillGo.SetActive(false);
			rowItemGo.SetActive(false);

			rowGrid.Reposition();
			Vector3 _pos = rowGrid.transform.localPosition;
			_pos.y = -150.0f;
			rowGrid.transform.localPosition = _pos;
		}
		else {
			SingletonAppMonoBehaviour<Common>.instance.audioManager.PlayBGM("sound/J-4", false);
			rowSeedGo.SetActive(false);
			rowSkillGo.SetActive(false);
			rowItemGo.SetActive(false);

			rowGrid.Reposition();
			Vector3 _pos = rowGrid.transform.localPosition;
			_pos.y = -150.0f;
			rowGrid.transform.localPosition = _pos;
		}

		root = new MovieClip("uniSWF/SWF/questWin.swf:root");
		this.root.looping = false;

		textMc = new MovieClip(swfName + ":root");

		//Script_01_mcの右下が開始48フレームのみの表示
		var _textMc = textMc.getChildAt<MovieClip>(0);
		_textMc.setFrame(18);
		for(var _i = 0; _i < _textMc.numChildren; _i++) {
			var _n = _textMc.getChildAt(_i);
			if(_n is MovieClip) ((MovieClip) _n).looping = false;
		}

		// Each frame script first registers an empty delegate on its own frame, then acts. This
		// one halts the text clip at frame 12.
		textMc.addFrameScript(12, delegate(CEvent e) {
			textMc.addFrameScript(12, delegate(CEvent _e) {});
			textMc.stop();
		});


		_textMc.setFrame(1);
		textMc.getChildAt<MovieClip>(0).looping = false;
		textMc.looping = false;
		textMc.setFrame(1);

		canvas.stage.addChild(root);
		canvas.stage.addChild(textMc);

		// Frame 19 starts the sparkles and fireworks. Frame 25 halts the banner and waits for a
		// tap, and frame 39 halts it again, drops the text clip and opens the result window.
		root.addFrameScript(19, delegate(CEvent e) {
			root.addFrameScript(19, delegate(CEvent _e) {});

			ShowTwincle(2);
			ShowFirework(1);
		});
		root.addFrameScript(25, delegate(CEvent e) {
			root.addFrameScript(25, delegate(CEvent _e) {});
			root.stop();
			StartCoroutine(AfterClearShown());
		});
		root.addFrameScript(39, delegate(CEvent e) {

			root.addFrameScript(39, delegate(CEvent _e) {});
			root.stop();

			canvas.stage.removeChild(textMc);

			StartCoroutine(CreateWindowUI());
		});
	}

	/// <summary>
	/// Arms a one-shot tap. The tap clears onClick, stops the sparkles and resumes both clips,
	/// which then run on to frame 39.
	/// </summary>
	IEnumerator AfterClearShown() {
		onClick = delegate()
		{
			onClick = null;
			StopTwincle();
			root.play();
			textMc.play();
		};
		yield break;
	}

	/// <summary>
	/// Does nothing once the object has been destroyed. Otherwise it removes both panels, the
	/// fireworks and both clips from the stage.
	/// </summary>
	public void Terminate() {
		if(hasBeenDestroyed) return;
		Destroy(f1Panel.gameObject);
		Destroy(f2Panel.gameObject);
		StopFirework();

		canvas.stage.removeChild(textMc);
		canvas.stage.removeChild(root);
	}

	/// <summary>
	/// Fades in the two panels one after the other, then shows gacha points, experience, seed,
	/// skill, item and asset drops, and the pray map in order, ending with ShowButtons. A tap sets
	/// canceled, which cuts short the current count-up or drop delays.
	/// </summary>
	IEnumerator CreateWindowUI() {

		var _delay = 0.4f;
		var _duration = 0.7f;

		f1Panel.alpha = 0;
		f2Panel.alpha = 0;

		this.f1Panel.gameObject.SetActive(true);
		TweenAlpha.Begin(this.f1Panel.gameObject, _duration , 1.0f);
		if(fireworkBaseTr != null)
		{
			Vector3 _pos = this.fireworkBaseTr.localPosition;
			_pos.z = 1.0f;
			this.fireworkBaseTr.localPosition = _pos;
		}

		yield return new WaitForSeconds(_duration);
		this.f2Panel.gameObject.SetActive(true);
		TweenAlpha.Begin(this.f2Panel.gameObject, _duration, 1.0f);

		yield return new WaitForSeconds(_duration);

		_duration = 0.3f;

		var canceled = false;
		onClick = delegate() { canceled = true; };

		var _exp = quest.questExecuteDocument.i("exp");
		var _userDoc = quest.questExecuteDocument.doc("user");

		// The level table and starting experience come from the quest's user document. UpdateGauge
		// needs both set before it runs.
		needExpTable = _userDoc.floats("exp_table");

		currentGaugeExp = _userDoc.f("current_exp");

		expIndex = new EncryptInt(0);
		UpdateGauge();

		if(quest.questExecuteDocument.gachaPointRewards <= 0) {
			gachaPointLabel.text = Localization.instance.Get("COMMON_STATE_NONE");
			SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-15", 1.0f, 0.0f, 1.0f);
		} else {
			var _value = 0;

			// Counts 12 per 0.05 s tick, or rewards/70 above 500 so large totals take about 70
			// ticks. For example, 1400 points go up 20 per tick for 70 ticks, about 3.5 s.
			var _incr = 12;
			if(500 < quest.questExecuteDocument.gachaPointRewards)
				_incr = quest.questExecuteDocument.gachaPointRewards / 70;

			while(_value < quest.questExecuteDocument.gachaPointRewards) {
				_value = Mathf.Min(quest.questExecuteDocument.gachaPointRewards, _value + _incr);
				gachaPointLabel.text = _value.ToString("N0");
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-15", 1.0f, 0.0f, 1.0f);
				yield return new WaitForSeconds(0.05f);

				// Checked after each tick's wait. A tap jumps the label to the full amount.
				if(canceled) {
					canceled = false;
					gachaPointLabel.text = quest.questExecuteDocument.gachaPointRewards.ToString("N0");
					break;
				}
			}
		}

		yield return new WaitForSeconds(_delay);

		// With no experience, the gauge and arrow are hidden and the label moves 115 units right
		// to fill the space.
		if(_exp <= 0) {
			this.arrowSwf.SetActive(false);
			this.gaugeGo.SetActive(false);

			expLabel.text = Localization.instance.Get("COMMON_STATE_NONE");
			expLabel.transform.localPosition += new Vector3(115.0f, 0.0f, 0.0f);
			SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-5", 1.0f, 0.0f, 1.0f);
		} else {
			this.arrowSwf.SetActive(true);
			this.gaugeGo.SetActive(true);
			UpdateGauge();

			var _value = 0;

			// Same scheme as gacha points but with a step of 7. For example, 350 exp takes 50
			// ticks, and 1400 exp goes up 20 per tick.
			var _incr = 7;
			if(500 < _exp)
				_incr = _exp / 70;

			while(_value < _exp) {
				if(canceled) {
					canceled = false;
					var _resultExp = _userDoc.f("current_exp") + _exp;

					// On skip, if the result reaches the first table entry, the gauge advances
					// through each entry the result covers, stopping at the last table index.
					// Each covered entry is subtracted. For example, with table [100,200,300],
					// current 50 and exp 400, the result is 450, the gauge shows 450-300 = 150,
					// and the index becomes 2.
					if(needExpTable[0] <= _resultExp) {
						float _totalNeededExp = 0;
						int _level = 0;
						while (_level < needExpTable.Count-1 && _totalNeededExp + needExpTable[_level] <= _resultExp) {
							_totalNeededExp += needExpTable[_level];
							_level++;
						}
						currentGaugeExp = _resultExp - _totalNeededExp;
						expIndex = new EncryptInt(_level);
						ShowLevelup();
					} else {
						// Below the first table entry, the gauge simply shows the starting
						// experience plus the gain.
						currentGaugeExp = _userDoc.f("current_exp") + _exp;
					}
					expLabel.text = _exp.ToString("N0");
					UpdateGauge();

					break;
				}

				yield return new WaitForSeconds(0.05f);

				var _before = _value;
				_value = Mathf.Min(_exp, _value + _incr);

				// The gauge grows by this tick's step, and UpdateGauge handles any rollover. For
				// example, with table[0] = 100, current 95 and a step of 7, it reaches 102 and
				// shows 100%; current becomes 2 and the index moves to 1.
				currentGaugeExp += _value - _before;
				UpdateGauge();
				expLabel.text = _value.ToString("N0");
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-5", 1.0f, 0.0f, 1.0f);
			}
		}

		yield return new WaitForSeconds(_delay);

		// The count covers one row only and is reset before the skill row.
		int _displayedCount = 0;
		bool _shouldBreak = false;
		DropItemDisplay _droppedIcon;
		GameObject _obj;
        
		if(this.rowSeedGo.activeInHierarchy) {
			canceled = false;
			if(0 < quest.questExecuteDocument.seedRewards.Count) {
				foreach(var _kvp in quest.questExecuteDocument.seedRewards) {
					for(int i = 0; i < _kvp.Value; i++) {
						int maxShowableDropItemNum = 14;
						// The 14th icon is a "more" icon with id -1 and full scale instead of a
						// zoom-in, and the row stops. So at most 13 real icons appear.
						if(maxShowableDropItemNum <= ++_displayedCount) {
							_droppedIcon = CreateDropItem("seed", -1);
							_droppedIcon.gameObject.transform.localScale = Vector3.one;
							_shouldBreak = true;
							break;
						}

						_droppedIcon = CreateDropItem("seed", _kvp.Key);
						//出現したモンスターリストに追加する
						if (!droppedSeeds.ContainsKey(_kvp.Key))
						{
							droppedSeeds.Add(_kvp.Key, new List<DropItemDisplay>());
						}
						droppedSeeds[_kvp.Key].Add(_droppedIcon);

						_obj = _droppedIcon.gameObject;
						SingletonAppMonoBehaviour<Common>.instance.TweenZoomIn(_obj, null, null);
						SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-5", 1.0f, 0.0f, 1.0f);
						// After a tap, the remaining icons in the row appear without waiting.
						if(!canceled)
							yield return new WaitForSeconds(_delay);
					}

					if(_shouldBreak) break;
				}
			} else {
				noSeedBaseGo.SetActive(true);
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-5", 1.0f, 0.0f, 1.0f);
                yield return new WaitForSeconds(_delay);
			}
		}

		_displayedCount = 0;
		_shouldBreak = false;
		if(this.rowSkillGo.activeInHierarchy) {
			canceled = false;
			if(0 < quest.questExecuteDocument.skillRewards.Count) {
				foreach(var _kvp in quest.questExecuteDocument.skillRewards) {
					for(int i = 0; i < _kvp.Value; i++) {
						int maxShowableDropItemNum = 14;
						if(maxShowableDropItemNum <= ++_displayedCount) {
							_droppedIcon = CreateDropItem("skill", -1);
							_droppedIcon.gameObject.transform.localScale = Vector3.one;
							_shouldBreak = true;
							break;
						}

						_droppedIcon = CreateDropItem("skill", _kvp.Key);
						//出現したスキルリストに追加する
						if (!droppedSkills.ContainsKey(_kvp.Key))
						{
							droppedSkills.Add(_kvp.Key, new List<DropItemDisplay>());
						}
						droppedSkills[_kvp.Key].Add(_droppedIcon);

						_obj = _droppedIcon.gameObject;
						SingletonAppMonoBehaviour<Common>.instance.TweenZoomIn(_obj, null, null);
						SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-5", 1.0f, 0.0f, 1.0f);
						if(!canceled)
							yield return new WaitForSeconds(_delay);
					}

					if(_shouldBreak) break;
				}
			} else {
				noRuneBaseGo.SetActive(true);
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-5", 1.0f, 0.0f, 1.0f);
				yield return new WaitForSeconds(_delay);
			}
		}

		// canceled is not reset for this row, so a tap made earlier in the skill row also skips
		// these waits.
		if(this.rowItemGo.activeInHierarchy) {
			if(0 < quest.questExecuteDocument.powerupItemRewards.Count) {
				foreach(var _kvp in quest.questExecuteDocument.powerupItemRewards) {
					_obj = CreateDropItem("item", _kvp.Key, _kvp.Value).gameObject;
					SingletonAppMonoBehaviour<Common>.instance.TweenZoomIn(_obj, null, null);
					SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-5", 1.0f, 0.0f, 1.0f);
					if(!canceled)
						yield return new WaitForSeconds(_delay);
				}
			} else {
				noItemBaseGo.SetActive(true);
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-5", 1.0f, 0.0f, 1.0f);
				yield return new WaitForSeconds(_delay);
			}
		}

		if(this.rowAssetGo.activeInHierarchy) {
			// Guild assets appear as one icon that carries the amount.
			if(0 < quest.questExecuteDocument.guildAssetRewards) {
				_obj = CreateDropItem("guild_asset", 0, quest.questExecuteDocument.guildAssetRewards).gameObject;
				SingletonAppMonoBehaviour<Common>.instance.TweenZoomIn(_obj, null, null);
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-5", 1.0f, 0.0f, 1.0f);
				yield return new WaitForSeconds(_delay);
			} else {
				noAssetBaseGo.SetActive(true);
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-5", 1.0f, 0.0f, 1.0f);
			}
		}

		if(quest.questExecuteDocument.has("pray_map")) {

			var _i = 1;
			// Entries fill the children "Base/1", "Base/2" and so on in order. The text uses NGUI
			// color markup, and a divider line appears after each entry except the last.
			foreach(var _doc in quest.questExecuteDocument.docs("pray_map")) {
				var tr = prayMapGo.transform.Find("Base/" + _i.ToString());
				tr.Find("Title").GetComponent<UILabel>().text = string.Format("[{0}]{1}[-]", _doc.s("color"), _doc.s("name"));
				tr.Find("Val").GetComponent<UILabel>().text = _doc.s("pray");
				tr.gameObject.SetActive(true);

				if(_i != quest.questExecuteDocument.docs("pray_map").Count) {
					prayMapGo.transform.Find("Base/" + "Line" + _i.ToString()).gameObject.SetActive(true);
				}

				_i++;
			}

			var tw = TweenAlpha.Begin(prayMapGo, 0.20f , 1.0f);
			bool _shownPrayMap = false;
			// The window waits for the fade-in to finish before the final tap handler is
			// installed.
			tw.onFinished = delegate(UITweener _tween) {
				_shownPrayMap = true;
			};
			while(!_shownPrayMap) yield return 0;
		}
		else
		{
			prayMapGo.SetActive(false);
		}

		ShowButtons();
	}

	/// <summary>
	/// Progress is the gauge experience divided by the current table entry. At most one rollover
	/// happens per call: the entry is subtracted, the level-up is shown and the index moves up. The
	/// percent is truncated, so 0.999 shows 99%.
	/// </summary>
	void UpdateGauge() {
		var _progress = currentGaugeExp / needExpTable[expIndex];

		if(1.0f <= _progress)
		{
			_progress = 1.0f;
			currentGaugeExp -= needExpTable[expIndex];
			ShowLevelup ();
			expIndex += 1;
		}

		this.expPercentLabel.text = ((int)(_progress * 100.0f)).ToString("N0") + "%";
		this.expBarSprite.fillAmount = _progress;
	}

	/// <summary>
	/// Shows at most once for each expIndex value. It moves the SWF 18 units right, plus 37.5 more
	/// when screenRatio is above 1, and plays a sound at its frame 2.
	/// </summary>
	void ShowLevelup() {
		if(levelupShown == expIndex) return;
		levelupShown = expIndex;

		var _swf = SingletonAppMonoBehaviour<Common>.instance.ShowSWF (this.transform, "uniSWF/SWF/mainCharactorLevelup.swf", "levelUp_mc", 37);
		var _pos = _swf.transform.localPosition;
		_pos.x += 18.0f;
		if (1.0f < SingletonAppMonoBehaviour<Common>.instance.screenRatio)
			_pos.x += 37.5f;
		_swf.transform.localPosition = _pos;
		_swf.destroiable = false;
		_swf.AddFrameScript(2, delegate() {
			SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-45", 1.0f, 0.0f, 1.0f);
		});
	}

	/// <summary>
	/// Creates a drop icon under the row's base. Its x is ix * -32 - 15, where ix is the base's
	/// child count before adding, minus one; for example, 3 children give ix 2 and x = -79. Seeds
	/// and skills wrap to a second line from ix 7, and items from ix 5, by raising y and
	/// subtracting the wrap count. Beyond ix 4, the base shrinks to 0.825. An unknown key returns
	/// null.
	/// </summary>
	DropItemDisplay CreateDropItem(string _key, int _id, int _count = 0) {
		const float xDef = -32.0f;
		Transform _baseTr = null;
		float _yDef = 0.0f;
		int _ix;
		int _xDefNum = 7;
		switch(_key) {
			case "seed":  _baseTr = this.seedBaseTr; _ix = _baseTr.childCount - 1;
				if(4 < _ix)
					TweenScale.Begin(_baseTr.gameObject, 0.2f, new Vector3(0.825f, 0.825f, 1.0f));
				if(_xDefNum <= _ix) {
					_yDef = 25.0f;
					_ix -= _xDefNum;
				}

				
				break;
			case "skill": _baseTr = this.runeBaseTr; _ix = _baseTr.childCount - 1;
				if(4 < _ix)
					TweenScale.Begin(_baseTr.gameObject, 0.2f, new Vector3(0.825f, 0.825f, 1.0f));
				if(_xDefNum <= _ix) {
					_yDef = 20.0f;
					_ix -= _xDefNum;
				}
				break;
			case "item": 
				_xDefNum = 5;
				_baseTr = this.itemBaseTr; _ix = _baseTr.childCount - 1;
				if(4 < _ix)
					TweenScale.Begin(_baseTr.gameObject, 0.2f, new Vector3(0.825f, 0.825f, 1.0f));
				if(_xDefNum <= _ix) {
					_yDef = 20.0f;
					_ix -= _xDefNum;
				}
				break;
			case "guild_asset": _baseTr = this.assetBaseTr; _ix = _baseTr.childCount - 1; break;
			default: return null;
		}

		var _offset = new Vector3(_ix * xDef - 15.0f, _yDef, -1.0f);

		var _obj = (GameObject) SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(dropItemPrefab);
		_obj.transform.parent = _baseTr;
		_obj.transform.localPosition = _offset;
		// Created at zero scale so the caller's zoom-in tween can grow it. The "more" icon is set
		// to full scale by its caller instead.
		_obj.transform.localScale = Vector3.zero;

		DropItemDisplay _errorCatcher = _obj.GetComponent<DropItemDisplay>();
		// Id -1 marks the "more" icon, which shows only a label and no image.
		if(_id == -1) {
			_errorCatcher.UpdateLabel(Localization.instance.Get("COMMON_CONST_MORE"));
			return _errorCatcher;
		}

		switch(_key) {
			case "seed":  _errorCatcher.UpdateTexture("monster/monster_square_" + _id.ToString()); break;
			case "skill": _errorCatcher.UpdateSprite("questdrop_skill_" + _id.ToString()); break;
			case "item":  _errorCatcher.UpdateSprite("questdrop_powerup_item_" + _id.ToString(), _count); break;
			case "guild_asset":  _errorCatcher.UpdateSprite("questdrop_material", _count); break;
			default: break;
		}
		return _errorCatcher;
	}

	/// <summary>
	/// Unless the result asks for no sparkles, this adds four sparkle clips every 0.3 s at random
	/// positions, x from 0 to 1136 and y from 400 to 640. Each clip removes itself at its frame 10,
	/// and the loop has no exit of its own.
	/// </summary>
	protected IEnumerator ShowTwincleCoroutineForRibon(MovieClipBehaviour _parent) {
		if (quest.resultDocument.b("no_ribon_twincle")) yield break;/* GPとかドーンと表示したい時用*/
		var _baseMc = new MovieClip();
		_parent.stage.addChild(_baseMc);

		while(true) {
			for(var _i = 0; _i < 4; _i++) {
				var _mc = new MovieClip("uniSWF/SWF/twincle.swf:twincle_mc");
				_mc.addFrameScript(10, delegate(CEvent e) {
					_baseMc.removeChild((MovieClip)e.target);
				});
				_mc.x = UnityEngine.Random.Range(0, 568*2);
				_mc.y = UnityEngine.Random.Range(200*2, 320*2);
				_baseMc.addChild(_mc);
			}
			yield return new WaitForSeconds(0.3f);
		}
	}

	/// <summary>
	/// Releases the held result display and installs the final tap handler. Before the sync
	/// completes, a tap shows a wait modal. Afterwards it finishes once all three result steps are
	/// shown, or starts the message when it is ready. Any other tap is ignored while an animation
	/// is still playing.
	/// </summary>
	void ShowButtons() {
		resultInfoShowable = true;
		this.onClick = delegate () {
			if (this.syncComplete)
			{
				if (this.autoSellShowed && this.healBpShowed && this.messageShowed)
				{
					Finish();
				}
				else if (this.messageShowable && !this.messageShowed)
				{
					StartCoroutine(StartShowMessageCoroutine());
				}
			}
			else
			{
				common.modal.ShowOkModal(Localization.instance.Get("C_SWFQUESTCLEAR_TITLE_COMMUNICATION_WAIT"),
				                         Localization.instance.Get("C_SWFQUESTCLEAR_INFO_COMMUNICATION_WAIT"), null);
			}
		};
	}
}
