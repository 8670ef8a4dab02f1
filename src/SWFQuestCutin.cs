/*
 * Plays a chained cut-in sequence during a quest. Each ShowCutin call adds a unit-and-monster
 * animation, advances a ring counter and adds to an attack total. The first call of a sequence
 * pauses the quest through Init. The chain ends through ShowWhiteOut, which starts ShowAttack
 * once, in three cases: a one-second real-time timer that restarts on every call runs out, a sixth
 * call arrives, or the ring animation stops at its fifth mark. ShowAttack picks an effect tier
 * from the total, spawns effects under tempTr, restores the HUD and starts EnDamage on the quest.
 * Start creates baseMc and hudMc, which every later step draws into.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.events;

public partial class SWFQuestCutin : SWFBase {
	public Quest quest;
	public Transform tempTr;
	public GameObject skillBgPrefab;
	public GameObject currentSkillBg;
	public GameObject skillLabelBaseGo;
	public UILabel skillLabel;
	public GameObject protectGo;
	public UIPanel tempPanel;
	public MovieClip currentMc;
	public MovieClip ringStringMc;
	public MovieClip skillStringMc;
	public MovieClip baseMc;
	public MovieClip hudMc;
	/// <summary>
	/// True from Init until ShowWhiteOut; while false, ShowCutin returns early and ShowWhiteOut
	/// does nothing.
	/// </summary>
	public bool chainable;
	/// <summary>
	/// Set by the first ShowCutin and cleared only in Terminate, so Init runs once per sequence.
	/// </summary>
	public bool showing;
	public UILabel attackLabel;
	/// <summary>
	/// Position in the current chain, counted from 1 and reset by Init; it indexes attackRates and
	/// rsFrames.
	/// </summary>
	public EncryptInt chain = 0;
	/// <summary>
	/// Running total of scaled attack for the chain; ShowAttack uses it to choose the effect tier
	/// and sound.
	/// </summary>
	public EncryptInt attackPower = 0;
	public List<SeedControllerPanel> seedControllerPanels;
	public bool loaded;
	public GameObject overlayGo;
	public GameObject groundEffectPrefab;
	public GameObject optionEffectPrefab;
	public GameObject lv1EffectPrefab;
	public GameObject lv2EffectPrefab;
	public GameObject lv3EffectPrefab;
	public GameObject lv4EffectPrefab;
	public GameObject lv5EffectPrefab;
	public bool isParalysisAvailable;
	public int  isParalysis2Count;
	public int  isExtendTimeCount;

	public bool IsChainable() {
		return chainable;
	}

	public bool IsCalling() {
		return showing;
	}

	/// <summary>
	/// The yield break returns at once, so loaded becomes true only when the LoadMovieClips
	/// callback runs, not when this coroutine ends.
	/// </summary>
	public IEnumerator Prepare(Quest _quest) {
		quest = _quest;
		LoadMovieClips(new string[]{
			"uniSWF/SWF/cutin.swf",
			"uniSWF/SWF/ringString.swf",
			"uniSWF/SWF/whiteout.swf"},
		()=>{
			loaded = true;
		});

		yield break;

	}
	void Start() {
		protectGo.SetActive(false);
		baseMc = new MovieClip();
		hudMc = new MovieClip();
		canvas.stage.addChild(baseMc);
		canvas.stage.addChild(hudMc);
	}
	/// <summary>
	/// Resets the per-chain state and destroys effects left under tempTr by an earlier attack.
	/// </summary>
	void Init() {
		gameObject.SetActive(true);
		quest.Pause();
		chainable = true;
		chain = 0;
		protectGo.SetActive(true);
		overlayGo.SetActive(true);
		seedControllerPanels = new List<SeedControllerPanel>();
		attackLabel.text = string.Empty;
		attackPower = 0;
		ClearTempTr();
	}

	public void ShowCutin(SeedControllerPanel _seedControllerPanel) {
		common.message.gameObject.SetActive(false);
		if(!showing) Init();
		showing = true;
		// Restarting WaitForChain by name gives the player another full second after every cut-in.
		if(chainable) {
			StopCoroutine("WaitForChain");
			StartCoroutine("WaitForChain");
		} else {
			return;
		}

		skillLabelBaseGo.SetActive(false);

		common.audioManager.PlaySE("sound/S-39");
		chain++;

		MovieClip mc;
		// Clips alternate with the chain position: call 1 uses odd_mc, call 2 uses even_mc.
		if(chain % 2 == 0) { mc = new MovieClip("uniSWF/SWF/cutin.swf:even_mc"); mc.looping = false;
		} else             { mc = new MovieClip("uniSWF/SWF/cutin.swf:odd_mc"); mc.looping = false;  }

		// A sixth call never shows its clip or adds attack and ends the chain at once; this also
		// keeps chain-1 inside the five-entry attackRates.
		if(5 < chain) {
			ShowWhiteOut();
			return;
		}
		if(currentMc != null) {
			baseMc.removeChild(currentMc);
		}

		float scale = 1.0f;
		if (SingletonAppMonoBehaviour<AssetResources>.instance.shouldHdpi) {
			scale = 16.0f / 12.0f;
		}

		string textureName;
		string textureFileName;
		Texture texture;
		pumpkin.display.Sprite sprite;

		var unitDoc = _seedControllerPanel.unitDocument;
		textureFileName = unitDoc.s("id", string.Empty);
		Material mat = new Material(Shader.Find("Custom/ChromaPack/TransParent"));
		textureName = "unit/unit_large_" + textureFileName;
		texture = quest.textures[textureName];
		mat.mainTexture = texture;

		// Child 2 of the clip holds the unit sprite and child 1 holds the monster sprite.
		sprite = mc.getChildAt<MovieClip>(2).getChildAt<pumpkin.display.Sprite>(0);
		sprite.graphics.clear();
		sprite.x = unitDoc.f("cutin_x");
		sprite.y = unitDoc.f("cutin_y");
		float unitCutinScale = unitDoc.f("cutin_scale", 1.3f);
		// The unit quad is 570x640 times both scales. With the default 1.3 and the HDPI factor
		// 16/12, that is about 988x1109.
		sprite.graphics.drawRectUV(mat, new Rect(0,0,1f,1f), new Rect(0,0,(float)570*unitCutinScale*scale, 640*unitCutinScale*scale));

		// モンスター
		var monsterDoc = _seedControllerPanel.monsterDocument;
		textureFileName = monsterDoc.s("id", string.Empty);
		textureName = "monster/monster_large_ns_" + textureFileName;
		texture = quest.textures[textureName];

		sprite = mc.getChildAt<MovieClip>(1).getChildAt<pumpkin.display.Sprite>(0);
		sprite.graphics.clear();
		sprite.x = monsterDoc.f("cutin_x");
		sprite.y = monsterDoc.f("cutin_y");
		float monsterCutinScale = monsterDoc.f("cutin_scale", 1.3f);
		// Unlike the unit, the monster quad takes its size from its own texture.
		sprite.graphics.drawRectUV(texture, new Rect(0,0,1f,1f), new Rect(0,0,texture.width*monsterCutinScale*scale, texture.height*monsterCutinScale*scale));

		baseMc.addChild(mc);
		mc.gotoAndPlay(1);
		ShowRingString();
		ShowTwincle(2);
		currentMc = mc;
		seedControllerPanels.Add(_seedControllerPanel);
		float[] attackRates = new float[]{1.0f, 1.1f, 1.2f, 1.3f, 1.4f};

		var at = monsterDoc.i("seed_at", 0);
		// Each factor truncates to int. For example, seed_at 1000 with a quest rate of 1.2 gives
		// 1200, and an attribute rate of 1.5 gives 1800. At chain 3 that adds (int)(1800*1.2) =
		// 2160.
		at = (int)(at * quest.document.f("seed_atack_rate", 1f));

		//QuestからDictionary→AtackPowerで配る
		var attributeRatesDoc = quest.questExecuteDocument.doc("seed_attribute_rates");
		at = (int)(at * attributeRatesDoc.f("seed_at_rate", 1f));
		attackPower = attackPower + (int)(at * attackRates[chain-1]);

		UpdateLabel();
		StartCoroutine(ShowSkillString(monsterDoc));
	}

	/// <summary>
	/// Starts the label at x 200, squashed to a height scale of 1, then tweens it over 0.1s to x
	/// 507 at full 64x64 scale. N0 adds group separators, for example 12,345.
	/// </summary>
	void UpdateLabel() {
		float z = common.transform.Find("HUD0").transform.position.z;
		attackLabel.transform.localPosition = new Vector3(200f, -55f, z);
		attackLabel.transform.localScale    = new Vector3(64f, 1f, 1f);
		TweenPosition.Begin(attackLabel.gameObject, 0.1f, new Vector3(507f, -55f, -100f));
		TweenScale.Begin(attackLabel.gameObject, 0.1f, new Vector3(64f, 64f, 1f));
		attackLabel.text = string.Format("ATK. {0}", attackPower.ToString("N0"));
	}

	/// <summary>
	/// Replaces the previous ring clip and plays it from one frame after the last mark to the mark
	/// for this chain. For example, chain 2 plays frames 31 to 60. The frame script swaps itself
	/// for an empty one so it fires only once, and at chain 5 the stop also triggers the whiteout.
	/// </summary>
	void ShowRingString() {
		if(ringStringMc != null) {
			hudMc.removeChild(ringStringMc);
		}
		ringStringMc = new MovieClip("uniSWF/SWF/ringString.swf:root");
		ringStringMc.looping = false;
		int[] rsFrames = new int[]{0, 30, 60, 90, 120, 150};
		int f = rsFrames[chain];
		ringStringMc.addFrameScript(f, (CEvent e)=>{
			ringStringMc.addFrameScript(f, (CEvent _e)=>{});
			ringStringMc.stop();
			if(5 <= chain) {
				ShowWhiteOut();
			}
		});
		f = rsFrames[chain-1]+1;
		ringStringMc.gotoAndPlay(f);

		hudMc.addChild(ringStringMc);
	}

	/// <summary>
	/// The old skill background is destroyed before the 0.1s wait, and a new one is made after it.
	/// </summary>
	IEnumerator ShowSkillString(Document _document) {
		float _value             = _document.f("seed_skill_value");
		float _value2            = _document.f("seed_skill_value2");
		int   _skillId           = _document.i("seed_skill_id");
		string _percentStr       = quest.questExecuteDocument.doc("seed_attribute_rates").s("seed_skill_value_percent", string.Empty);
		// When the attribute rates name a suffix and the monster document has the suffixed key,
		// that value replaces the base skill value.
		if(_percentStr != string.Empty && _document.has("seed_skill_value_" + _percentStr)){
			_value = _document.f("seed_skill_value_" + _percentStr);
		}
		if(_percentStr != string.Empty && _document.has("seed_skill_value2_" + _percentStr)){
			_value2 = _document.f("seed_skill_value2_" + _percentStr);
		}
		if(currentSkillBg != null) {
			Destroy(currentSkillBg);
			currentSkillBg = null;
		}
		yield return new WaitForSeconds(0.1f);
		string animationMessage = SeedSkill.AnimationMessage((SeedSkill.Type)_skillId, _value, _value2);
		// The banner shows only when the skill has a message and IsSkillActive accepts it.
		if(animationMessage == string.Empty || ! IsSkillActive(_skillId, _value)) {
			skillLabelBaseGo.SetActive(false);
		} else {
			skillLabelBaseGo.SetActive(true);
			currentSkillBg = (GameObject)Instantiate(skillBgPrefab);
			currentSkillBg.transform.parent = skillLabelBaseGo.transform;
			currentSkillBg.transform.localPosition = new Vector3(-300f, 22f, 0);
			currentSkillBg.SetActive(true);
			currentSkillBg.GetComponent<MovieClipBehaviour>().movieClip.gotoAndPlay(1);
			skillLabel.text = animationMessage;
		}
	}

	/// <summary>
	/// Skill 7 is active when any monster's weakRate exceeds 1 minus the value; a value of 0.3
	/// gives a threshold of 0.7. Skills 8, 50 and 51 depend on the counters and the wave time
	/// limit, and any other id counts as active.
	/// </summary>
	bool IsSkillActive(int _skillId, float _value) {
		switch(_skillId) {
		case 7:
			_value = 1f - _value;
			foreach(Monster m in quest.monsters)
				if(_value < m.weakRate)
					return true;
			return false;
		case 8:
			return isParalysisAvailable;
		case 50:
			return isParalysis2Count < 2;
		case 51:
			return (isExtendTimeCount == 0) && quest.CurrentWaveConf.Has("time_limit");
		}
		return true;
	}

	/// <summary>
	/// Uses realtimeSinceStartup, which Time.timeScale does not affect. In a tutorial the timer
	/// never fires, so only the sixth call or the ring can end the chain.
	/// </summary>
	IEnumerator WaitForChain() {
		if(! quest.common.IsTutorial()) {
			var start = Time.realtimeSinceStartup;
			while(Time.realtimeSinceStartup < start + 1.0f) yield return 0;
			ShowWhiteOut();
		}
	}

	/// <summary>
	/// The timer, the sixth call and the ring frame script can all reach this method; the chainable
	/// check lets only the first one start ShowAttack.
	/// </summary>
	void ShowWhiteOut() {
		if(!chainable) return;
		chainable = false;
		skillLabelBaseGo.SetActive(false);
		baseMc.removeChild(currentMc);
		StartCoroutine("ShowAttack");
	}

	void ClearTempTr() {
		foreach(Transform child in tempTr) Destroy(child.gameObject);
	}

	/// <summary>
	/// Moves this object to the depth of HUD1 while the effects play and puts back its own depth
	/// afterwards.
	/// </summary>
	IEnumerator ShowAttack() {
		quest.cutinOverlayGo.SetActive(true);
		quest.fastButton.gameObject.SetActive(false);
		common.message.gameObject.SetActive(false);

		var monsters = quest.FrontAllMonsters();

		//HUDから取ってっこよー
		float z = common.transform.Find("HUD1").transform.position.z;
		float defaultPosZ = transform.position.z;
		transform.position = new Vector3(transform.position.x, transform.position.y, z);

		StopTwincle();
		quest.QuakeStageEffect(15);

		GameObject option = (GameObject)Instantiate(optionEffectPrefab);
		option.transform.parent = tempTr;
		option.transform.localPosition = new Vector3(option.transform.localPosition.x, option.transform.localPosition.y, 0f);

		GameObject prefab = lv1EffectPrefab;
		int sePerFrame = 1;
		string seName = "sound/S-53";

		// For example, an attack of 12000 picks lv3 with S-54. Tiers 3 to 5 keep sePerFrame at 1,
		// so their sound plays on every pass, while tiers 1 and 2 play theirs on every third pass.
		if(attackPower <= 5000) {
			prefab = lv1EffectPrefab;
			sePerFrame = 3;
			seName = "sound/S-53";
		} else if(attackPower <= 10000) {
			prefab = lv2EffectPrefab;
			sePerFrame = 3;
			seName = "sound/S-53";
		} else if(attackPower <= 20000) {
			prefab = lv3EffectPrefab;
			seName = "sound/S-54";
		} else if(attackPower <= 30000) {
			prefab = lv4EffectPrefab;
			seName = "sound/S-54";
		} else {
			prefab = lv5EffectPrefab;
			seName = "sound/S-34";
		}

		GameObject attack = (GameObject)Instantiate(prefab);
		attack.transform.parent = tempTr;
		attack.transform.localPosition = new Vector3(attack.transform.localPosition.x, attack.transform.localPosition.y, 0f);

		int count = 0;
		// Passes run for count 0 through 16, which is 17 waits of 0.1s, about 1.7s in all. Ground
		// effects appear on even counts, 9 times in total, each jittered by up to 50 units across
		// and 10 units up or down.
		while(true) {

			if(count % sePerFrame == 0) {
				common.audioManager.PlaySE(seName);
			}

			yield return new WaitForSeconds(0.1f);
			if(count % 2 == 0) {
				GameObject ground = (GameObject)Instantiate(groundEffectPrefab);
				ground.transform.parent = tempTr;
				ground.transform.localPosition  = new Vector3(ground.transform.localPosition.x, ground.transform.localPosition.y, 0f);
				ground.transform.localPosition += new Vector3(Random.Range(-50f, 50f), Random.Range(-10f, 10f), 0f);
			}

			if(15 < count++) break;

			//発動表示を止める
			if(skillLabelBaseGo.activeInHierarchy){
				skillLabelBaseGo.SetActive(false);
			}
		}

		quest.cutinOverlayGo.SetActive(false);
		quest.fastButton.gameObject.SetActive(true);
		common.message.gameObject.SetActive(true);
		common.message.InitializePhase();
		common.message.CheckCoroutines(true);
		quest.BackAllMonsters(monsters);

		transform.position  = new Vector3(transform.position.x, transform.position.y, defaultPosZ);

		//発動エフェクトを隠す
		skillLabelBaseGo.SetActive(false);
		ClearTempTr();

		// The quest runs EnDamage, so its lifetime is tied to the quest object rather than to this
		// one.
		quest.StartCoroutine(EnDamage());
	}

	/// <summary>
	/// Clears both display layers and resumes the quest unless it is lost. Resetting showing makes
	/// the next ShowCutin run Init again.
	/// </summary>
	void Terminate() {
		baseMc.removeAllChildren();
		hudMc.removeAllChildren();
		if(! quest.IsLosed()) {
			quest.Resume();
		}
		protectGo.SetActive(false);
		overlayGo.SetActive(false);
		gameObject.SetActive(false);
		attackLabel.text = string.Empty;
		showing = false;
	}
}
