/*
 * Enemy piece whose hp and weak rate are written back into the quest's appearance documents at
 * appearsIndex, in either the battle-boss list or the wave table. On death it syncs hp, plays a
 * damage frame and knocks back; escaping monsters then run off, while the rest show heal effects
 * and are destroyed. Both paths remove it from the quest, grant rewards, clear the quest or report
 * boss death, and add wave clear points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Library_SpriteStudio;

public class Monster : Piece {
  public bool isBattleBoss;
  public float waveClearPt;
  public bool escape = false;
  public string calcDamageKey = string.Empty;

  public override void Init() {
    base.Init();

    Ai = new OriginalAI(this);
  }

  public override float weakRate {
    get {
      return _weakRate;
    }

    set {
      _weakRate = value;
      if (isBattleBoss) {
        quest.battleBossDocuments[appearsIndex].AddField("weak_rate", this._weakRate);
      } else {
        quest.waveAppearTable[appearsIndex].AddField("weak_rate", this._weakRate);
      }
    }
  }

  public static ScaleCategory GetScaleCategory(Document _doc) {
    int scale = _doc.i ("attr_id", 0);
    // The decimal "scale" field is passed first and the integer "attr_id" second; both default to
    // 0.
    decimal attackRate = (decimal)_doc.dec ("scale", 0m);
    return new ScaleCategory(attackRate, scale);
  }

  public override void Move(bool _forward = true, float _speedRate = 1) {
    if (quest.CurrentWaveConf.Has("monster_speed_rate")) {
      // A wave rate of 0.5 halves the default rate of 1 before the base move.
      _speedRate *= quest.CurrentWaveConf.monsterSpeedRate;
    }

    base.Move(_forward, _speedRate);
  }

  public override IEnumerator MoveUntil (float x, Action<Piece> callback) {
    // Polls every 0.05 s until local x is at or below the target, then invokes the callback once.
    while (baseTr.localPosition.x > x) {
      yield return new WaitForSeconds (0.05f);
    }

    if (callback != null) {
      callback(this);
    }
  }

  public void SetQuestWaveAppearMonsterHp() {
    quest.SetWaveAppearMonsterHp(appearsIndex, isBattleBoss, (int)hp);
  }

  protected override void OnHealed(int _val, Piece _actor = null) {
    // A null actor still shows the effect; only an actor that opts out suppresses it.
    if (_actor != null && !_actor.showHealCommonEffect) {
      return;
    }
    
    GameObject original = quest.GetCachedPrefab("SS/effect_heal/Prefab/effect_healhit");
    SSHelper ss = SSHelper.InitAssetBundle(original, baseTr);
    float z = transform.localPosition.z + UnityEngine.Random.Range(0.001f,0.002f);
    // For example, an offsetY of 40 gives y -17.
    float y = -1f * (this.offsetY - 23f);
    ss.transform.localPosition = new Vector3(0f, y, z);
    ss.transform.localScale = new Vector3(0.25f * this.imageScale, 0.25f, 0.25f);
    ss.Root.RateTimeAnimation = 1.5f; //回復の早送り
    ss.DestroyAtEnd(1);
  }

  protected override void OnDamaged(int _val) {
    SetQuestWaveAppearMonsterHp();

    if (calcDamageKey != string.Empty) {
      // A key starts at 0 the first time, so damage sums per key across every monster sharing it.
      if (! quest.calcDamages.ContainsKey(calcDamageKey)) {
        quest.calcDamages[calcDamageKey] = 0;
      }
      quest.calcDamages[calcDamageKey] += _val;
    }
  }

  protected override void OnDead() {
    Action commonFunc = () => {
      quest.monsters.Remove (this);

      this.GetReward();

      if (isBattleBoss) {
        quest.OnBattleBossDead();
      } else {
        // GetReward has already decremented the count, so the monster that empties it triggers the
        // clear.
        if (quest.restMonster.count <= 0) {
          quest.Clear();
        }
      }

      if (0 < waveClearPt) {
        quest.AddWaveClearPt(waveClearPt);
      }
    };

    this.SetQuestWaveAppearMonsterHp();

    SetAnimation(PieceAnimationType.Damage, 1, null, false);

    if (this.escape) {
      this.KnockbackCore((UITweener __tween) => {
        this.RunAway();
        this.ReleaseActLock();
        commonFunc();
      });
      this.animationLocked = true;
    } else {
      this.ShowIyashiEffect();
      quest.mainCharacter.ShowIyashiEffect();
      this.KnockbackCore((UITweener __tween) => {
        quest.common.audioManager.PlaySE("sound/S-17", 1f, 0f, 1f);
        commonFunc();
        MonsterDestroy();
      });
      this.animationLocked = true;
    }
  }

  protected override void OnRunAway() {
    SetAnimation(PieceAnimationType.Escape, 0, null, true);
    ssHelper.hFlip = ! defaultFlip; // モンスターの向きを逆にする
    // Called repeatedly while escaping: each call raises x by twice the escape speed times frame
    // time, and destroys the monster once x reaches 332.
    if (332f <= baseTr.position.x) {
      MonsterDestroy();
    } else {
      Vector3 tmp = baseTr.localPosition;
      tmp.x += Time.deltaTime * escapeSpeed * 2f;
      baseTr.localPosition = tmp;
    }
  }
  
  public void MonsterDestroy() {
    UnityEngine.Object.Destroy (gameObject);
    // The base object is destroyed one second after this component's object.
    UnityEngine.Object.Destroy (baseTr.gameObject, 1f);
  }

  public void GetReward() {
    quest.restMonster.IncrCount(-1);
    quest.StartCoroutine(
        quest.GetRewards(rewards, effectTr.position, footY));
  }

  public void AddReward (Document _reward) {
    rewards.Add (_reward);
  }

  protected override void ShowLifeBar() {
    if (showLifeBar) {
			lifeBar = gameObject.AddComponent<LifeBar>();
      lifeBar.Init(true, 4, (int)attr);
    }
  }
}
