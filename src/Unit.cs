/*
 * Controls a player-side piece: either a unit owned through a UnitControllerPanel or, when that
 * panel is null, a help unit. Walking forward clears the quest at the flag. Walking back follows
 * the main character while healing about once a second. Death leads to knockback, running away and
 * DestoryUnit, which unregisters the unit from the quest. Level changes recompute max HP and
 * attack interval from the original values, and two static helpers count units per country to
 * build a bonus rate and its description.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MathCore = System.Math;

public class Unit : Piece
{
  public UnitControllerPanel unitControllerPanel;

  // ボタン制御クールタイム
  public double helpAvailableTime = 0;

  float lastHealedTime;

  UserUnitData userUnitData;

  /// <summary>
  /// Set when the unit falls more than 20 behind the follow point in OnBack, and cleared once it
  /// catches up.
  /// </summary>
  public bool chaseMainCharacter = false;

  public bool helpLimit = true;

  // ***************************************************************************

  public bool IsHelp() {
    // 加勢ユーザーならば、UnitControllerPanel は持っていない
    return unitControllerPanel == null;
  }

  public bool IsStory() {
    return document.b("is_story", false);
  }

  public bool IsLevelMax() {
    return 
      SingletonAppMonoBehaviour<Common>.instance.cache.consts.i("max_guts_up_count", 30) 
      <= level;
  }

  public virtual void OnProgressWave() {
    targets.Clear();
    HealHpMax();
    CancelAct();
    this.Idle();
    SetAnimation(PieceAnimationType.Stop);
    chaseMainCharacter = false;
  }

  // ***************************************************************************

  public override void Init() {
    base.Init();
    Ai = new UnitAI(this);
  }

  // ***************************************************************************

  public void helpUserName(string _text, string _color) {
    // Only help units get a name plate, and only once, since userUnitData stays set afterwards.
    if (!IsHelp() || userUnitData != null) {
      return;
    }
    userUnitData = gameObject.AddComponent<UserUnitData>();
    userUnitData.Init(_text, _color, helpLimit);
  }

    /// <summary>
    /// <para>ユニット状態による国数計算</para>
    /// <para>パラメータ設定 management ディレクトリ cache/consts/country_sp_bonus</para>
    /// <para>2体5%, 3体10%, 4体20%, 5体30%</para>
    /// </summary>
    public static float CalcCountrySpBonusRate(Dictionary<int, Document> units, bool _percent = false) {
      // 加算しない場合
      if (!SingletonAppMonoBehaviour<Common>.instance.cache.consts.b("country_sp_bonus", true)) {
        // With the bonus switched off, this returns the neutral value of each form: 0 as a
        // percent, 1 as a multiplier.
        if (_percent) {
          return 0;
        }
        return 1f;
      }
      Dictionary<int, int> unitCountryIdCounter = new Dictionary<int, int>();
      foreach (var id_unit in units) {
        if (unitCountryIdCounter.ContainsKey(id_unit.Value.i("country_id"))) {
          unitCountryIdCounter[id_unit.Value.i("country_id")]++;
        } else {
          unitCountryIdCounter[id_unit.Value.i("country_id")] = 1;
        }
      }

      float spBonusRate = 0;
      // Counts of 1 or above 5 add nothing. For example, five units from countries A, A, B, B, B
      // give 0.05 + 0.1 = 0.15, returned as 15 with _percent or 1.15 otherwise.
      foreach (var countryIdCounter in unitCountryIdCounter) {
        switch (countryIdCounter.Value) {
        case 2: spBonusRate += 0.05f; break;
        case 3: spBonusRate += 0.1f; break;
        case 4: spBonusRate += 0.2f; break;
        case 5: spBonusRate += 0.3f; break;
        }
      }
      if (_percent) {
        // 0>0, 0.05>5
        return (spBonusRate*100f);
      }
      spBonusRate += 1f;
      return spBonusRate;
    }

    /// <summary>
    /// <para>設定のある国を出力する</para>
    /// </summary>
    public static List<string> CountryCountDetail(Dictionary<int, Document> units) {
      Dictionary<int, int> unitCountryIdCounter = new Dictionary<int, int>();
      foreach (var id_unit in units) {
        if (unitCountryIdCounter.ContainsKey(id_unit.Value.i("country_id"))) {
          unitCountryIdCounter[id_unit.Value.i("country_id")]++;
        } else {
          unitCountryIdCounter[id_unit.Value.i("country_id")] = 1;
        }
      }
      List<string> msgs = new List<string>();
      foreach (var countryIdCounter in unitCountryIdCounter) {
        // Lists the same countries that earn a bonus in CalcCountrySpBonusRate, one line each with
        // the country name, the localized unit word and the count.
        if (2 <= countryIdCounter.Value && countryIdCounter.Value <= 5) {
          msgs.Add("{0}{1} × {2}"
            .F(SingletonAppMonoBehaviour<Common>.instance.cache.Enum("country", countryIdCounter.Key.ToString()
            , "name"), Localization.instance.Get("C_COMMON_UNIT"), countryIdCounter.Value.ToString()));
        }
      }
      return msgs;
    }

    // ***************************************************************************

    // 左進行 AI
  protected override void OnWalk() {
    // Each step moves forward. Once the unit's world x reaches the flag's, quest.Clear is called.
    Move(true, 1);

    Vector3 eventFlagPosition = quest.flag.transform.position;
    if (eventFlagPosition.x <= baseTr.position.x) {
      quest.Clear();
    }
  }

  // ***************************************************************************
    
  // 右追従 AI
  protected override void OnBack() {
    // 自分の今の位置
    Vector3 unitLocalPosition = baseTr.localPosition;
    float unitPositionX = unitLocalPosition.x;
    // 主人公の今の位置
    float mainPositionX = quest.mainCharacter.baseTr.localPosition.x;
    // The follow point sits 15 behind the main character. The unit rests between 5 and 20 behind
    // that point.
    mainPositionX -= 15;

    if (1 < Time.time - lastHealedTime) {
      // 1秒ごとにサイズに合わせた回復をします
      float healingPercentage = 0.02f;
      // Healing is 2% of maxHp, scaled by healingRate × 100 × 0.2 when healingRate is positive.
      // For example, healingRate 0.1 gives 4%, which is 40 for maxHp 1000, then jittered by up to
      // 5% to about 38 to 42.
      if (0 < healingRate) {
        healingPercentage *= healingRate * 100 * 0.2f;
      }
      int fixValue = (int)(maxHp * healingPercentage);
      fixValue = (int)(fixValue + UnityEngine.Random.Range(fixValue * -0.05f, fixValue * 0.05f));
      Healed(fixValue);
      lastHealedTime = Time.time;
    }
    if (mainPositionX < unitPositionX) {
      if (chaseMainCharacter) {
        // 最前線に来たので、一度 stop させます
        if (unitPositionX > mainPositionX - 5 + 1.0f/Application.targetFrameRate*speed*Time.timeScale*1.1f) {
          chaseMainCharacter = false;
        }
        SetAnimation(PieceAnimationType.Stop);
      } else {
        // 主人公の最前線から離れている
        ssHelper.hFlip = !defaultFlip;
        Move(false, 1);
      }
    } else {
      ssHelper.hFlip = defaultFlip;
      if (chaseMainCharacter) {
        if (unitPositionX < mainPositionX - 5) {
          Move(true, 1);
        } else {
          SetAnimation(PieceAnimationType.Stop);
          chaseMainCharacter = false;
        }
      } else {
        // A gap of more than 20 starts a chase, which lasts until the unit is within 5 of the
        // follow point.
        if (unitPositionX < mainPositionX - 20) {
          chaseMainCharacter = true;
          Move(true, 1);
        } else {
          SetAnimation(PieceAnimationType.Stop);
        }
      }
    }
  }

  // ***************************************************************************

  protected override void OnDead() {
    SetAnimation(PieceAnimationType.Damage, 1);
    // The follow-up runs only when the knockback finishes, while the animation lock and story-unit
    // removal below apply at once.
    KnockbackCore(tween => {
      this.RunAway();
      ReleaseActLock();
      if (unitControllerPanel != null && unitControllerPanel.IsBack()) {
        unitControllerPanel.InitPositionAndMode();
      }
      reviveCheckedIds = new List<string>();
      if (0 < WaveLosePt) {
        quest.AddWaveLosePt(WaveLosePt);
      }
    });
    animationLocked = true;
    if (IsStory()) {
      quest.liveStoryUnitMap.Remove(document.i("id"));
    }
  }

  // ***************************************************************************

  protected override void OnRunAway() {
    SetAnimation(PieceAnimationType.Escape, 0, null, true);
    ssHelper.hFlip = !defaultFlip;
    // Retreats left at twice escapeSpeed per second until it reaches the main character's
    // deletePointX, then is removed.
    if (baseTr.position.x <= quest.mainCharacter.deletePointX) {
      DestoryUnit();
    } else {
      var holder = baseTr.localPosition;
      holder.x -= Time.deltaTime * escapeSpeed * 2f;
      baseTr.localPosition = holder;
    }
  }
  // ***************************************************************************

  public void DestoryUnit() {
    // ユニットアイコン削除
    if (pieceIcon != null) {
      pieceIcon.DestroySelf();
    }
    // ユニット削除
    quest.unitMap.Remove(document.s("uuid"));
    quest.units.Remove(this);
    if (unitControllerPanel != null) {
      unitControllerPanel.RefreshDisplay();
    }

    Destroy(gameObject);
    // The base transform's object is destroyed a second later, apart from this component's own
    // object.
    Destroy(baseTr.gameObject, 1f);
  }
  // ***************************************************************************

  // Unit move override
  public override void Move(bool _forward = true, float _speedRate = 1) {
    // The wave's unit_speed_rate multiplies the speed only when the current wave config defines
    // it.
    _speedRate *= quest.CurrentWaveConf.Has("unit_speed_rate") ? quest.CurrentWaveConf.unitSpeedRate : 1f; 
    base.Move(_forward, _speedRate);
  }

  // ***************************************************************************

  protected override void OnHealed(int _val, Piece _actor = null) {
    // 通常回復の時だけ表示する
    if (_actor != null && _actor.showHealCommonEffect == false) {
      return;
    }

    // ユニット用回復エフェクト
    GameObject prefab;
    // Heals of 500 or less use the back variant of the effect; larger heals use the front one.
    if (_val <= 500) {
      prefab = quest.GetCachedPrefab("SS/effect_heal/Prefab/effect_healhit_back");
    }
    else {
      prefab = quest.GetCachedPrefab("SS/effect_heal/Prefab/effect_healhit");
    }
    SSHelper heal = SSHelper.InitAssetBundle(prefab, baseTr);
    // A tiny random z offset gives overlapping heal effects distinct depths.
    float posz = base.transform.localPosition.z + 0.001f + UnityEngine.Random.Range(0, 0.001f);
    heal.transform.localPosition = new Vector3(0, -23, posz);
    heal.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
    // 早さ
    heal.Root.RateTimeAnimation = 1.5f;
    heal.DestroyAtEnd(1);
  }

  // ***************************************************************************

  public override bool IsTargetable() {
    // Help units stop being targetable once they run away; owned units stay targetable until dead.
    if (IsHelp()) {
      // 加勢ユーザー
      return (!IsDead() && !ActExtension.isRunAway(act));
    } else {
      // 常時
      return !IsDead();
    }
  }

  // ***************************************************************************

  public void SetLevel(int _level) {
    // Clamped to the range 1 to max_guts_up_count. For example, 0 becomes 1 and 45 becomes 30 with
    // the default cap.
    level = MathCore.Max(_level, 1);
    level = MathCore.Min(level, SingletonAppMonoBehaviour<Common>.instance.cache.consts.i("max_guts_up_count", 30));
    LoadStatusByLevel();
  }

  // ***************************************************************************

  // leveled up
  public void LevelUp() {
    if (IsLevelMax() || IsHelp()) {
      return;
    }
    level = level + 1;
    level = MathCore.Min(level, SingletonAppMonoBehaviour<Common>.instance.cache.consts.i("max_guts_up_count", 30));
    LoadStatusByLevel();
  }

  // ***************************************************************************

  // UnitsMenu で level が変わった時に呼ばれる
  void LoadStatusByLevel() {
    LoadHpByLevel();
    // レベルが上がったら、攻撃速度を上げておく
    // (1.0 - 0.04 * (1-1)) * base_attack_sec 
    // (1.0 - 0.04 * (10-1)) * base_attack_sec 
    attackSec = originalAttackSec * (1.0f - Mathf.Min(level-1, 10) * 0.04f);
  }

  public int LastLevelMaxHpDiff() {
    int max_level =
      SingletonAppMonoBehaviour<Common>.instance.cache.consts.i("max_guts_up_count", 30);
    // Max HP grows by 10% of originalHp per level. With originalHp 1000 and cap 30, this gives
    // about 3900 and 3800, so about 500 after the factor of 5, give or take truncation.
    int max_hp = (int)(originalHp * (1.0f + (max_level - 1) * 0.1f));
    int hp = (int)(originalHp * (1.0f + (max_level - 2) * 0.1f));
    return (max_hp - hp) * 5;
  }

  public void LoadHpByLevel(int _addHpRate = 5) {
    int newMaxHp = (int)(originalHp * (1.0f + (level - 1) * 0.1f));
    // 成長前と比較するために上限が引かれる前算出します
    int diffHp = newMaxHp - (int)maxHp;
    maxHp = newMaxHp;
    // The unit also gains five times the max-HP increase. For example, originalHp 200 at level 3
    // gives 240, and from a previous 220 that adds 100 HP.
    AddHp(diffHp * _addHpRate);
  }

  // ***************************************************************************

  protected override void ShowLifeBar() {
    // Help units show a bar only when showLifeBar is set; owned units always get one, with
    // different settings.
    if (IsHelp()) {
      if (showLifeBar) {
        lifeBar = gameObject.AddComponent<LifeBar>();
        lifeBar.Init(true, 4f, 0 /* 千の位*/);
      }
    } else {
      lifeBar = gameObject.AddComponent<LifeBar>();
      lifeBar.Init(false, 2f, 0 /* 千の位*/);
    }
  }
}
