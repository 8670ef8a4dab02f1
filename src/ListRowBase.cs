/*
 * Base behaviour for one list row: it holds the row's document and option, defers widget and image
 * loads until the row is loadable and on screen, and turns presses into click or long-press
 * actions. The list's shared waitingForRelease flag and the long-press coroutine together let one
 * press produce at most one action. RowAction offers the event to each list component in order
 * before the option's page action runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 一行の基本
/// </summary>
public class ListRowBase : MonoBehaviour, IPageComponent
{
    /// <summary>
    /// 破棄されたか
    /// </summary>
    private bool _hasBeenDestroyed = false;
    
    /// <summary>
    /// リスト
    /// </summary>
    public ListParts list;

    public UITexture bgTexture;
    public UITexture overlayTexture;
    public GameObject overlayBaseGo;
    public UILabel overlayLabel;
    public UIPanel panel;
    public Transform temporaryTr;
    /// <summary>
    /// Backing field for isLoadable; every lazy loader below waits while it is false and sets it
    /// back to false once it has started its load.
    /// </summary>
    public bool isLoadable_ = false;

    public Vector3 pressedPos;

    public bool selected = false;
    public UISprite backgroundSprite;
    public string backgroundSpriteName;
    
    public Dictionary<string, object> vals = new Dictionary <string, object>();
    
    public Dictionary<string, GameObject> widgetGoArr; //オプションによって使用するゲームオブジェクトの配列

    public bool alwaysFirst;

    /// <summary>
    /// Row settings: its "RowClick" and "RowLongPress" sub-documents give the page action run by
    /// RowAction, and the whole option is handed to widget creation.
    /// </summary>
    public Document option;
    public Document document;

    #region プロパティ

    /// <summary>
    /// 破棄されたかどうか
    /// </summary>
    public bool hasBeenDestroyed
    {
        get { return this._hasBeenDestroyed; }
        set { this._hasBeenDestroyed = value; }
    }

    #endregion

    #region イベントハンドラ

    /// <summary>
    /// 破壊時に呼ばれる
    /// </summary>
    private void OnDestroy()
    {
        // hasBeenDestroyedをセット
        this._hasBeenDestroyed = true;
    }

    #endregion

    /// <summary>
    /// 描画可能かどうか
    /// </summary>
    public virtual bool isLoadable
    {
        set
        {
            this.isLoadable_ = value;
        }
        get {
            return this.isLoadable_;
        }
    }

    public virtual void SetOption(Document _option)
    {
        option = _option;
        if(panel) {
            panel.alpha = 0;
        }
    }

    public virtual void UpdateContents()
    {
        // The wait runs on the Common singleton rather than on the row, so it is not stopped with
        // this object's own coroutines; UpdateContentsLazy itself ends once the row is destroyed.
        SingletonAppMonoBehaviour<Common>.instance.StartCoroutine(UpdateContentsLazy());
    }
    
    public IEnumerator UpdateContentsLazy()
    {
        var t = transform;
        // Polls once per frame until the row is both loadable and inside the screen, giving up
        // early if the row is destroyed.
        while(t != null && null != transform && !this.hasBeenDestroyed && (!this.isLoadable || !AppCamera.instance.IsInsideScreen(t))) {
            yield return null;
        }
        
        if (t == null) {
            yield break;
        }
        
        if (this.hasBeenDestroyed) {
            yield break;
        }

        // The row option's "widgets" (its parts among them) are built under temporaryTr as
        // BasicParts builds its own, their values from the row's document.
        widgetGoArr = BasicParts.CreateWidgets(this, option, temporaryTr, document, new Dictionary<string, UIWidget>(), new List<UIPanel>());
    }
    
    /// <summary>
    /// NGUI press callback, true on press and false on release. The list's waitingForRelease flag
    /// is shared by all its rows, so while one row holds a press, presses on other rows are
    /// ignored.
    /// </summary>
    void OnPress(bool _press)
    {
        if (backgroundSprite != null) {
            if (_press) {
                backgroundSprite.spriteName = this.PushedSpriteName(backgroundSpriteName);
            } else {
                backgroundSprite.spriteName = backgroundSpriteName;
            }
        }
        
        if (list != null) {
            if (_press) {
                if (list.waitingForRelease) {
                    return;
                }
                list.waitingForRelease = true;
                StartCoroutine("WaitForLongPress");
                pressedPos = UICamera.lastTouchPosition;
            } else {
                StopCoroutine("WaitForLongPress");
                // If the long-press timer already fired, it cleared the flag, so this release
                // produces no click.
                if (!(list.waitingForRelease)) {
                    return;
                }
                list.waitingForRelease = false;
                if (MouseMoved()) {
                    return;
                }
                RowAction("RowClick");
            }
        }
    }

    IEnumerator WaitForLongPress()
    {
        // Half a second of holding counts as a long press; a release before then stops this
        // coroutine in OnPress.
        yield return new WaitForSeconds(0.5f);
        if (!(list.waitingForRelease)) {
            yield break;
        }
        // Cleared before acting so the later release sees no pending press and does not also send
        // RowClick.
        list.waitingForRelease = false;
        if (MouseMoved()) {
            yield break;
        }
        RowAction("RowLongPress");
    }

    bool MouseMoved()
    {
        // Either axis alone decides: pressed at (100, 200) and now at (130, 245) gives 30 on x but
        // 45 on y, so the touch counts as moved.
        if (40 <= Mathf.Abs(pressedPos.x - UICamera.lastTouchPosition.x)) {
            return true;
        }
        if (40 <= Mathf.Abs(pressedPos.y - UICamera.lastTouchPosition.y)) {
            return true;
        }
        return false;
    }

    public void RowAction(string _key)
    {
        // Each component returns whether the event should go on; once one returns false, the rest
        // of the components are skipped and the option's page action is not run.
        bool propagate = true;
        switch (_key) {
            //行をクリックした場合
            case "RowClick":
            {
                foreach (ListComponentBase component in list.components) {
                    if (!propagate) { continue; }
                    propagate = component.RowClick(this);
                }
                break;
            }
            //行を長押した場合
            case "RowLongPress":
            {
                foreach (ListComponentBase component in list.components) {
                    if (!propagate) { continue; }
                    propagate = component.RowLongPress(this);
                }
                break;
            }
        }

        // Runs when every component let the event through, including when the list has no
        // components; an unrecognised key skips the components and goes straight to option.doc
        // with that key.
        if (propagate && option != null) {
            this.CreateMessageAndShowPage(option.doc(_key), list.common, this.document, this);
        }
    }

    /// <summary>
    /// 行にフェードイン条件を反映する
    /// </summary>
    /// <param name="_to"> フェードイン状態（0〜1）</param>
    /// <param name="_withAnimation"> フェードインさせるかどうか</param>
    public void ChangeFadeInPanels(float _to, bool _withAnimation = false)
    {
        if (_withAnimation) {
            TweenAlpha.Begin(this.gameObject, 0.1f, _to); // アニメーションしながら変更
        } else if (panel) {
            panel.alpha = _to;
        }
    }

    /// <summary>
    /// 行の選択条件を反映する
    /// 条件は選択中でtureそれ以外はfalse
    /// </summary>
    /// <param name="_val"> 条件 選択中ならtrue それ以外false</param>
    public bool ChangeSelectCondition(bool _val = false)
    {
        bool sc = this.selected; //行の元々の状態を取得
        this.selected = _val;

        // Reports only a change: with selected true, passing false returns true, while calling
        // again with false returns false.
        if (sc != this.selected) {
            return true; //状態が変わっていた場合はtrue
        }
        return false;
    }

    /// <summary>
    /// 行背景を変更する
    /// </summary>
    public void ChangeBg(string _assetName = "")
    {
        if (_assetName != string.Empty) {
            // Started on the row itself, so the load stops with the row if it is deactivated or
            // destroyed.
            StartCoroutine(
                this.SetTexture(
                    _assetName,
                    bgTexture
                )
            );
            if (backgroundSprite != null) {
                // The texture takes half the sprite's scale on all three axes, so a sprite scale
                // of (2, 2, 1) gives (1, 1, 0.5).
                bgTexture.transform.localScale = backgroundSprite.transform.localScale / 2;
            }
            bgTexture.gameObject.SetActive(true);
        } else {
            bgTexture.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 行の上に表示されるオーバーレイの条件を反映する
    /// 条件はオーバーレイの有無でtureそれ以外はfalse
    /// </summary>
    /// <param name="_show"> 条件 オーバーレイの有無でtrue それ以外false</param>
    public virtual void UpdateOverlayCondition(bool _show, string _text = "", float _alpha = 1.0f, bool showCollider = true)
    {
        if (this.overlayBaseGo != null) {
            if (_show) {
                this.overlayBaseGo.SetActive(true);
                this.overlayLabel.text = _text;
                UIPanel panel = this.overlayBaseGo.GetComponent<UIPanel>();
                if (panel != null) {
                    panel.alpha = _alpha;
                }
                // Expects a child named "Sprite" under overlayBaseGo; its collider follows
                // showCollider while the overlay is shown.
                BoxCollider collider = this.overlayBaseGo.transform.Find("Sprite").GetComponent<BoxCollider>();
                if (collider != null) {
                    collider.enabled = showCollider;
                }
                
            } else {
                this.overlayBaseGo.SetActive(false);
            }
        }
    }

    public IEnumerator SetTexture(Document _option, UITexture _script)
    {
        // Delegates to the overload that also takes the row's document, run on Common so it is not
        // stopped with this row; this coroutine ends at once after clearing isLoadable.
        SingletonAppMonoBehaviour<Common>.instance.StartCoroutine(
            this.SetTexture(
                _option,
                _script,
                this.document
            )
        );

        this.isLoadable = false;
        yield break;
    }

    public IEnumerator SetTextureLazy(string _name, UITexture _script, Action callback = null)
    {
        Transform t = transform;
        while (t != null && !this.hasBeenDestroyed && (!this.isLoadable || !AppCamera.instance.IsInsideScreen(t))) {
            yield return null;
        }

        if (t == null || this.hasBeenDestroyed) {
            yield break;
        }

        SingletonAppMonoBehaviour<Common>.instance.StartCoroutine(
            this.SetTexture(
                _name,
                _script,
                callback
            )
        );

        this.isLoadable = false;
    }

    public IEnumerator SetMaterialLazy(string assetName, Shader shader, UITexture uiTexture, Action callback = null)
    {
        Transform t = transform;
        while (t != null && !this.hasBeenDestroyed && (!this.isLoadable || !AppCamera.instance.IsInsideScreen(t))) {
            yield return null;
        }

        if (t == null || this.hasBeenDestroyed) {
            yield break;
        }

        SingletonAppMonoBehaviour<Common>.instance.StartCoroutine(this.SetMaterial(
                assetName,
                shader,
                uiTexture,
                callback
            )
        );

        this.isLoadable = false;
    }

    public IEnumerator SetImageAssetLazy(string assetName, UITexture uiTexture, Action callback = null)
    {
        Transform t = transform;
        while (t != null && !this.hasBeenDestroyed && (!this.isLoadable || !AppCamera.instance.IsInsideScreen(t))) {
            yield return null;
        }

        if (t == null || this.hasBeenDestroyed) {
            yield break;
        }

        SingletonAppMonoBehaviour<Common>.instance.StartCoroutine(
            this.SetImageAsset(
                assetName,
                uiTexture,
                callback
            )
        );

        this.isLoadable = false;
    }
    
    public void ShowPopup()
    {
        SingletonAppMonoBehaviour<Common>.instance.ShowDetailPopup(document);
    }
}
