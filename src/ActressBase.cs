/*
 * Shows one story character on screen. Show records the new character document and calls
 * Appearance, which places the object and can slide it in from, or out to, x ±720. Appearance then
 * runs one callback that sets the body and face textures and the emotion effect. After any slide
 * it runs a second callback that greys or whitens the sprites, shows or hides the name plate and
 * may make the speaker hop. An emotion effect is an SSHelper object parented here plus an
 * EmotionBase script added to actressBase, which animates that transform until SetEmotion ends it;
 * subclasses supply positions, name placement and face placement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActressBase : MonoBehaviour
{
    public enum Position
    {
        Left,
        Center,
        Right
    }

    public enum Type
    {
        Navi,
        Actress,
        ScoutActress
    }

    /// <summary>
    /// Set only when OnDestroy gets past its early return; Jump, HideName, Hide and Show check it
    /// so late callbacks leave the object alone.
    /// </summary>
    private bool _hasBeenDestroyed;
    public bool hasBeenDestroyed {
        get {
            return _hasBeenDestroyed;
        }
    }

    public GameObject actressBase;
    public UISprite bodySprite;
    public UISprite faceSprite;
    public UILabel nameLabel;
    public GameObject nameSpriteGO;
    public Vector3 NameSpriteOriginalScale;

    public Document xyDocument;

    public StoryViewer storyViewer;

    /// <summary>
    /// Show copies the current document here before replacing it, so this holds the previous
    /// document, or null until a second Show.
    /// </summary>
    public ActressDocument beforeActressDocument;
    public ActressDocument currentActressDocument;

    GameObject emotion;
    EmotionBase emotionBase;

    /// <summary>
    /// Extra x, y and z added to the emotion position for each emotion key; keys not listed add
    /// nothing.
    /// </summary>
    Dictionary<string, Vector3> emotionXYOffsetMap = new Dictionary<string, Vector3>(){
        {"ai", new Vector3(40, 30, 0)},
        {"ase1", new Vector3(50, 40, 0)},
        {"ase2", new Vector3(30, 0, 0)},
        {"gimon", new Vector3(-40, 35, 0)},
        {"ikari", new Vector3(30, 20, 0)},
        {"ki", new Vector3(40, 40, 0)},
        {"kyo", new Vector3(30, 30, 0)},
        {"kyo2", new Vector3(40, 40, 0)},
        {"zzz", new Vector3(40, 10, 0)}
    };

    /// <summary>
    /// Number handed to DestroyAtEnd for each emotion key; keys not listed skip that call.
    /// </summary>
    Dictionary<string, int> emotionLoopCountMap = new Dictionary<string, int>(){
        {"ai", 1},
        {"ase1", 0},
        {"ase2", 1},
        {"gimon", 1},
        {"ikari", 0},
        {"ki", 0},
        {"kyo", 1},
        {"kyo2", 1},
        {"zzz", 0}
    };

    public Position position;
    public Type type;

    /// <summary>
    /// When a story viewer is set and isDestoryChildActress is false, this returns before setting
    /// the destroyed flag or freeing materials; otherwise it destroys the sprite materials, which
    /// subclasses such as Navi create per object.
    /// </summary>
    void OnDestroy()
    {
        if(this.storyViewer != null && ! this.storyViewer.isDestoryChildActress) {
            return;
        }
        
        this._hasBeenDestroyed = true;
        if(this.bodySprite != null) {
            Destroy(this.bodySprite.atlas.spriteMaterial);
        }

        if(this.faceSprite != null) {
            Destroy(this.faceSprite.atlas.spriteMaterial);
        }

    }

    void Awake()
    {
        this.beforeActressDocument = null;
        this.currentActressDocument = null;
        // nameSpriteGO must be assigned before the object wakes; ShowName tweens the name plate
        // back to this recorded scale.
        this.NameSpriteOriginalScale = this.nameSpriteGO.transform.localScale;
    }

    public virtual void SetPosition(Position _position)
    {
    }

    /// <summary>
    /// Puts the texture on the body atlas material, selects the sprite named base and shows the
    /// body.
    /// </summary>
    protected virtual void SetBodySprite(Texture _texture)
    {
        this.bodySprite.atlas.spriteMaterial.mainTexture = _texture;
        this.bodySprite.spriteName = "base";
        this.bodySprite.gameObject.SetActive(true);
    }

    protected virtual void SetFaceSprite(Texture _texture, string _expression)
    {
    }
    
    /// <summary>
    /// Clears any earlier effect first. End stops the old script's tween chain before Destroy
    /// removes it, and actressBase is reset because those scripts animate its transform.
    /// </summary>
    protected virtual void SetEmotion(string _emotion)
    {
        if(this.emotion != null) {
            Destroy(this.emotion);
            this.emotion = null;
        }

        if(this.emotionBase != null) {
            this.emotionBase.End();
            Destroy(this.emotionBase);
            this.emotionBase = null;
        }

        this.actressBase.transform.localScale = Vector3.one;
        this.actressBase.transform.localPosition = Vector3.zero;

        // An empty key means no effect, after the old one has been cleared.
        if(_emotion == string.Empty) {
            return;
        }
  
        string path = "Story/Emotion/emotion/Prefab/" + _emotion;
        GameObject emo = (GameObject)Resources.Load(path);
        // Nothing is shown when the prefab is absent or there is no face sprite.
        if(emo != null && this.faceSprite != null) {
            // Position is the emotion_xy offset plus the face sprite's local position plus the
            // key's table offset; for example emotion_xy x 10, face x -50 and key gimon give x 10
            // - 50 - 40 = -80.
            float faceXOffset = this.xyDocument.doc("emotion_xy").f("x", 0);
            float faceYOffset = this.xyDocument.doc("emotion_xy").f("y", 0);
            faceXOffset += this.faceSprite.transform.localPosition.x;
            faceYOffset += this.faceSprite.transform.localPosition.y;

            // Depth starts from the name plate's z before the table's z is added.
            float emoZ = this.nameSpriteGO.transform.localPosition.z;
            if(this.emotionXYOffsetMap.ContainsKey(_emotion)) {
                Vector3 offsetXY = this.emotionXYOffsetMap[_emotion];
                faceXOffset += offsetXY.x;
                faceYOffset += offsetXY.y;
                emoZ += offsetXY.z;
            }

            SSHelper helper = SSHelper.InitAssetBundle(emo, this.gameObject.transform);
            this.emotion = helper.gameObject;
            this.emotion.transform.localPosition = new Vector3(faceXOffset, faceYOffset, emoZ);
            // The effect is drawn at half size in x and y.
            this.emotion.transform.localScale = new Vector3(0.5f, 0.5f, 1f);

            if(this.emotionLoopCountMap.ContainsKey(_emotion)) {
                int loopCount = this.emotionLoopCountMap[_emotion];
                helper.DestroyAtEnd(loopCount);
            }

            SetEmotionScript(_emotion);
        }

    }

    /// <summary>
    /// Adds the animation script for the key to actressBase; an unknown key adds nothing and leaves
    /// emotionBase null.
    /// </summary>
    protected virtual void SetEmotionScript(string _emotion)
    {
        switch(_emotion) {
        case "ai":
            this.emotionBase = this.actressBase.AddComponent<EmotionAi>();
            break;
        case "ase1":
            this.emotionBase = this.actressBase.AddComponent<EmotionAse1>();
            break;
        case "ase2":
            this.emotionBase = this.actressBase.AddComponent<EmotionAse2>();
            break;
        case "gimon":
            this.emotionBase = this.actressBase.AddComponent<EmotionGimon>();
            break;
        case "ikari":
            this.emotionBase = this.actressBase.AddComponent<EmotionIkari>();
            break;
        case "ki":
            this.emotionBase = this.actressBase.AddComponent<EmotionKi>();
            break;
        case "kyo":
            this.emotionBase = this.actressBase.AddComponent<EmotionKyo>();
            break;
        case "kyo2":
            this.emotionBase = this.actressBase.AddComponent<EmotionKyo2>();
            break;
        case "zzz":
            this.emotionBase = this.actressBase.AddComponent<EmotionZzz>();
            break;
        }
    }

    /// <summary>
    /// The document's active flag picks white with body z -1 and face z -2, or grey with body z 0
    /// and face z -1, and shows or hides the name to match; the face always gets a z one lower than
    /// the body.
    /// </summary>
    protected virtual void SetMaskAndName()
    {
        Color col;
        float zOffset;
        if(this.currentActressDocument.b("active", false)) {
            col = Color.white;
            zOffset = -1f;
            this.ShowName();
        }
        else {
            col = Color.grey;
            zOffset = 0f;
            this.HideName();
        }

        this.bodySprite.color = col;
        this.faceSprite.color = col;
        this.bodySprite.MarkAsChangedLite();
        this.faceSprite.MarkAsChangedLite();


        this.bodySprite.transform.localPosition = new Vector3(
            this.bodySprite.transform.localPosition.x,
            this.bodySprite.transform.localPosition.y,
            zOffset
        );
        this.faceSprite.transform.localPosition = new Vector3(
            this.faceSprite.transform.localPosition.x,
            this.faceSprite.transform.localPosition.y,
            zOffset-1f
        );
    }

    /// <summary>
    /// Raises the object 3 units for 0.05 seconds and puts it back. Show runs this on the story
    /// viewer, so it can resume after this object is gone; the destroyed check keeps it from
    /// touching the transform then.
    /// </summary>
    protected virtual IEnumerator Jump()
    {
        int _upPos = 3;

        Vector3 _originalPos = this.transform.localPosition;

        Vector3 _pos = this.transform.localPosition;
        _pos.y += _upPos;
        this.transform.localPosition = _pos;

        yield return new WaitForSeconds(0.05f);

        if(this.hasBeenDestroyed) {
            yield break;
        }

        this.transform.localPosition = _originalPos;
    }

    protected virtual Vector3 NamePosition()
    {
        return Vector3.zero;
    }

    protected void ShowName()
    {
        if(this.storyViewer == null) {
            return;
        }

        this.nameLabel.text = string.Empty;

        // A display name that contains <name> anywhere is replaced whole by the player's name.
        string _name = this.currentActressDocument.s("display_name", string.Empty);
        if(0 <= _name.IndexOf("<name>")) {
            _name = this.storyViewer.PlayerName();
        }

        // The label sits 2 units below the plate and 1 unit lower in z.
        this.nameSpriteGO.transform.localPosition = NamePosition();
        this.nameLabel.gameObject.transform.localPosition = NamePosition() - new Vector3(0, 2, 1);

        // Skipping or going back shows plate and text at once. If the plate is already up, only
        // the text changes. Otherwise the plate starts at y scale 1 and tweens for 0.1 seconds to
        // its Awake scale, and the label and text appear when that finishes.
        if(this.storyViewer.IsSkip() || this.storyViewer.IsBack()) {
            this.nameSpriteGO.SetActive(true);
            this.nameLabel.gameObject.SetActive(true);
            this.nameLabel.text = _name;
        }
        else {
            if(this.nameSpriteGO.activeInHierarchy) {
                this.nameLabel.text = _name;
            }
            else {
                Vector3 _scale = this.nameSpriteGO.transform.localScale;
                Vector3 _oScale = NameSpriteOriginalScale;
                _scale.y = 1f;
                this.nameSpriteGO.transform.localScale = _scale;

                this.nameSpriteGO.SetActive(true);
                TweenScale _tween = TweenScale.Begin(this.nameSpriteGO, 0.1f, _oScale);
                _tween.onFinished = delegate (UITweener _tweens) {
                    this.nameLabel.gameObject.SetActive(true);
                    this.nameLabel.text = _name;
                };
            }
        }
    }

    public void HideName()
    {
        if(this.hasBeenDestroyed) {
            return;
        }

        this.nameLabel.text = string.Empty;
        this.nameSpriteGO.SetActive(false);
    }

    public void Hide()
    {
        if(this.hasBeenDestroyed) {
            return;
        }

        this.gameObject.SetActive(false);
    }

    protected virtual Vector3 ActresslocalPosition(Position _position)
    {
        return Vector3.zero;
    }

    /// <summary>
    /// Runs _showActress right after placing the object, and runs _showName only once the object
    /// has reached its end position.
    /// </summary>
    protected void Appearance(Action _showActress, Action _showName)
    {
        string appearance = this.currentActressDocument.s("appearance", string.Empty);

        bool _in = true;
        // The base position is the subclass position for the current position plus the xy offset
        // from xyDocument.
        Vector3 XYOffset = new Vector3(this.xyDocument.doc("xy").f("x", 0), this.xyDocument.doc("xy").f("y", 0), 0);
        Vector3 initLocalPosition = this.ActresslocalPosition(this.position) + XYOffset;
        Vector3 endLocalPosition = this.ActresslocalPosition(this.position) + XYOffset;

        // Values ending in in start at x ±720 and slide to the base position; values ending in out
        // start at the base and slide to x ±720; any other value, including empty, stays put. For
        // example, a base of (10, -5, 0) with leftin starts at (-720, -5, 0) and tweens to the
        // base over 0.5 seconds.
        switch(appearance) {
        case "rightin":
            _in = true;
            initLocalPosition = new Vector3(720, initLocalPosition.y, initLocalPosition.z);
            break;
        case "leftin":
            _in = true;
            initLocalPosition = new Vector3(-720, initLocalPosition.y, initLocalPosition.z);
            break;
        case "rightout":
            _in = false;
            endLocalPosition = new Vector3(720, initLocalPosition.y, initLocalPosition.z);
            break;
        case "leftout":
            _in = false;
            endLocalPosition = new Vector3(-720, initLocalPosition.y, initLocalPosition.z);
            break;
        }

        this.gameObject.transform.localPosition = initLocalPosition;

        _showActress();
        // A leaving character loses its name before the slide, and the finish callback skips
        // _showName for it.
        if(! _in) {
            this.HideName();
        }

        // With no slide, the name step runs straight away.
        if(! initLocalPosition.Equals(endLocalPosition)) {
            TweenPosition _tween = TweenPosition.Begin(this.gameObject, 0.5f, endLocalPosition);
            _tween.onFinished = delegate (UITweener __tween) {
                if(_in) {
                    _showName();
                }
            };
        }
        else {
            _showName();
        }
    }

    public void SetXY(Document _xyDocument)
    {
        this.xyDocument = _xyDocument;
    }

    /// <summary>
    /// Returns at once if destroyed. The face texture falls back to the body texture, and missing
    /// expression and emotion values become empty strings, so an absent emotion clears the effect.
    /// </summary>
    public void Show(ActressDocument _actressDocument, Texture _texture, string _startSpeaker, Type _type, Texture _faceTexture = null)
    {
        if(this.hasBeenDestroyed) {
            return;
        }

        if(currentActressDocument != null) {
            this.beforeActressDocument = this.currentActressDocument;
        }
        this.currentActressDocument = _actressDocument;

        string _expression = this.currentActressDocument.s("expression", string.Empty);
        string _emotion = this.currentActressDocument.s("emotion", string.Empty);

        this.gameObject.SetActive(true);

        if(_faceTexture == null) {
            _faceTexture = _texture;
        }

        Appearance(
            delegate () {
                this.SetBodySprite(_texture);
                this.SetFaceSprite(_faceTexture, _expression);
                SetEmotion(_emotion);
            },
            delegate () {
                this.SetMaskAndName();

                // Hops when the speaker string contains this character's key; a missing key gives
                // an empty string, which Contains finds in any speaker string.
                if(_startSpeaker.Contains(this.currentActressDocument.s("key", string.Empty))) {
                    if(this.storyViewer != null) {
                        this.storyViewer.StartCoroutine(Jump());
                    }
                }
            }
        );
    }
}
