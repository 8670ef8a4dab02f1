using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the unit and monster detail pages: the piece's picture, its radar charts and a motion
/// preview (SpriteStudio) that idles or attacks at the piece's attack interval and speed.
/// Subclasses read their documents in LoadDocuments and fill the labels in
/// LoadDisplayByDocuments; the idle and attack check boxes switch the preview.
/// </summary>
public class DetailPageBase : PageBase
{
    const string IDLE_ANIMATION = "s";
    const string ATTACK_ANIMATION = "a";
    const float MOTION_SCALE = 0.3f;
    const float MIN_ATTACK_SEC = 0.1f;
    const string SS_SHADER_BUNDLE = "common/ssshader";

    public UITexture detailImage;
    public Vector3 detailImageOriginalPosition;
    public SelectListParts detailSelectListParts;
    public UIDraggablePanel raderChartDraggablePanel;

    public UICheckbox idleCheckBox;
    public UICheckbox attackCheckBox;
    public UIImageButton protectButton;
    public UILabel motionNameLabel;
    /// <summary>Parent of the motion preview.</summary>
    public Transform motionBaseTr;

    public string pieceId;
    public PieceParameter pieceParameter;
    public TriggerRange unitRange;

    /// <summary>The motion preview; null until LoadUnit or LoadMonster has built it.</summary>
    public SSHelper sprite;
    private GameObject motionGo;

    /// <summary>Seconds between two attacks of the preview, and the attack animation speed.</summary>
    public float attackSec = 1f;
    public float attackSpeed = 1f;

    private MonoBehaviour _motionCoroutine;
    /// <summary>
    /// Runs the preview's coroutines on a child of its own, so they can be stopped together
    /// without touching the page's.
    /// </summary>
    public MonoBehaviour motionCoroutine
    {
        get
        {
            if (_motionCoroutine == null)
            {
                GameObject _go = new GameObject();
                _go.name = "MotionCoroutine";
                _go.transform.parent = transform;
                _motionCoroutine = _go.AddComponent<PageCoroutine>();
            }
            return _motionCoroutine;
        }
    }

    protected virtual DirectionType defaultDirection
    {
        get { return DirectionType.Right; }
    }

    public override IEnumerator OnInit()
    {
        if (idleCheckBox != null)
        {
            idleCheckBox.onStateChange = IdleButton;
        }
        if (attackCheckBox != null)
        {
            attackCheckBox.onStateChange = AttackButton;
        }
        yield break;
    }

    public virtual void LoadDocuments()
    {
    }

    public virtual void LoadDisplayByDocuments()
    {
    }

    #region motion
    public IEnumerator LoadUnit(Document _document)
    {
        attackSec = _document.sec("attack_ms", 1f);
        attackSpeed = _document.f("quick", 1f);
        string _id = _document.s("id");
        yield return StartCoroutine(LoadMotion("unit/unit_" + _id, "unit_" + _id));
    }

    public IEnumerator LoadMonster(Document _document)
    {
        attackSec = _document.sec("attack_ms", 1f);
        attackSpeed = 1f;
        string _id = _document.s("id");
        yield return StartCoroutine(LoadMotion("monster/monster_" + _id, "monster_" + _id));
    }

    /// <summary>
    /// Loads the piece's bundle with the SpriteStudio shader bundle and builds the preview in
    /// place of any earlier one. A bundle that fails leaves no preview.
    /// </summary>
    private IEnumerator LoadMotion(string _assetName, string _contentName)
    {
        AssetResources _assets = SingletonAppMonoBehaviour<AssetResources>.instance;
        _assets.LoadAssetBundleByName(_assetName);
        _assets.LoadAssetBundleByName(SS_SHADER_BUNDLE);
        while (!_assets.IsRequestDone(_assetName) || !_assets.IsRequestDone(SS_SHADER_BUNDLE))
        {
            yield return null;
        }

        GameObject _prefab = _assets.GetContents<GameObject>(_assetName, _contentName);
        if (_prefab == null)
        {
            yield break;
        }

        if (motionGo != null)
        {
            Destroy(motionGo);
        }
        motionGo = new GameObject();
        motionGo.name = "Motion";
        motionGo.transform.parent = motionBaseTr != null ? motionBaseTr : transform;
        motionGo.transform.localPosition = Vector3.zero;
        motionGo.transform.localScale = new Vector3(MOTION_SCALE, MOTION_SCALE, 1f);

        sprite = SSHelper.InitAssetBundle(_prefab, motionGo.transform);
        sprite.gameObject.SetActive(true);
        InitMotionObject(false);
    }

    /// <summary>
    /// Puts the preview back in place, facing the page's direction. Outside an attack it idles.
    /// </summary>
    public void InitMotionObject(bool _isAttack)
    {
        if (sprite == null)
        {
            return;
        }
        sprite.transform.localPosition = Vector3.zero;
        sprite.hFlip = defaultDirection.IsFlip();
        if (!_isAttack)
        {
            SetAnimation(IDLE_ANIMATION, defaultDirection, 1f, 0);
        }
    }

    protected virtual void SetAnimation(string _animationName, DirectionType _direction, float attackSpeed = 1f, int playTimes = 0)
    {
        if (sprite == null || sprite.Root == null)
        {
            return;
        }
        sprite.hFlip = _direction.IsFlip();
        sprite.Root.AnimationNo = sprite.Root.AnimationGetIndexNo(_animationName);
        sprite.Root.RateTimeAnimation = attackSpeed;
        sprite.Root.PlayTimes = playTimes;
        sprite.Root.AnimationPlay();
    }

    /// <summary>
    /// Plays the attack once every attackSec at attackSpeed until stopped. Waits for the preview
    /// when it is still loading.
    /// </summary>
    protected IEnumerator ShowAttack()
    {
        while (sprite == null)
        {
            yield return null;
        }
        while (sprite != null)
        {
            SetAnimation(ATTACK_ANIMATION, defaultDirection, attackSpeed, 1);
            yield return new WaitForSeconds(Mathf.Max(attackSec, MIN_ATTACK_SEC));
        }
    }

    public void ResetMotionCoroutine()
    {
        motionCoroutine.StopAllCoroutines();
    }

    public void SetTimeScale(float _timeScale)
    {
        Time.timeScale = _timeScale;
    }

    protected virtual void AttackButton(bool isChecked)
    {
        if (!isChecked)
        {
            return;
        }
        ResetMotionCoroutine();
        motionCoroutine.StartCoroutine(ShowAttack());
        InitMotionObject(true);
    }

    protected virtual void IdleButton(bool isChecked)
    {
        if (!isChecked)
        {
            return;
        }
        ResetMotionCoroutine();
        InitMotionObject(false);
    }
    #endregion

    #region chart
    /// <summary>
    /// Draws a radar chart under _baseTr, replacing any earlier one: one point per value, the
    /// first straight up and the rest clockwise at equal angles, _radius × value from the
    /// centre (negative values sit at the centre; values above 1 go past the radius).
    /// </summary>
    public void DrawChart(Transform _baseTr, List<float> _percents, float _radius, Color _color)
    {
        foreach (Transform _child in _baseTr)
        {
            Destroy(_child.gameObject);
        }

        int _count = _percents.Count;
        for (int i = 0; i < _count; i++)
        {
            float _angle = Mathf.PI / 2f - 2f * Mathf.PI * i / _count;
            float _length = _radius * Mathf.Max(0f, _percents[i]);

            GameObject _point = new GameObject();
            _point.name = "RaderChartPoint" + i;
            _point.transform.parent = _baseTr;
            _point.transform.localPosition = new Vector3(Mathf.Cos(_angle) * _length, Mathf.Sin(_angle) * _length, 0f);
            _point.transform.localScale = Vector3.one;
            UISprite _sprite = _point.AddComponent<UISprite>();
            _sprite.color = _color;
        }
    }

    public Color GetColorOfAttr(int _attrId)
    {
        switch ((Attr)_attrId)
        {
        case Attr.Fire:
            return new Color(1f, 0.35f, 0.3f, 0.8f);
        case Attr.Water:
            return new Color(0.3f, 0.55f, 1f, 0.8f);
        case Attr.Wind:
            return new Color(0.35f, 0.85f, 0.35f, 0.8f);
        case Attr.Light:
            return new Color(1f, 0.9f, 0.35f, 0.8f);
        case Attr.Dark:
            return new Color(0.65f, 0.35f, 0.9f, 0.8f);
        default:
            return new Color(1f, 1f, 1f, 0.8f);
        }
    }
    #endregion

    /// <summary>The lock button shows whether the piece is protected.</summary>
    public void SetProtectButtonSprite(bool _protected)
    {
        if (protectButton == null)
        {
            return;
        }
        string _spriteName = _protected ? "btn-lock" : "btn-unlock";
        protectButton.normalSprite = _spriteName;
        protectButton.hoverSprite = _spriteName;
        protectButton.pressedSprite = this.PushedSpriteName(_spriteName);
        if (protectButton.target != null)
        {
            protectButton.target.spriteName = _spriteName;
        }
    }
}
