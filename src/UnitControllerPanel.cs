/*
 * Drives one unit button in a quest. The first affordable click spawns the unit and spends power,
 * and later clicks level it up at a cost that grows with level. Every frame, UpdateDisplay redraws
 * the labels, button material and seed icon from the shared unit reference and the current power.
 * onInit must run first: it sets the button textures and usable flag that both Update and the lazy
 * material properties rely on. Swipes move the piece between Forward and Back mode. Holding the
 * button can repeat clicks through a coroutine, and effects are drawn from ObjectPool.
 */
using System.Collections;
using UnityEngine;
using System;
using IcoCommand;
using System.Collections.Generic;
using Library_SpriteStudio;

public class UnitControllerPanel : ControllerPanelBase {

    public UILabel labelMax;
    public UILabel labelNoSp;
    public GameObject lifeBarGo;

    public enum Mode
    {
        Forward,
        Back,
    }

    /// <summary>
    /// Set only by OnSwipe and InitPositionAndMode; Back means the unit was swiped down and sent
    /// back.
    /// </summary>
    public Mode mode;

    public UISprite seedIcon;
    public SeedControllerPanel seedControllerPanel_;
    public InteractiveMovieClipBehaviour effectMc;
    public bool IsForward() { return mode == Mode.Forward; }
    public bool IsBack() { return mode == Mode.Back; }

    public SeedControllerPanel seedControllerPanel
    {
        get {
            return seedControllerPanel_;
        }
    }

    #region マテリアル
    /// <summary>
    /// Backing fields for the lazily built button materials; the properties below create, cache and
    /// destroy them.
    /// </summary>
    Texture _activeTexture;
    Material _activeMaterial;
    Texture _inactiveTexture;
    Material _inactiveMaterial;

    /// <summary>
    /// Setting a texture clears the cached material, so the next read rebuilds it from the new
    /// texture.
    /// </summary>
    Texture m_ActiveTexture
    {
        get {
            return _activeTexture;
        }
        set {
            _activeTexture = value;
            m_ActiveMaterial = null;
        }
    }
    Material m_ActiveMaterial
    {
        get
        {
            // With no texture or the blank one, the default button image on a plain transparent
            // shader is used; otherwise the unit texture is drawn through a mask shader with the
            // button mask.
            if ( _activeMaterial == null )
            {
                if ( m_ActiveTexture == null || m_ActiveTexture == Common.instance.blankTexture ) {
                    _activeMaterial = new Material( Shader.Find( "Unlit/Transparent Colored" ) );
                    _activeMaterial.SetTexture( "_MainTex", Resources.Load<Texture>( "Common/Textures/monster_btn" ) );
                } else {
                    _activeMaterial = new Material( Shader.Find( "Custom/ChromaPack/Mask" ) );
                    _activeMaterial.SetTexture( "_MainTex", m_ActiveTexture );
                    _activeMaterial.SetTexture( "_MaskTex", Resources.Load<Texture>( "Mask/Btn" ) );
                }
            }
            return _activeMaterial;
        }
        set
        {
            // The replaced material is destroyed unless it is the same object, so assigning null
            // releases it.
            if ( _activeMaterial != null && _activeMaterial != value )
            {
                GameObject.Destroy( _activeMaterial );
            }
            _activeMaterial = value;
        }
    }
    /// <summary>
    /// Works like the active pair; onInit currently gives both the same texture, yet they remain
    /// separate material instances.
    /// </summary>
    Texture m_InactiveTexture
    {
        get
        {
            return _inactiveTexture;
        }
        set
        {
            _inactiveTexture = value;
            m_InactiveMaterial = null;
        }
    }
    Material m_InactiveMaterial
    {
        get
        {
            if ( _inactiveMaterial == null )
            {
                if ( m_InactiveTexture == null || m_InactiveTexture == Common.instance.blankTexture ) {
                    _inactiveMaterial = new Material( Shader.Find( "Unlit/Transparent Colored" ) );
                    _inactiveMaterial.SetTexture( "_MainTex", Resources.Load<Texture>( "Common/Textures/monster_btn" ) );
                } else {
                    _inactiveMaterial = new Material( Shader.Find( "Custom/ChromaPack/Mask" ) );
                    _inactiveMaterial.SetTexture( "_MainTex", m_InactiveTexture );
                    _inactiveMaterial.SetTexture( "_MaskTex", Resources.Load<Texture>( "Mask/Btn" ) );
                }
            }
            return _inactiveMaterial;
        }
        set
        {
            if ( _inactiveMaterial != null && _inactiveMaterial != value )
            {
                GameObject.Destroy( _inactiveMaterial );
            }
            _inactiveMaterial = value;
        }
    }
    #endregion

    protected override void onInit()
    {
        // Without a unit document the panel stays unusable, which makes Update skip every redraw.
        if( unitDocument == null ){
            isUsable = false;
            return;
        }

        gameObject.SetActive( true );
        isUsable = true;

        // Both textures come from the quest texture table keyed by the unit id, e.g.
        // "unit/unit_btn_12" for id "12".
        m_ActiveTexture = quest.textures[ "unit/unit_btn_" + unitDocument.s( "id", string.Empty )];
        m_InactiveTexture = quest.textures[ "unit/unit_btn_" + unitDocument.s( "id", string.Empty )];

        if ( image.panel != null )
        {
            image.panel.MarkMaterialAsChanged( image.material, false );
        }
        image.material = m_ActiveMaterial;

        titleLabel.text = "Guts\nCost";

        // When the seed panel is unusable the seed icon stays hidden.
        if( !seedControllerPanel.isUsable ){
            seedIcon.gameObject.SetActive(false);
        }

        UpdateDisplay();
    }

    public int CurrentCost()
    {
        // Before a spawn the cost is the document's "cost", default 0.
        if( unit == null ){
            return unitDocument.i( "cost", 0 );
        }

        // After a spawn the cost is cost × 0.2 × level, truncated: cost 55 at level 3 gives 33,
        // and cost 7 at level 1 gives 1.
        return (int)((int)unit.cost * 0.2f * (int)unit.level);
    }

    void Update()
    {
        if( !isUsable ){
            return;
        }

        UpdateDisplay();
    }

    public void OnClick()
    {
        if( !quest.firstWaveStarted ){
            return;
        }

        if( unitDocument == null ){
            DisableButtonClick();
            return;
        }

        // The cost is checked before spawning or levelling, so the price paid is the one for the
        // current level.
        if( !quest.powerupButton.IsEnoughPower( CurrentCost() ) ){
            DisableButtonClick();
            return;
        }

        bool isAdded = false;

        if( unit == null )
        {
            if( !quest.IsUnitSpawnable() ){
                DisableButtonClick();
                return;
            }

            quest.common.audioManager.PlaySE( "sound/S-12" );
            quest.powerupButton.UsePower( CurrentCost() );
            unit = quest.AddUnit( unitDocument, num, this );
            quest.mainCharacter.UnitGoOutAnimation();
            isAdded = true;

            // A unit spawned while the quest or user play is not running is stopped and paused at
            // once.
            if ( !quest.IsPlaying() || !quest.IsUserPlayPlaying() )
            {
                unit.SetAnimation( PieceAnimationType.Stop );
                unit.Pause();
            }
        }
        else
        {
            // Clicks on a dead unit do nothing, not even a redraw.
            if( unit.IsDead() ){
                return;
            }

            // At max level a click spends nothing and only redraws.
            if( !unit.IsLevelMax() )
            {
                quest.powerupButton.UsePower( CurrentCost() );
                unit.LevelUp();
                quest.common.audioManager.PlaySE( "sound/S-13" );
                StartCoroutine( "ShowLevelupEffect" );
            }
        }

        // Passing isAdded suppresses the seed icon bounce on the spawn click.
        UpdateDisplay( isAdded );
    }

    void OnPress( bool _pressed )
    {
        if ( UserInfo.Instance.ContinuityGutsUp )
        {
            if ( _pressed )
            {
                // The coroutine is stopped before it is started, so repeated presses never run two
                // loops.
                StopCoroutine( "ContinuityGutsUp" );
                StartCoroutine( "ContinuityGutsUp" );
            }
            else
            {
                StopCoroutine( "ContinuityGutsUp" );
            }
        }
    }

    IEnumerator ContinuityGutsUp()
    {
        // After an initial delay of 0.5 s plus the user setting, OnClick fires every 0.05 s until
        // release stops it.
        float _sec = 0.5f + UserInfo.Instance.ContinuityGutsUpValue;
        yield return new WaitForSeconds( _sec );
        for ( ; ; )
        {
            OnClick();
            yield return new WaitForSeconds( 0.05f );
        }
    }

    public override void OnSwipe( bool isSwipeDown )
    {
        // Swipes do nothing, not even the sound, when there is no unit or it is dead.
        if( unit == null ){
            return;
        }

        if( unit.IsDead() ){
            return;
        }

        quest.common.audioManager.PlaySE( "sound/S-3" );

        // Swiping down tweens the piece down and sends the unit back. Swiping up tweens it to its
        // start position, unflips the sprite and sets it idle.
        if( isSwipeDown ){
            TweenPosition tween = TweenPosition.Begin( pieceGo, DURATION, downPos );
            tween.eventReceiver = gameObject;

            unit.CancelAct();
            unit.Back();
            mode = Mode.Back;
        }
        else{
            TweenPosition tween = TweenPosition.Begin( pieceGo, DURATION, initialPos );
            tween.eventReceiver = gameObject;

            unit.ssHelper.hFlip = false;

            unit.Idle();
            mode = Mode.Forward;
        }
    }

    public void InitPositionAndMode()
    {
        // Only resets the piece tween and mode; the unit itself is not told to move.
        if( IsBack() ){
            TweenPosition tween = TweenPosition.Begin( pieceGo, DURATION, initialPos );
            tween.eventReceiver = gameObject;

            mode = Mode.Forward;
        }
    }

    float lastEffectShow = 0f;
    GameObject levelupEffectPrefab;
    public IEnumerator ShowLevelupEffect()
    {
        // Calls within 0.15 s of real time of the last shown effect are dropped, so held-button
        // repeats do not stack effects.
        if ( Time.realtimeSinceStartup < lastEffectShow + 0.15f ) { yield break; }
        lastEffectShow = Time.realtimeSinceStartup;

        if ( levelupEffectPrefab == null )
        {
            levelupEffectPrefab = Resources.Load( "IcoParticle/gutsup/gutsup" ) as GameObject;
        }

        // The factory passed to the pool instantiates the particle prefab under this panel and
        // sets it to destroy itself after 0.8 s.
        var _object = ObjectPool.Get( levelupEffectPrefab, transform, () =>
        {
            GameObject go = GameObject.Instantiate( levelupEffectPrefab ) as GameObject;
            go.transform.parent = transform;

            EffectBase _base = go.GetComponent<EffectBase>();
            _base.autoDestroySec = 0.8f;
            _base.pd = go.GetComponentsInChildren<IcoParticleSystem>();
            return _base;
        } );

        // The position is set on every call, whether the object is new or reused.
        _object.transform.localPosition = new Vector3( 52f, -120f, -10f );

        yield break;
    }

    public void ShowSkillIcon( GameObject _prefab )
    {
        // 表示を見てないと発動してもSSの更新止まってそう(´・_・`)
        if ( !gameObject.activeInHierarchy ) { return; }

        var _object = ObjectPool.Get( _prefab, transform, () =>
        {
            SSHelper _ssHelper = SSHelper.InitAssetBundle( _prefab, transform );
            _ssHelper.Root.PlayTimes = 1;

            EffectBase _base = _ssHelper.gameObject.AddComponent<EffectBase>();

            _base.sprite = _ssHelper.Root;

            // A small random z between -1.002 and -1.001 gives overlapping icons slightly
            // different depths.
            float _tempZ = -1f - UnityEngine.Random.Range( 0.001f, 0.002f );
            _ssHelper.transform.localPosition = new Vector3( 56f, -72f, _tempZ );
            _ssHelper.transform.localScale = new Vector3( 0.8f, 0.8f, 1f );

            // When the one-time animation ends, the effect is marked reusable and hidden so the
            // pool can hand it out again.
            _ssHelper.Root.FunctionPlayEnd = delegate ( GameObject _sprite )
            {
                _base.AsReUsable();
                _ssHelper.gameObject.SetActive( false );
                return true;
            };
            return _base;
        } );
    }

    public void RefreshDisplay()
    {
        // Dropping the unit reference makes the redraw show the spawn state.
        unit = null;
        UpdateDisplay();
    }

    public void UpdateDisplay( bool _isAdded = false )
    {
        int currentCost = CurrentCost();

        // A dead unit is drawn as if none were spawned; the label shows "-" over the spawn cost
        // with group separators, e.g. "-\n1,200".
        if ( unit == null || ( unit != null && unit.IsDead() ) )
        {
            label.gameObject.SetActive( true );
            labelMax.gameObject.SetActive( false );
            labelNoSp.gameObject.SetActive( false );
            label.text = string.Format ("-\n{0}", currentCost.ToString("N0"));
            effectMcBaseGo.SetActive( false );

            seedIcon.gameObject.SetActive(false);

            if ( image.panel != null )
            {
                image.panel.MarkMaterialAsChanged( image.material, false );
            }
            // The active material means the unit can be afforded and spawned now; otherwise the
            // inactive one is shown.
            if( quest.powerupButton.IsEnoughPower( currentCost )
                && quest.IsUnitSpawnable() ){
                image.material = m_ActiveMaterial;
                collider.enabled = true;
            }else{
                image.material = m_InactiveMaterial;
            }
        }
        else
        {

            int _lv = (int)unit.level;

            // Levels at or above the "max_guts_up_count" constant (default 40) show the max label
            // instead of level and cost.
            if ( _lv >= Common.instance.cache.consts.i( "max_guts_up_count", 40 ) )
            {
                label.gameObject.SetActive( false );
                labelMax.gameObject.SetActive( true );
            }
            else
            {
                label.gameObject.SetActive( true );
                labelMax.gameObject.SetActive( false );
                label.text = _lv.ToString() + "\n" + currentCost.ToString ("N0");
            }

            if ( image.material != m_ActiveMaterial )
            {
                image.material = m_ActiveMaterial;
            }

            // The no-power label appears only when the next level is unaffordable and the unit is
            // not maxed.
            if ( quest.powerupButton.IsEnoughPower( currentCost ) || _lv >= Common.instance.cache.consts.i( "max_guts_up_count", 40 ) ){
                labelNoSp.gameObject.SetActive( false );
            }else{
                labelNoSp.gameObject.SetActive( true );
            }

            if( seedControllerPanel != null && seedControllerPanel.isUsable ){
                seedIcon.gameObject.SetActive(true);

                if( seedControllerPanel.IsCallable() ){
                    // The bounce plays only when the icon switches from off to on, since the
                    // sprite is set to on right after; it shrinks to 0.85 over 0.05 s, then plays
                    // the effect and scales back.
                    if( seedIcon.spriteName == "twincleSeed_off" && !_isAdded ){
                        var _originalScale = seedIcon.transform.localScale;
                        TweenScale _scaleTween = TweenScale.Begin( seedIcon.gameObject, 0.05f, _originalScale * 0.85f );

                        _scaleTween.onFinished = delegate(UITweener _first)
                        {
                            effectMcBaseGo.SetActive(true);
                            effectMc.movieClip.gotoAndPlay(0);
                            TweenScale.Begin( seedIcon.gameObject, 0.05f, _originalScale );
                        };
                    }
                    seedIcon.spriteName = "twincleSeed_on";
                }else{
                    seedIcon.spriteName = "twincleSeed_off";
                }
            }
        }
    }

    public Vector3 lifeBarPosition
    {
        get
        {
            // Uses the piece's world x and the label's world y, nudged by a small fixed offset.
            Vector3 _localBarPosition = new Vector3( pieceGo.transform.position.x, label.transform.position.y, 0f );
            _localBarPosition += new Vector3( 0.015f, -0.01f, 0f );
            return _localBarPosition;
        }
    }

    GameObject effectMcBaseGo
    {
        get
        {
            return effectMc.transform.parent.gameObject;
        }
    }

    public void OnPanelAnimation( bool show )
    {
        if( lifeBarGo == null ){
            return;
        }

        // Shown, the bar sits on this piece at full alpha; hidden, it moves under the seed panel's
        // piece at half alpha.
        if( show ){
            UpdateLifeBar( pieceGo.transform, new Vector3( 60f, -135f, -1f ), 1f );
        }else{
            UpdateLifeBar( seedControllerPanel.pieceGo.transform, new Vector3( 55f, -155f, -1f ), 0.5f );
        }
    }

    void UpdateLifeBar( Transform _parent, Vector3 _pos, float _alpha )
    {
        // The bar is reparented at once, then faded to 0 and back up to the target alpha over 0.2
        // s each.
        lifeBarGo.transform.parent = _parent;
        lifeBarGo.transform.localPosition = _pos;

        TweenAlpha tween = TweenAlpha.Begin( lifeBarGo, 0.2f, 0f );
        tween.onFinished = delegate( UITweener _tween ) {
            TweenAlpha.Begin( lifeBarGo, 0.2f, _alpha );
        };
    }

    void OnDestroy()
    {
        if ( image != null )
        {
            Destroy( image.material );
        }
        image.material = null;
        // Assigning null through the properties destroys any cached materials still held.
        this.m_ActiveMaterial   = null;
        this.m_InactiveMaterial = null;
    }
}
