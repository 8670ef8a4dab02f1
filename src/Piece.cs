/*
 * Runs one combatant on a side-scrolling battlefield: it reads its stats from a Document, then
 * each frame turns its Act state into walking, attacking, knockback, paralysis or death, and
 * resolves damage, healing, dodges and on-hit skills against other pieces. Init must run after
 * quest and baseTr are set, because it reads quest times and places effectTr under baseTr. Update
 * is the driver: actLocked keeps it from starting a new action while one is running, and the
 * coroutines and tweens that Update starts call ReleaseActLock when they end. Longer actions run
 * on pieceCoroutineManager, so CancelAct, Pause and Resume can stop, freeze or resume them as a
 * group.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Piece : AppMonoBehaviour
{
    public const float UNIT_SHOULD_WALK_POS = -225f;
    protected const int SOUL_BREAK_MAX_COUNT = 5;
    protected const int PENETRATE_MAX_COUNT = 5;

    /// <summary>
    /// Chooses the next Act while the piece walks or idles, and refreshes the targets set before
    /// each attack or heal hit.
    /// </summary>
    protected IPieceAI Ai;
    public Act act = Act.Walk;
    public DirectionType direction;
    public Attr attr;
    public Weapon weapon;
    public Hardness hardness;
    public PieceIcon pieceIcon;
    /// <summary>
    /// False until the first Move call after Init; that call shows the Stop animation instead of
    /// Run.
    /// </summary>
    public bool StopFirstFrameCached;

    public bool paused;
    public bool attackInterval;
    /// <summary>
    /// True while an action is running; Update starts no new action until something calls
    /// ReleaseActLock.
    /// </summary>
    public bool actLocked;
    /// <summary>
    /// When true, SetAnimation with the animation already playing only updates the play count and
    /// end callback instead of restarting it; an end callback set through SetAnimation clears this
    /// flag when it fires.
    /// </summary>
    public bool animationReusable = true;
    public bool animationLocked;
    public bool showLifeBar;
    public Document document;
    public EncryptInt hp;
    public EncryptInt maxHp;
    public EncryptInt originalHp;
    public bool hpIncreased = false;
    /// <summary>
    /// Ring of five attack multipliers filled by SetUpgradeAtRate; zero slots are skipped when
    /// upgradedAt multiplies them.
    /// </summary>
    public float[] upgradeAtRates = new float[5];
    int upgradeAtIndex;
    /// <summary>
    /// Per-attribute ring of five additive bonuses filled by SetUpgradeAttrRate and summed in
    /// GetAttributeRate.
    /// </summary>
    public Dictionary<Attr, float[]> upgradeAttrRates = new Dictionary<Attr, float[]>()
    {
        {Attr.Fire, new float[5]},
        {Attr.Water, new float[5]},
        {Attr.Wind, new float[5]},
        {Attr.Light, new float[5]},
        {Attr.Dark, new float[5]},
    };
    /// <summary>
    /// Next slot to write in each attribute's upgradeAttrRates ring.
    /// </summary>
    Dictionary<Attr, int> upgradeAttrRateIndexes = new Dictionary<Attr, int>()
    {
        {Attr.Fire, 0},
        {Attr.Water, 0},
        {Attr.Wind, 0},
        {Attr.Light, 0},
        {Attr.Dark, 0},
    };
    /// <summary>
    /// Base attribute rates for each attribute, filled by Init from the document's rate keys,
    /// defaulting to 0.
    /// </summary>
    Dictionary<Attr, EncryptFloat> _originalAttributeRate = new Dictionary<Attr, EncryptFloat>();
    public EncryptFloat attackSec;
    public EncryptFloat originalAttackSec;

    // Form
    PieceParameter[] _parameter;
    int _formIndex;
    public PieceFormationType FormationType;
    public int FormationCount;
    /// <summary>
    /// Trigger ranges kept parallel to _parameter, one per form.
    /// </summary>
    public TriggerRange[] _range;

    public EncryptInt cost;
    public EncryptInt level;
    public EncryptFloat questWeaponRate = (EncryptFloat)1.0f;
    public float scale = 1f;
    public double createdAt;
    /// <summary>
    /// In quest.waveSec time; ParalysisCoroutine keeps the piece shaking until waveSec passes this
    /// value.
    /// </summary>
    public double paralysisUntil;
    public int appearsIndex;
    public float offsetY;

    // BASE STATUS
    Dictionary<Attr, float> _originalAttributeGuardRate = new Dictionary<Attr, float>()
    {
        {Attr.Fire, 1f},
        {Attr.Water, 1f},
        {Attr.Wind, 1f},
        {Attr.Light, 1f},
        {Attr.Dark, 1f},
    };
    public string id;
    public float behindGuardRate;
    public float penetrateRate;
    public float criticalRate;
    public float healingRate;
    public float berserkRate;
    public float dodgeRate;
    public float endureRate;
    public float sorceryRate;
    public float sorceryRate2;
    public float reviveRate;
    public float reviveRate2;
    /// <summary>
    /// Ids of living units that have already rolled a revive on this piece, so each reviver rolls
    /// at most once per piece.
    /// </summary>
    public List<string> reviveCheckedIds = new List<string>();
    public float knockbackScale = 1f;
    public float footY;

    /// <summary>
    /// Running sum of knockback offsets applied by KnockbackCore; Init resets it to 0.
    /// </summary>
    public float KnockbackLength = 0;
    /// <summary>
    /// Multiplies hp when Init runs and the attack value every time upgradedAt is read, so it must
    /// be set before Init to affect hp.
    /// </summary>
    public float PowerUpRate = 1.0f;

    protected Coroutine attackRestCoroutine;
    public PieceCoroutineManager pieceCoroutineManager;

    public Quest quest;
    public SSHelper ssHelper;
    public Transform baseTr;
    public Transform effectTr;
    public List<Document> rewards = new List<Document>();
    public bool defaultFlip = true;
    public LifeBar lifeBar;
    public HashSet<Piece> targets = new HashSet<Piece>();

    //all event
    public int flashBodyEffectNum;
    public List<string> materialChangedAnimationNames = new List<string>();

	// VISIBILE STATUS;
    protected EncryptFloat _weakRate = (EncryptFloat)1.0f;
    public string animePrefix;
    bool surprizedIconShown;
    public bool runeFxShown;
    float dodgeRateMulti;
    bool iyashiEffectShown;
	
	#region Initializer
    protected virtual void OnIdle()
    {
        SetAnimation(PieceAnimationType.Stop);
    }

    protected virtual void OnWalk()
    {
        Move();
    }
    
    protected virtual void OnBack()
    {
        Move(false);
    }
    
    protected virtual void OnAttack()
    {
        // Attack runs as a pausable coroutine, so Pause and Resume freeze and continue it; it
        // releases the act lock itself when done.
        pieceCoroutineManager.StartPausableCoroutine(AttackCoroutine());
    }
    
    /// <summary>
    /// Plays the Damage animation once and pushes the piece back; after the tween ends the piece
    /// goes idle and unlocks, unless it became paralysed in the meantime.
    /// </summary>
    protected virtual void OnKnockback()
    {
        SetAnimation(PieceAnimationType.Damage, 1);
        KnockbackCore((__tween) => {
            if (!act.isParalysis())
            {
                PieceActExtension.Idle(this);
                ReleaseActLock();
            }
        });
    }

    protected void KnockbackCore(UITweener.OnFinished _callback = null)
    {
        // Example: knockbackLocalX -40 with knockbackScale 2 moves the piece 80 units left over
        // 0.3 seconds and adds -80 to KnockbackLength.
        KnockbackLength = KnockbackLength + knockbackLocalX * knockbackScale;
        Vector3 targettPos = baseTr.localPosition + new Vector3(knockbackLocalX * knockbackScale, 0, 0);
        TweenPosition knockbackTween = TweenPosition.Begin(baseTr.gameObject, 0.3f, targettPos);
        // The tween follows Time.timeScale, so a slowed or stopped time scale slows or stops the
        // push.
        knockbackTween.ignoreTimeScale = false;
        knockbackTween.onFinished = _callback;
    }

    protected virtual void OnDead()
    {
    }
    
    protected virtual void OnRunAway()
    {
    }

    protected virtual void OnParalysis()
    {
        pieceCoroutineManager.StartCoroutine(ParalysisCoroutine());
    }

    /// <summary>
    /// Shakes the piece 5 units right then back every 0.05 seconds until waveSec passes
    /// paralysisUntil, then idles, unlocks and removes the paralysis icon. If the piece dies
    /// meanwhile it unlocks and exits at once, leaving the icon in place.
    /// </summary>
    IEnumerator ParalysisCoroutine()
    {
        var _diff = 5f;
        while (quest.waveSec <= paralysisUntil)
        {
            SetAnimation(PieceAnimationType.Stop);
            baseTr.localPosition = baseTr.localPosition + new Vector3(_diff, 0, 0);
            yield return new WaitForSeconds(0.05f);
            baseTr.localPosition = baseTr.localPosition + new Vector3(-1 * _diff, 0, 0);
            yield return new WaitForSeconds(0.05f);
            if (act.isDead())
            {
                ReleaseActLock();
                yield break;
            }
        }
        PieceActExtension.Idle(this);
        ReleaseActLock();
        pieceIcon.RemoveSprite("icon-paralysis");
    }

    protected virtual void OnHealed(int _val, Piece _actor = null)
    {
    }
    
    protected virtual void OnDamaged(int _val)
    {
    }
    #endregion

    public void ReleaseActLock()
    {
        actLocked = false;
    }

    /// <summary>
    /// Turning the manager's GameObject off stops every coroutine running on it, including attacks
    /// and paralysis, and turning it back on lets new ones start.
    /// </summary>
    public void CancelAct()
    {
        pieceCoroutineManager.gameObject.SetActive(false);
        pieceCoroutineManager.gameObject.SetActive(true);
        attackInterval = false;
        ReleaseActLock();
    }

    public bool IsDead()
    {
        return hp <= 0;
    }
    
    public float HpRate()
    {
        return (float)hp / (float)maxHp;
    }

    /// <summary>
    /// Attack rates add the base rate, the sum of the upgrade ring and two quest effects; Heal
    /// rates leave out the quest effects. Attr.None always yields 1, and any other AttackType
    /// throws.
    /// </summary>
    public float GetAttributeRate(Attr attr, AttackType type)
    {
        if (attr == Attr.None)
        {
            return 1f;
        }
        switch (type) {
            case AttackType.Attack:
                return _originalAttributeRate[attr] + upgradeAttrRates[attr].Sum() + quest.GetFeebleEffect(attr) + quest.GetIcreaseEffect(attr);
            case AttackType.Heal:
                return _originalAttributeRate[attr] + upgradeAttrRates[attr].Sum();
            default:
                throw new System.ArgumentOutOfRangeException("UnKnownType: " + type);
        }
    }

    public float attackSpeed
    {
        // Example: quick 1.0 at level 4 gives 1.0 + 3 × 0.1 = 1.3; the level bonus stops growing
        // at level 11, where it reaches +1.0.
        get { return quick + Mathf.Min(level - 1, 10) * 0.1f; }
    }
    public double FormationChangeBoarder { get { return _parameter[_formIndex].FormationChangeBoarder;} }
    public int FormIndex
    {
        get
        {
            return _formIndex;
        }
        set
        {
            // Wraps the index into the form count: with 3 forms, setting 4 selects form 1. It then
            // repositions effectTr for the new form's effect offsets.
            this._formIndex = value % FormationCount;
            OnFormationChange();
        }
    }
    public bool noHeal
    {
        get { return _parameter[_formIndex].NoHeal; }
    }
    public float hitFrame
    {
        get { return _parameter[_formIndex].HitFrame; }
    }
    public int attackableCount
    {
        get { return _parameter[_formIndex].AttackableCount; }
    }
    public float runBegin1
    {
        get { return _parameter[_formIndex].RunBegin1; }
    }
    public float runEnd1
    {
        get { return _parameter[_formIndex].RunEnd1; }
    }
    public float runBegin2
    {
        get { return _parameter[_formIndex].RunBegin2; }
    }
    public float runEnd2
    {
        get { return _parameter[_formIndex].RunEnd2; }
    }
    public string actTargetId
    {
        get { return _parameter[_formIndex].ActTargetId; }
    }
    public string actTypeId
    {
        get { return _parameter[_formIndex].ActTypeId; }
    }
    public int multiHitCount
    {
        get { return _parameter[_formIndex].MultiHitCount; }
    }
    public float multiHitInterval
    {
        get { return _parameter[_formIndex].MultiHitInterval; }
    }
    public string attackSe
    {
        get { return _parameter[_formIndex].AttackSe; }
    }
    public bool showHealCommonEffect
    {
        get { return _targetEffect.ShowHealCommonEffect; }
    }
    PieceAttackEffect _attackEffect
    {
        get { return _parameter[_formIndex].AttackEffect; }
    }
    PieceTargetEffect _targetEffect
    {
        get { return _parameter[_formIndex].TargetEffect; }
    }
    Dictionary<PieceAnimationType, string > AnimationName
    {
        get { return _parameter[_formIndex].AnimationName; }
    }
    public string attackStageEffect
    {
        get { return _parameter[_formIndex].AttackStageEffect; }
    }
    public float knockbackLocalX
    {
        // Knockback pushes against the facing: a piece facing Left gets the stored value as is,
        // any other facing gets it negated.
        get { return _parameter[_formIndex].KnockbackLocalX * (this.direction != DirectionType.Left ? -1 : 1); }
    }
    public EncryptFloat quick
    {
        get { return _parameter[_formIndex].quick; }
    }
    public EncryptFloat speed
    {
        get { return _parameter[_formIndex].speed; }
    }
    public EncryptFloat escapeSpeed
    {
        get { return _parameter[_formIndex].escapeSpeed; }
    }
    public float effectX
    {
        get { return _parameter[_formIndex].effectX; }
    }
    public float effectY
    {
        get { return _parameter[_formIndex].effectY; }
    }
    public float baseScale
    {
        get { return _parameter[_formIndex].baseScale; }
    }
    public EncryptInt originalAt
    {
        get { return (EncryptInt)_parameter[_formIndex].originalAt; }
    }
    public EncryptInt upgradedAt
    {
        // Multiplies only the positive slots of upgradeAtRates: originalAt 100, PowerUpRate 1 and
        // rates {1.2, 1.5, 0, 0, 0} give 100 × 1.2 × 1.5 = 180; with no positive slots the product
        // is 1 and the value is originalAt × PowerUpRate.
        get { return (EncryptInt)(int)(originalAt * PowerUpRate * upgradeAtRates.Where(rate => rate > 0f).Aggregate(1f, (acc, val) => acc * val));} //単純乗算方式
    }
    public int At
    {
        get
        {
            // Example: upgradedAt 180, weakRate 1 and level 3 give 180 × 1 × 1.2 = 216, truncated
            // to an int.
            float at = upgradedAt * weakRate * (1.0f + (level - 1) * 0.1f);
            return (int)at;
        }
    }
    public float KnockbackDamageRate
    {
        get { return _parameter[_formIndex].KnockbackDamageRate; }
    }
    public float WaveLosePt
    {
        get { return (float)_parameter[_formIndex].WaveLosePt; }
    }
    public TriggerRange Range
    {
        get
        {
            // The trigger range of the current form, built in Init alongside the parameters.
            return _range[_formIndex];
        }
    }

    /// <summary>
    /// Counts consecutive successful rolls, each succeeding with probability penetrateRate. With
    /// penetrateRate 0.5, rolls of 30 then 70 give 1, since 30 ≤ 50 continues and 70 &gt; 50 stops.
    /// </summary>
    public int DeterminePenetrateCount()
    {
        if (penetrateRate <= 0)
        {
            return 0;
        }

        int _result = 0;
        for (; _result <= PENETRATE_MAX_COUNT; _result++)
        {
            if (UnityEngine.Random.Range(0f, 100f) > penetrateRate * 100)
            {
                break;
            }
        }
        return _result;
    }

    public float imageScale
    {
        get { return scale * baseScale; }
    }
    
    public float largeness
    {
        // Size estimate from the document's base offsets scaled by imageScale; ShowEffect uses it
        // to spread hit effects, and ShowIyashiEffectCoroutine uses it to scale monster effects.
        get { return (document.f("offset_y_base") + document.f("front_offset_x_base")) * imageScale; }
    }

    public float GetAttributeGuardRate(Attr attr)
    {
        return _originalAttributeGuardRate[attr];
    }
    
    // Doc Start
    public void SetDocument(Document _document)
    {
        document = _document;
        Init();
    }

    /// <summary>
    /// Rebuilds all stats from the document. It needs quest to read wave times, weapon rates and
    /// difficulty, and baseTr to place effectTr. Any earlier level, form index, hp and knockback
    /// state is discarded.
    /// </summary>
    public virtual void Init()
    {
        this.StopFirstFrameCached = false;
        // The coroutine manager is a child object created once and kept across re-inits; CancelAct
        // toggles this object to stop its coroutines.
        if (this.pieceCoroutineManager == null)
        {
            GameObject obj = new GameObject();
            obj.name = "PieceCoroutineManager";
            this.pieceCoroutineManager = obj.AddComponent<PieceCoroutineManager>();
            obj.transform.parent = this.transform;
            this.pieceCoroutineManager.piece = this;
        }

        // Form
        this.FormationCount = document.i("formCount");
        // A formCount of 0 means a single form built straight from the base document, so
        // FormationCount becomes 1 and every form property always has an entry to read.
        if (this.FormationCount == 0)
        {
            _parameter = new PieceParameter[1];
            _parameter[0] = new PieceParameter(document);
            _range = new TriggerRange[1];
            _range[0] = new TriggerRange(this, document);
            this.FormationCount = 1;
        }
        else
        {
            _parameter = new PieceParameter[FormationCount];
            _range = new TriggerRange[FormationCount];
            var _forms = document.docs("forms");
            
            for (var _i = 0; _i < this.FormationCount; _i++)
            {
                // Each form's document is a clone of the base document merged with that form's
                // entry, so the base document itself is left unchanged.
                var _doc = document.Clone().Merge(_forms[_i]);
                _parameter[_i] = new PieceParameter(_doc);
                _range[_i] = new TriggerRange(this, _doc);
            }
        }
        this.FormationType = (PieceFormationType)document.i("formation_type");
        _formIndex = 0;
        
        // hp, maxHp and originalHp all start from the document's hp times PowerUpRate.
        this.hp = (EncryptInt)(int)(document.i("hp") * PowerUpRate);
        this.maxHp = hp;
        this.originalHp = hp;
        this.attackSec = (EncryptFloat)document.sec("attack_ms");
        this.originalAttackSec = this.attackSec;
        this.cost = (EncryptInt)document.i("cost");

        _originalAttributeRate = new Dictionary<Attr, EncryptFloat>()
        {
            {Attr.Fire, (EncryptFloat)document.f("fire_rate", 0f)},
            {Attr.Water, (EncryptFloat)document.f("water_rate", 0f)},
            {Attr.Wind, (EncryptFloat)document.f("wind_rate", 0f)},
            {Attr.Light, (EncryptFloat)document.f("light_rate", 0f)},
            {Attr.Dark, (EncryptFloat)document.f("dark_rate", 0f)},
        };
        _originalAttributeGuardRate = new Dictionary<Attr, float>()
        {
            {Attr.Fire, document.f("fire_guard_rate", 1.0f)},
            {Attr.Water, document.f("water_guard_rate", 1.0f)},
            {Attr.Wind, document.f("wind_guard_rate", 1.0f)},
            {Attr.Light, document.f("light_guard_rate", 1.0f)},
            {Attr.Dark, document.f("dark_guard_rate", 1.0f)},
        };
        this.id = document.s("id");
        this.behindGuardRate = document.f("behind_guard_rate", 1.0f);
        this.penetrateRate = document.f("penetrate_rate");
        this.criticalRate = document.f("critical_rate");
        this.healingRate = document.f("healing_rate");
        this.berserkRate = document.f("berserk_rate");
        this.dodgeRate = document.f("dodge_rate");
        this.endureRate = document.f("endure_rate");
        this.sorceryRate = document.f("sorcery_rate");
        this.sorceryRate2 = document.f("sorcery_rate_2");
        this.reviveRate = document.f("revive_rate");
        this.reviveRate2 = document.f("revive_rate_2");
        this.KnockbackLength = 0;
        this.attr = (Attr)document.i("attr_id");
        // Both timestamps come from the quest; setting paralysisUntil to now means a new piece
        // starts with no paralysis time pending.
        this.createdAt = quest.questSec;
        this.paralysisUntil = quest.waveSec;
        this.ShowLifeBar();
        this.questWeaponRate = (EncryptFloat)1.0f;
        // Monsters face left, flip by default and take a hardness. Other pieces face right and
        // take a weapon, whose quest multiplier is read from the quest's weapon rate table for the
        // current difficulty and defaults to 1 when missing.
        if (this is Monster)
        {
            this.direction = DirectionType.Left;
            this.defaultFlip = true;
            this.animePrefix = "monster_" + document.s("id") + "_";
            this.hardness = (Hardness)document.i("hardness_id");
        } else {
            this.direction = DirectionType.Right;
            this.defaultFlip = false;
            this.animePrefix = "unit_" + document.s("id") + "_";
            this.weapon = (Weapon)document.i("weapon_id");
            var difficultyId = quest.document.s("difficulty_id");
            var weaponRateDoc = quest.document.doc("weapon_rate_hash").doc(difficultyId);
            switch (weapon)
            {
                case Weapon.Slash:
                    this.questWeaponRate = (EncryptFloat)weaponRateDoc.f("slash_rate", 1.0f);
                    break;
                case Weapon.Rush:
                    this.questWeaponRate = (EncryptFloat)weaponRateDoc.f("rush_rate", 1.0f);
                    break;
                case Weapon.Hit:
                    this.questWeaponRate = (EncryptFloat)weaponRateDoc.f("hit_rate", 1.0f);
                    break;
                case Weapon.Arrow:
                    this.questWeaponRate = (EncryptFloat)weaponRateDoc.f("arrow_rate", 1.0f);
                    break;
                case Weapon.Magic:
                    this.questWeaponRate = (EncryptFloat)weaponRateDoc.f("magic_rate", 1.0f);
                    break;
                case Weapon.Gun:
                    this.questWeaponRate = (EncryptFloat)weaponRateDoc.f("gun_rate", 1.0f);
                    break;
                case Weapon.Heal:
                    this.questWeaponRate = (EncryptFloat)weaponRateDoc.f("heal_rate", 1.0f);
                    break;
            }
            if (this is Unit)
            {
                ((Unit)this).helpAvailableTime = 25; 
            }
        }
        // Level always restarts at 1, so attackSpeed and At drop any earlier level bonus.
        this.level = (EncryptInt)1;

        this.OnFormationChange();
    }

    void OnFormationChange()
    {
        // Reuses the existing effect anchor or creates one, then parents it to baseTr at the
        // form's effect offset scaled by imageScale; icons and hit effects are parented to it.
        effectTr = effectTr == null ? new GameObject().transform : effectTr;
        effectTr.gameObject.name = "effectTr";
        effectTr.parent = baseTr;
        effectTr.localScale = Vector3.one;
        effectTr.localPosition = new Vector3(effectX * imageScale, effectY * imageScale, 0f);
    }
    // Doc End

    public void AddHp(int _val)
    {
        // Ignored once the piece counts as already dead, so late heals or hits do not change hp
        // after death.
        if (act.isAlreadyDead()) return;
        this.hp = (EncryptInt)(hp + _val);
        // Clamps the result to the range 0 to maxHp: hp 90, maxHp 100 and +30 gives 100; -200
        // gives 0.
        this.hp = (EncryptInt)Mathf.Max(Mathf.Min(hp, maxHp), 0);
        if (lifeBar != null)
        {
            lifeBar.UpdateDisplay();
        }
    }

    public void HealHpMax()
    {
        // Adding maxHp is always enough to reach the clamp, so hp ends at maxHp.
        AddHp((int)maxHp);
    }

    public void SetUpgradeAtRate(float _value)
    {
        // Writes into a five-slot ring: the sixth call overwrites the value from the first.
        var _currentUpgradeAtIndex = this.upgradeAtIndex;
        this.upgradeAtRates[_currentUpgradeAtIndex] = _value;
        this.upgradeAtIndex = (_currentUpgradeAtIndex + 1) % 5;
    }

    public void SetUpgradeAttrRate(Attr _attr, float _value)
    {
        // Same five-slot ring as SetUpgradeAtRate, kept separately per attribute.
        var currentUpgradeAttrRateIndex = upgradeAttrRateIndexes[_attr];
        upgradeAttrRates[_attr][currentUpgradeAttrRateIndex] = _value;
        upgradeAttrRateIndexes[_attr] = (currentUpgradeAttrRateIndex + 1) % 5;
    }

    protected virtual void ShowLifeBar()
    {
    }

    public Script_SpriteStudio_PartsRoot sprite
    {
        get { return this.ssHelper.Root; }
    }

    public virtual float weakRate
    {
        get { return (float)_weakRate; }
        // The setter also records the value as weak_rate in this piece's entry of the quest's
        // appearance table at appearsIndex.
        set
        {
            _weakRate = (EncryptFloat)value;
            quest.waveAppearTable[appearsIndex].AddField("weak_rate", (float)_weakRate);
        }
    }

    /// <summary>
    /// Ignored while animationLocked unless forced, and when there is no sprite. If the requested
    /// animation is already playing and reusable, only the play count and end callback change and
    /// playback is not restarted. Otherwise it switches, plays Attack at attackSpeed and everything
    /// else at rate 1, and starts playback. A play count of 0 is passed through to PlayTimes
    /// unchanged.
    /// </summary>
    public void SetAnimation(PieceAnimationType animeType, int _playCount = 0, Library_SpriteStudio.FunctionCallBackPlayEnd _finishedCallback = null, bool _force = false)
    {
        if (animationLocked && !_force) return;
        if (sprite == null) return;
        if (animationReusable && this.sprite.AnimationNo == this.sprite.AnimationGetIndexNo(AnimationName[animeType]))
        {
            this.sprite.PlayTimes = _playCount;
            animationReusable = true;
            if (_finishedCallback != null)
            {
                // Clearing animationReusable at the end lets the next request for the same
                // animation restart it instead of reusing the finished one.
                this.sprite.FunctionPlayEnd = (_sprite) =>
                {
                    animationReusable = false;
                    return _finishedCallback(_sprite);	
                };
            }
        }
        else
        {
            this.sprite.AnimationNo = this.sprite.AnimationGetIndexNo(AnimationName[animeType]);
            this.sprite.RateTimeAnimation = animeType == PieceAnimationType.Attack ? attackSpeed : 1f;
            this.sprite.PlayTimes = _playCount;
            animationReusable = true;
            if (_finishedCallback != null)
            {
                this.sprite.FunctionPlayEnd = (_sprite) =>
                {
                    animationReusable = false;
                    return _finishedCallback(_sprite);	
                };
            }
            this.sprite.AnimationPlay();
        }
    }
    
    public void ShowSurprizedIcon()
    {
        pieceCoroutineManager.StartCoroutine(ShowSurprizedIconCoroutine());
    }
    
    /// <summary>
    /// The shown flag blocks overlapping icons; it clears after 0.5 seconds, so at most one
    /// surprised icon starts per half second.
    /// </summary>
    IEnumerator ShowSurprizedIconCoroutine()
    {
        if (surprizedIconShown)
            yield break;
        surprizedIconShown = true;

        var _path = "Common/SWF/SWFQuestMonsterIcon";
        var _swf = (SWFQuestMonsterIcon)SingletonAppMonoBehaviour<Common>.instance.CreateSWF(_path, effectTr);
        _swf.type = SWFQuestMonsterIcon.Type.Surprised;

        yield return new WaitForSeconds(0.5f);
        surprizedIconShown = false;
    }

    /// <summary>
    /// Shows a skill icon effect above the piece, skipped when the user has turned quest effects
    /// off. runeFxShown blocks further icons until AttackCoreExecuteTarget clears it at the start
    /// of the next attack, so only the first skill icon of an attack is shown.
    /// </summary>
    public void ShowSkillIcon(string _name)
    {
        if (UserInfo.Instance.QuestEffectCut)
        {
            return;
        }

        if (runeFxShown)
        {
            return;
        }
        runeFxShown = true;

        var _prefab = quest.GetCachedPrefab("SS/runeFX/Prefab/" + _name);

        // The pool calls the factory only when it has no reusable object; the factory builds the
        // effect, offsets it slightly toward the camera on z so effects do not z-fight, and on
        // play end marks it reusable and hides it.
        var _obj = ObjectPool.Get(_prefab, effectTr, () =>
        {
            var _ssHelper = SSHelper.InitAssetBundle(_prefab, effectTr);
            _ssHelper.Root.PlayTimes = 1;
            var _base = _ssHelper.gameObject.AddComponent<EffectBase>();
            _base.sprite = _ssHelper.Root;
            var _z = _ssHelper.transform.localPosition.z - UnityEngine.Random.Range(0.001f, 0.002f);
            _ssHelper.transform.localPosition = new Vector3(0, -25f, _z);
            _ssHelper.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            _ssHelper.Root.FunctionPlayEnd = (_sprite) =>
            {
                _base.AsReUsable();
                _ssHelper.gameObject.SetActive(false);
                return true;
            };
            return _base;
        });

        if (this is Unit && ((Unit)this).unitControllerPanel != null)
        {
            ((Unit)this).unitControllerPanel.ShowSkillIcon(_prefab);
        }
    }
    #region UNITY EVENTS
    void Awake()
    {
        
	}

    /// <summary>
    /// Runs once per frame while not paused. Units with a revive chance first check for fallen
    /// units nearby. Then, if no action is locked, the AI may choose a new Act for a walking or
    /// idle piece, the handler for the current Act runs, and the lock is released at once only for
    /// short per-frame acts.
    /// </summary>
    void Update()
    {
        if (paused) return;
        if (this is Unit && 0 < reviveRate && !IsDead())
        {
            foreach (var deadUnit in quest.units)
            {
                // A fallen unit qualifies when it is not a help unit, is running away, and sits
                // between 10 units behind this unit and this unit's own x.
                if (!deadUnit.IsHelp() && deadUnit.act == Act.RunAway &&
                    deadUnit.baseTr.localPosition.x <= baseTr.localPosition.x && baseTr.localPosition.x - 10 <= deadUnit.baseTr.localPosition.x &&
                    !deadUnit.reviveCheckedIds.Contains(id))
                {
                    // Recorded before rolling, so a failed roll is never retried by the same
                    // reviver for the same fallen unit.
                    deadUnit.reviveCheckedIds.Add(id);
                    if (UnityEngine.Random.Range(0f, 1f) < reviveRate)
                    {
                        // Example: reviveRate2 0.3 on maxHp 500 revives with 150 hp; a result of 0
                        // hp skips the revive.
                        var _hp = (int)(reviveRate2 * deadUnit.maxHp);
                        if (0 < _hp)
                        {
                            deadUnit.Revive(_hp);
                            ShowSkillIcon("runeFX_revive_base");
                        }
                    }
                }
            }
        }
        
        if (actLocked) return;
        // Set before dispatch so the handlers below run at most once until someone releases the
        // lock.
        actLocked = true;

        switch (act)
        {
            case Act.Walk:
			case Act.Idle:
                UpdateActByAi();
                break;
        }

        switch (act)
        {
            case Act.Idle:
                OnIdle();
                break;
            case Act.Walk:
                OnWalk();
                break;
            case Act.Back:
                OnBack();
                break;
            case Act.Attack:
                OnAttack();
                break;
            case Act.Knockback:
                OnKnockback();
                break;
            case Act.Dead:
                OnDead();
                break;
            case Act.RunAway:
                OnRunAway();
                break;
            case Act.Paralysis:
                OnParalysis();
                break;
        }

        // Attack, Knockback, Paralysis and Dead keep the lock; their coroutines, tweens or a later
        // Revive release it.
        switch (act) {
            case Act.Idle:
            case Act.Walk:
            case Act.Back:
            case Act.RunAway:
                ReleaseActLock();
                break;
        }
    }
    #endregion
    protected virtual bool ShouldWalk()
    {
        return false;
    }
    
    protected virtual void UpdateActByAi()
    {
        Ai.UpdateAct();
    }
    
    /// <summary>
    /// Moves the piece along x by speed × deltaTime × _speedRate. _forward false reverses the
    /// facing, and leftward moves are negative.
    /// </summary>
    public virtual void Move(bool _forward = true, float _speedRate = 1f)
    {
        if(!StopFirstFrameCached) {
			StopFirstFrameCached = true;
			SetAnimation(PieceAnimationType.Stop);
		} else {
			SetAnimation(PieceAnimationType.Run);
		}
        // When runBegin1 is set, the piece only moves while the animation frame offset is strictly
        // inside (runBegin1, runEnd1), or inside (runBegin2, runEnd2) when runBegin2 is set.
        // Example: runBegin1 2, runEnd1 8, no runBegin2: offset 5 moves, offsets 2 and 10 stand
        // still.
        if (runBegin1 > 0)
        {
            if (sprite.FrameNoNow - sprite.FrameNoStart <= runBegin1)
            {
                return;
            }
            
            if (runEnd1 <= sprite.FrameNoNow - sprite.FrameNoStart)
            {
                if (runBegin2 > 0)
                {
                    if (sprite.FrameNoNow - sprite.FrameNoStart <= runBegin2)
                    {
                        return;
                    }

                    if (runEnd2 <= sprite.FrameNoNow - sprite.FrameNoStart)
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
        }

        var _spd    = Time.deltaTime * speed * _speedRate;
        var _direct = this.direction;
        if (_forward) {}
        else if (_direct == DirectionType.Left)  _direct = DirectionType.Right;
        else                                     _direct = DirectionType.Left;

        var backgroundScrollable = false;
		if (_direct == DirectionType.Left) {
			_spd *= -1;
		} else {
			// A rightward move at or right of world x 0, while the flag is still right of world x
			// 192, also scrolls the stage left by the same distance; the piece itself still moves.
			if (this.baseTr.position.x >= 0) {
                var sceneFlagPos = quest.flag.transform.position;
                if (sceneFlagPos.x > 192) {
                    backgroundScrollable = true;
                }
            }
		}
        
        if (backgroundScrollable)
        {
            var diff = -_spd;
            quest.scroll.transform.localPosition += new Vector3(diff, 0, 0);
            quest.background.NoticeScroll(diff);
            quest.background.CheckImages();
        }
        baseTr.localPosition += new Vector3(_spd, 0, 0);
    }

    public virtual bool IsTargetable()
    {
        return !IsDead();
    }
    
    /// <summary>
    /// Polls every 0.05 seconds until the piece's local x reaches x, then runs the callback; a
    /// piece already at or past x calls back on the first step.
    /// </summary>
    public virtual IEnumerator MoveUntil(float x, Action<Piece> callback)
    {
        while (baseTr.localPosition.x < x)
        {
            yield return new WaitForSeconds(0.05f);
        }
        if (callback != null)
        {
            callback(this);
        }
    }

    /// <summary>
    /// Runs one attack cycle. It waits out attackInterval, plays Attack once, waits for the hit
    /// frame, starts the self effect, waits the target effect delay, then applies hits and waits
    /// for the animation to end. Finally it starts the rest period, returns to Idle and releases
    /// the lock.
    /// </summary>
    public IEnumerator AttackCoroutine()
    {
        while (attackInterval)
        {
            SetAnimation(PieceAnimationType.Stop);
            yield return new WaitForSeconds(0.01f);
        }

        var _attackStartSec = quest.waveSec;
        var _animationFinished = false;
        ssHelper.hFlip = defaultFlip;
        SetAnimation(PieceAnimationType.Attack, 1, (_sprite) =>
        {
            SetAnimation(PieceAnimationType.Stop);
            _animationFinished = true;
            return true;
        });

        // Hits land only after the animation frame passes hitFrame, so a faster attackSpeed brings
        // the hit sooner.
        while (sprite.FrameNoNow <= hitFrame)
        {
            yield return new WaitForSeconds(0.01f);
        }
        // A piece killed while winding up releases the lock and deals no hit.
        if (IsDead())
        {
            ReleaseActLock();
            yield break;
        }

        // The self effect runs alongside the rest of the attack, so a multi-hit self effect can
        // overlap the target hits.
        pieceCoroutineManager.StartPausableCoroutine(AttackCoreExecuteSelf());

        if (attackStageEffect == "QuakeStage")
        {
            quest.QuakeStageEffect(3);
        }

        // The delay shrinks with attack speed: a 0.6 second delay at attackSpeed 1.5 waits 0.4
        // seconds.
        yield return new WaitForSeconds(_targetEffect.Delay / attackSpeed);
        yield return pieceCoroutineManager.StartPausableCoroutine(AttackCoreExecuteTarget());
        
        while (!_animationFinished)
        {
            yield return new WaitForSeconds(0.01f);
        }

        // The rest is whatever remains of attackSec after the time spent attacking, never below 0:
        // attackSec 2 with 1.4 seconds spent leaves 0.6 seconds.
        var _waitSec = Mathf.Max(((float)attackSec - ((float)quest.waveSec - (float)_attackStartSec)), 0f);
        
        if (attackRestCoroutine != null)
        {
            pieceCoroutineManager.StopCoroutine("WaitForAttackInterval");
            attackRestCoroutine = null;
        }
        attackRestCoroutine = pieceCoroutineManager.StartPausableCoroutine(pieceCoroutineManager.WaitForAttackInterval(_waitSec));
        PieceActExtension.Idle(this);
        ReleaseActLock();
    }
    
    /// <summary>
    /// Plays the attacker's own effect, once or multiHitCount times spaced by multiHitInterval /
    /// attackSpeed, and only when there is at least one target.
    /// </summary>
    IEnumerator AttackCoreExecuteSelf()
    {
        if (targets.Count <= 0)
        {
            yield break;
        }

        if (_attackEffect.Multi)
        {
            for (var i = 0; i < multiHitCount; i++)
            {
                ShowEffect();
                yield return new WaitForSeconds(multiHitInterval / attackSpeed);
            }
        }
        else
        {
            ShowEffect();
        }
    }
    IEnumerator AttackCoreExecuteTarget()
    {
        if (targets.Count <= 0)
        {
            yield break;
        }
        // Clearing this lets the first skill icon of this attack show.
        runeFxShown = false;
        switch (actTypeId)
        {
            case "attack":
                // Each hit refreshes targets first, so targets that died or left range between
                // hits are dropped.
                for (var hitCount = 0; hitCount < multiHitCount; hitCount++)
                {
                    float decreaseRate = 1.0f;
                    
                    Ai.UpdateTargets();
                    if (this is Unit && targets.Count > attackableCount)
                    {
                        ShowSkillIcon("runeFX_penetrate_base");
                    }

                    // fronts is only filled when a monster attacks; for other attackers IndexOf
                    // returns -1 and the guard icon below never shows.
                    List<Piece> fronts = new List<Piece>();
                    if (this is Monster)
                    {
                        foreach (var target in targets)
                        {
                            if (!target.act.isBack())
                            {
                                fronts.Add(target);
                            }
                        }
                    }

                    foreach (var target in targets)
                    {
                        // The reduction compounds across targets in the set's enumeration order,
                        // including the current target's own guard rate: two targets with guard
                        // rate 0.8 take 0.8 and 0.64 of full damage.
                        decreaseRate = decreaseRate * target.behindGuardRate;
                        if (target is Unit && target.behindGuardRate < 1.0f && 1 <= fronts.IndexOf(target))
                        {
                            target.ShowSkillIcon("runeFX_knight_base");
                        }
                        var _damage = calcDamage(target, multiHitCount, decreaseRate);
                        
                        // Damage is still computed for a target that is backing off, but it takes
                        // no hit and shows no effect.
                        if (target.act.isBack())
                        {
                        }
                        else
                        {
                            // Passing hitCount + 1 makes the target's dodge chance grow with each
                            // later hit of a multi-hit attack.
                            target.Damaged(_damage, this, hitCount + 1);
                            if (hitCount == 0 || _targetEffect.Multi)
                            {
                                ShowEffect(target);
                            }
                        }
                    }

                    yield return new WaitForSeconds(multiHitInterval / attackSpeed);
                }
                break;
            
            case "heal":
                for (var hitCount = 0; hitCount < multiHitCount; hitCount++)
                {
                    Ai.UpdateTargets();

                    foreach (var target in targets)
                    {
                        // Targets already at full hp are skipped, so they get no heal label or
                        // effect.
                        if (target.hp == target.maxHp)
                        {
                            continue;
                        }
                        var val = calcHealHp(target, multiHitCount);
                        target.Healed(val, this);
                        if (hitCount == 0 || _targetEffect.Multi)
                        {
                            ShowEffect(target);
                        }
                    }

                    yield return new WaitForSeconds(multiHitInterval / attackSpeed);
                }
                break;
        }
    }

    /// <summary>
    /// Base damage is At × 0.2 × the attribute rate against the enemy's attribute, split evenly
    /// across multiHitCount, then varied by up to ±5 %. Units hitting monsters also apply the
    /// weapon-versus-hardness bonus and the quest weapon rate. Later steps apply critical, berserk,
    /// the behind-guard reduction and the enemy's guard rate for this piece's attribute, and the
    /// result is truncated to an int.
    /// </summary>
    protected int calcDamage(Piece enemy, int _multiHitCount, float decreaseRate)
    {
        // Example: At 216, attribute rate 1 and 2 hits gives 216 × 0.2 / 2 = 21.6 before the
        // random spread.
        float at = At * 0.2f * GetAttributeRate(enemy, AttackType.Attack) / _multiHitCount;
        at = at + UnityEngine.Random.Range(at * -0.05f, at * 0.05f);
        if (this is Unit && enemy is Monster)
        {
            at = at * WeaponExtension.BonusRate((Weapon)this.weapon, (Hardness)enemy.hardness) * (float)questWeaponRate;
        }

        // 乾坤一擲
        if (this is Unit && 0 < criticalRate && UnityEngine.Random.Range(0f, 100f) <= criticalRate * 100)
        {
            at *= 1.5f;
            ShowSkillIcon("runeFX_arche_base");
        }
        // 怒りの波動
        if (0 < berserkRate)
        {
            // The bonus grows as this piece loses hp: at half hp with berserkRate 0.5 it is 0.5 ×
            // 0.25 × 8 = 1, which doubles the hit; at full hp it is 0.
            var rate = (1f - ((float)hp / (float)maxHp)) * Mathf.Pow(berserkRate, 2) * 8;
            at += at * rate;
        }
        at = at * decreaseRate;
        at = at * enemy.GetAttributeGuardRate(attr);

        return (int)at;
    }

    protected int calcHealHp(Piece enemy, int _multiHitCount)
    {
        // Same base formula as calcDamage using the Heal attribute rate; units add the quest
        // weapon rate, and berserk scales heals by the healer's own missing hp.
        float hp = At * 0.2f * GetAttributeRate(enemy, AttackType.Heal) / _multiHitCount;
        hp = hp + UnityEngine.Random.Range(hp * -0.05f, hp * 0.05f);
        if (this is Unit)
        {
            hp = hp * (float)questWeaponRate;
        }
        if (0 < berserkRate)
        {
            var rate = (1f - ((float)this.hp / (float)maxHp)) * Mathf.Pow(berserkRate, 2) * 8;
            hp += hp * rate;
        }

        return (int)hp;
    }

    /// <summary>
    /// A null enemy gives 1, so callers without an opponent get a neutral rate.
    /// </summary>
    public float GetAttributeRate(Piece enemy, AttackType attackType)
    {
        if (enemy == null)
        {
            return 1f;
        }
        return GetAttributeRate(enemy.attr, attackType);
    }

    public void Healed(int _val, Piece _actor = null)
    {
        // A full-hp piece takes no heal and shows no label.
        if (this.hp == this.maxHp)
            return;

        AddHp(_val);
        OnHealed(_val, _actor);

        ShowDamageLabel(_val, _actor, AttackType.Heal);
    }
    
    /// <summary>
    /// Resolves one incoming hit: no effect once the quest is cleared or lost, then the dodge and
    /// endure rolls, then hp loss, a damage label, and death or a possible knockback. Returns the
    /// label, or null when nothing was applied.
    /// </summary>
    public DamageLabel Damaged(int _val, Piece _actor = null, int hitCount = 0)
    {
        if (quest.isClearOrLose) return null;

        float _dodgeRate = dodgeRate;
        if (0 < hitCount)
        {
            if (dodgeRateMulti <= 0)
            {
                dodgeRateMulti = SingletonAppMonoBehaviour<Common>.instance.cache.consts.f("dodge_rate_multi", 0.65f);
            }
            // Later hits of a multi-hit attack are easier to dodge: base 0.1 with multiplier 0.65
            // gives 0.1 on hit 1 and 0.1 × (1 + 2 × 0.65) = 0.23 on hit 3. The multiplier is read
            // from the shared constants the first time it is needed.
            _dodgeRate = _dodgeRate + _dodgeRate * ((hitCount - 1) * dodgeRateMulti);
        }

        if (0 < _dodgeRate && UnityEngine.Random.Range(0f, 1f) <= _dodgeRate)
        {
            // 回避
            ShowSkillIcon("runeFX_dodge_base");
            return null;
        }
        // A killing blow on a piece above 1 hp may be survived: on a successful endure roll the
        // damage is cut to leave exactly 1 hp.
        if (this.hp - _val <= 0 && this.hp > 1 && 0 < endureRate && UnityEngine.Random.Range(0f, 1f) <= endureRate)
        {
            // 根性
            ShowSkillIcon("runeFX_endure_base");
            _val = this.hp - 1;
        }
        var beforeHp = (int)hp;
        AddHp(-_val);
        OnDamaged(_val);
        
        DamageLabel damageLabel = ShowDamageLabel(_val, _actor, AttackType.Attack);
        
        if (IsDead())
        {
            // Non-unit pieces lose their status icon on death, while units keep theirs.
            if (!(this is Unit))
            {
                if (pieceIcon != null)
                {
                    pieceIcon.DestroySelf();
                }
            }
            // Running actions are stopped before the Dead transition so no attack or knockback
            // finishes after death.
            CancelAct();
            PieceActExtension.Dead(this);
        } else if (!act.isParalysis()) {
            // Knockback triggers each time total lost hp crosses a multiple of maxHp ×
            // KnockbackDamageRate. With maxHp 1000 and rate 0.25, dropping from 800 to 700 hp
            // moves the count from 0 to 1 and knocks back; dropping from 700 to 600 stays at 1 and
            // does not.
            if ((int)((maxHp - beforeHp) / (maxHp * KnockbackDamageRate)) != (int)((maxHp - hp) / (maxHp * KnockbackDamageRate)))
            {
                CancelAct();
                // 呪圧
                if (_actor != null && 0 < _actor.sorceryRate && UnityEngine.Random.Range(0f, 1f) <= _actor.sorceryRate)
                {
                    _actor.ShowSkillIcon("runeFX_sorcery_base");
                    // A successful sorcery roll by the attacker doubles the knockback distance.
                    knockbackScale = 2;
                    PieceActExtension.Knockback(this);
                }
                else
                {
                    knockbackScale = 1;
                    PieceActExtension.Knockback(this);
                }
            } else if (_actor != null && 0 < _actor.sorceryRate2 && UnityEngine.Random.Range(0f, 1f) <= _actor.sorceryRate2 && !actLocked)
            {
                // 呪圧2
                _actor.ShowSkillIcon("runeFX_sorcery_base");
                knockbackScale = 1;
                PieceActExtension.Knockback(this);
            }
        }
        return damageLabel;
    }

    DamageLabel ShowDamageLabel(int _val, Piece _actor, AttackType attackType)
    {
        // Labels come from a pool under the piece's parent; the attacker's attribute rate against
        // this piece is passed along with the piece.
        var labelObj = ObjectPool.Get(quest.damageLabelPrefab, baseTr.parent);
        var component = labelObj.GetComponent<DamageLabel>();
        var attrRate = _actor != null ? _actor.GetAttributeRate(this, attackType) : 1f;
        component.Init(this, attrRate);
        if (attackType == AttackType.Heal)
        {
            component.SetHealText(_val.ToString(), this is Monster);
        }
        else
        {
            component.SetDamageText(_val.ToString(), this is Monster);
        }
            
        component.StartTween();
        return component;
    }

    /// <summary>
    /// The default of -1 restores full hp; any other value is used as the new hp. Revive also
    /// clears the animation lock and the act lock so Update resumes, and restores the default flip.
    /// </summary>
    public virtual void Revive(int _hp = -1)
    {
        this.hp = (EncryptInt)(_hp != -1 ? _hp : (int)maxHp);
        PieceActExtension.Idle(this);
        animationLocked = false;
        ReleaseActLock();
        ssHelper.hFlip = defaultFlip;
        if (lifeBar != null)
        {
            lifeBar.UpdateDisplay();
        }
    }

    /// <summary>
    /// Shows an effect either on this piece (no target) or on a target. When effects are turned
    /// off, only the self call plays the attack sound. Any exception inside, such as a missing
    /// bundle entry, is logged as a warning instead of interrupting the attack.
    /// </summary>
    protected void ShowEffect(Piece _target = null)
    {
        if (UserInfo.Instance.QuestEffectCut)
        {
            if (_target == null)
            {
                // SE 再生
                quest.common.audioManager.PlaySE(attackSe);    
            }
            return;
        }
        
        try {
            string _effectName, effectCode, secondKey;
            Transform parent = null;
            var _baseLocalPos = Vector3.zero;
            var _scale = Vector3.one;

            if (_target == null)
            {
                // 自身の攻撃エフェクト
                _target = this;
                _effectName = _attackEffect.Name;
                effectCode = _attackEffect.NameCore;
                secondKey = _attackEffect.SecondKey;
                var _x = _attackEffect.X;
                var _y = _attackEffect.Y;
                // Self effect offsets scale with the piece's image size only when that size is
                // positive.
                if (0 < imageScale) {
                    _x *= imageScale;
                    _y *= imageScale;
                }
                // A small random negative z puts the effect slightly in front of the piece and
                // keeps overlapping effects from sharing a depth.
                _baseLocalPos = new Vector3(_x, _y, UnityEngine.Random.Range(-0.001f, -0.002f));
                parent = baseTr;

                // SE 再生
                quest.common.audioManager.PlaySE(attackSe);
            }
            else
            {
                _effectName = _targetEffect.Name;
                effectCode  = _targetEffect.NameCore;
                secondKey = _targetEffect.SecondKey;
                // Hit positions spread randomly up to a quarter of the target's size horizontally
                // and an eighth vertically, unless the effect sets its own spread (any value other
                // than -1).
                var _dx = _target.largeness / 4;
                var _dy = _target.largeness / 8;
                if (_targetEffect.RandX != -1f)
                {
                    _dx = _targetEffect.RandX;
                }

                if (_targetEffect.RandY != -1f)
                {
                    _dy = _targetEffect.RandY;
                }

                var x = UnityEngine.Random.Range(-1 * _dx, _dx);
                var y = UnityEngine.Random.Range(-1 * _dy, _dy);

                // 対象の足下にエフェクト
                if (_targetEffect.Ground)
                {
                    // Cancels the anchor's own y offset and the target's offsetY so the effect
                    // sits at the target's base line instead of at its anchor.
                    var _origin = -1 * (_target.effectTr.localPosition.y + _target.offsetY);
                    _baseLocalPos = new Vector3(x, _origin, UnityEngine.Random.Range(-0.001f, -0.002f));
                }
                else
                {
                    _baseLocalPos = new Vector3(x, y, UnityEngine.Random.Range(-0.001f, -0.002f));
                }
                parent = _target.effectTr;
            }

            if (_effectName == string.Empty)
            {
                return;
            }
            
            GameObject prefab = null;
            // Effects whose name starts with effect_ss are looked up by their code and shown at
            // quarter scale; all other effects use the bundle's main entry at full scale.
            if (_effectName.StartsWith("effect_ss"))
            {
                _scale = new Vector3(0.25f, 0.25f, 0.25f);
                prefab = (GameObject)quest.bundleObjects[_effectName][effectCode];
            }
            else if (_effectName.StartsWith("effect_pd"))
            {
                prefab = (GameObject)quest.bundleObjects[_effectName]["main"];
            }
            else
            {
                prefab = (GameObject)quest.bundleObjects[_effectName]["main"];
            }

            if (prefab == null)
            {
                return;
            }

            Quaternion _rotate = prefab.transform.rotation;
            if (this.direction == DirectionType.Left)
            {
                _rotate.y += 180;
            }

            // The factory runs only when the pool has no reusable instance; effect_ss prefabs get
            // an animation helper, others are instantiated with their particle systems collected.
            var obj = ObjectPool.Get(prefab, parent, () =>
            {
                if (_effectName.StartsWith("effect_ss"))
                {
                    var _ssHelper = SSHelper.InitAssetBundle(prefab, parent);
                    var _base = _ssHelper.gameObject.AddComponent<EffectBase>();
                    _ssHelper.transform.localScale = _scale;
                    _ssHelper.Root.PlayTimes = 1;
                    _ssHelper.assetKey = _effectName;
                    _base.sprite = _ssHelper.Root;
                    return _base;
                }
                else
                {
                    var _obj = (GameObject)UnityEngine.Object.Instantiate(prefab, Vector3.zero, _rotate);
                    _obj.transform.parent = parent;
                    var _base = _obj.AddComponent<EffectBase>();
                    _base.pd = _obj.GetComponentsInChildren<IcoParticleSystem>();
                    return _base;
                }
            });
            obj.transform.localScale = _scale;
            obj.transform.localPosition = _baseLocalPos;

            // The animation is chosen by secondKey on every use, and the object returns to the
            // pool when it finishes playing.
            if (_effectName.StartsWith("effect_ss"))
            {
                var ssPrefab = obj.GetComponent<SSHelper>();
                var _base = obj.GetComponent<EffectBase>();
                ssPrefab.ChangeAnimation(secondKey);
                ssPrefab.Root.FunctionPlayEnd = (_sprite) =>
                {
                    _base.AsReUsable();
                    obj.SetActive(false);
                    return true;	
                };
            }
            obj.SetActive(true);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("ShowEffect Exception : \n" + e.Message + ":\n" + e.ToString());
        }
    }
    
    /// <summary>
    /// Skipped when effects are off; the shown flag blocks overlaps until the coroutine clears it
    /// about 0.5 seconds later.
    /// </summary>
    public void ShowIyashiEffect()
    {
        if (UserInfo.Instance.QuestEffectCut)
        {
            return;
        }
        if (iyashiEffectShown)
        {
            return;
        }
        iyashiEffectShown = true;
        pieceCoroutineManager.StartCoroutine(ShowIyashiEffectCoroutine());
    }

    IEnumerator ShowIyashiEffectCoroutine()
    {
        if (UserInfo.Instance.QuestEffectCut)
        {
            yield break;
        }

        // The prefab is loaded once and cached on the quest, so every piece shares it.
        if (quest.IyashiEffectPrefab == null)
        {
            quest.IyashiEffectPrefab = (GameObject)Resources.Load("SS/effect_iyashi/Prefab/effect_iyashi");
        }
        var _ssHelper = SSHelper.InitAssetBundle(quest.IyashiEffectPrefab, effectTr);
        var _z = _ssHelper.transform.localPosition.z - UnityEngine.Random.Range(0.001f, 0.002f);
        _ssHelper.transform.localPosition = new Vector3(0, 0, _z);
        _ssHelper.transform.localScale = new Vector3(0.25f, 0.25f, 1);
        // Monster effects are also scaled by largeness / 80, so larger monsters get a larger
        // effect.
        if (this is Monster)
        {
            _ssHelper.transform.localScale *= largeness / 80;
        }
        _ssHelper.DestroyAtEnd(1);
        
        yield return new WaitForSeconds(0.3f);
        // SE 再生
        quest.common.audioManager.PlaySE("sound/S-47");

        yield return new WaitForSeconds(0.2f);
        iyashiEffectShown = false;
    }

    /// <summary>
    /// Creates the icon holder on first use and then only adds sprites to it. Units and main
    /// characters attach it to the effect anchor, others to baseTr, and its depth is set from the
    /// piece's z so nearer pieces draw their icons above.
    /// </summary>
    public void AddPieceIcon(string _spriteName, int _count = 0, bool _showByManual = false)
    {
        if (pieceIcon == null)
        {
            var pieceIconObj = (GameObject)UnityEngine.Object.Instantiate(quest.pieceIconPrefab);
            if (this is Unit || this is MainCharacter)
            {
                pieceIconObj.transform.parent = effectTr;
            } else {
                pieceIconObj.transform.parent = baseTr;
            }

            var z = transform.localPosition.z + UnityEngine.Random.Range(-0.001f, -0.002f);
            pieceIconObj.transform.localPosition = new Vector3(10, 30, z);

            pieceIcon = pieceIconObj.GetComponent<PieceIcon>();
            pieceIcon.showByManual = _showByManual;
            pieceIcon.sprite.depth = 20 - (int)baseTr.localPosition.z;
        }
        pieceIcon.AddSprite(_spriteName, _count);
    }

    public void ShowPieceIcon()
    {
        if (pieceIcon != null)
        {
            pieceIcon.ShowByManual();
        }
    }

    /// <summary>
    /// Only stops Update's per-frame logic and shows the idle pose; running coroutines and
    /// animations continue, unlike Pause.
    /// </summary>
    public void PauseAct()
    {
        paused = true;
        OnIdle();
    }

    public void ResumeAct()
    {
        paused = false;
    }

    /// <summary>
    /// Freezes the animation, Update's logic and the pausable coroutines together; Resume undoes
    /// all three.
    /// </summary>
    public void Pause()
    {
        sprite.AnimationPause(true);
        paused = true;
        pieceCoroutineManager.CoroutinePause();
    }

    public void Resume()
    {
        sprite.AnimationPause(false);
        paused = false;
        pieceCoroutineManager.CoroutineResume();
    }

    public void TerminateAnimation()
    {
    }
}
