using System.Collections.Generic;

/// <summary>
/// The battle parameters of one form of a unit or monster, read once from its document (the
/// root document, or a clone of it merged with one entry of "forms"). Keys are those of the
/// unit/monster documents the server sends; a missing key gives the default noted beside it.
/// </summary>
public class PieceParameter
{
    // 移動
    public EncryptFloat speed { get; private set; }             // "speed", units per second (30)
    public EncryptFloat escapeSpeed { get; private set; }       // "escape_speed" (speed)
    // Walking moves only inside these frame windows of the run animation when RunBegin1 > 0.
    public float RunBegin1 { get; private set; }                // "run_begin_1" (0)
    public float RunEnd1 { get; private set; }                  // "run_end_1" (0)
    public float RunBegin2 { get; private set; }                // "run_begin_2" (0)
    public float RunEnd2 { get; private set; }                  // "run_end_2" (0)

    // 攻撃
    public int originalAt { get; private set; }                 // "at" (0)
    public EncryptFloat quick { get; private set; }             // "quick", attack animation speed (1)
    public int HitFrame { get; private set; }                   // "hit_frame" (0)
    public int AttackableCount { get; private set; }            // "attackable_count" (1)
    public int MultiHitCount { get; private set; }              // "multi_hit_count" (1, at least 1)
    public float MultiHitInterval { get; private set; }         // "multi_hit_interval_ms" (0.1 s)
    public string ActTypeId { get; private set; }               // "act_type_id": attack | heal
    public string ActTargetId { get; private set; }             // "act_target_id" (see below)
    public bool NoHeal { get; private set; }                    // "no_heal" (false)
    public string AttackSe { get; private set; }                // "attack_se" ("")
    public string AttackStageEffect { get; private set; }       // "attack_stage_effect", e.g. QuakeStage ("")
    public PieceAttackEffect AttackEffect { get; private set; }
    public PieceTargetEffect TargetEffect { get; private set; }

    // 吹っ飛び
    public float KnockbackDamageRate { get; private set; }      // "knockback_damage_rate" (0.25)
    public float KnockbackLocalX { get; private set; }          // "knockback_local_x" (20)

    // 表示
    public float baseScale { get; private set; }                // "base_scale" (1)
    public float effectX { get; private set; }                  // "effect_x" (0)
    public float effectY { get; private set; }                  // "effect_y" (0)
    public Dictionary<PieceAnimationType, string> AnimationName { get; private set; }

    // クエスト
    public double FormationChangeBoarder { get; private set; }  // "formation_change_boarder" (0)
    public double WaveLosePt { get; private set; }              // "wave_lose_pt" (0)

    public PieceParameter(Document _document)
    {
        speed = _document.f("speed", 30f);
        escapeSpeed = _document.f("escape_speed", speed);
        RunBegin1 = _document.f("run_begin_1");
        RunEnd1 = _document.f("run_end_1");
        RunBegin2 = _document.f("run_begin_2");
        RunEnd2 = _document.f("run_end_2");

        originalAt = _document.i("at");
        quick = _document.f("quick", 1f);
        HitFrame = _document.i("hit_frame");
        AttackableCount = _document.i("attackable_count", 1);
        // Damage and heal are divided by the hit count, so it is never below 1.
        MultiHitCount = System.Math.Max(_document.i("multi_hit_count", 1), 1);
        MultiHitInterval = _document.sec("multi_hit_interval_ms", 0.1f);
        ActTypeId = _document.s("act_type_id", "attack");
        // Without a target id, healers heal the most wounded units, monsters (the documents with a
        // hardness) attack the units and the main character in reach, units the monsters in reach.
        string _defaultTarget;
        if (ActTypeId == "heal")
        {
            _defaultTarget = "weak_units";
        }
        else if (_document.has("hardness_id"))
        {
            _defaultTarget = "reachable_units_with_sidebase";
        }
        else
        {
            _defaultTarget = "reachable_monsters";
        }
        ActTargetId = _document.s("act_target_id", _defaultTarget);
        NoHeal = _document.b("no_heal");
        AttackSe = _document.s("attack_se");
        AttackStageEffect = _document.s("attack_stage_effect");
        AttackEffect = new PieceAttackEffect(_document);
        TargetEffect = new PieceTargetEffect(_document);

        KnockbackDamageRate = _document.f("knockback_damage_rate", 0.25f);
        KnockbackLocalX = _document.f("knockback_local_x", 20f);

        baseScale = _document.f("base_scale", 1f);
        effectX = _document.f("effect_x");
        effectY = _document.f("effect_y");
        // SpriteStudio animation names: s(top), r(un), a(ttack), d(amage), e(scape).
        AnimationName = new Dictionary<PieceAnimationType, string>()
        {
            {PieceAnimationType.Stop, _document.s("animation_stop", "s")},
            {PieceAnimationType.Run, _document.s("animation_run", "r")},
            {PieceAnimationType.Attack, _document.s("animation_attack", "a")},
            {PieceAnimationType.Damage, _document.s("animation_damage", "d")},
            {PieceAnimationType.Escape, _document.s("animation_escape", "e")},
        };

        FormationChangeBoarder = _document.d("formation_change_boarder");
        WaveLosePt = _document.d("wave_lose_pt");
    }
}
