/*
 * A paged list built on a grid with UICenterOnChild: one child is centered at a time, and
 * indicator dots, pager labels and arrows follow it. OnShow calls SetCenterOnChild, which routes
 * each finished centering to AfterCenterOnChild and re-centers after every grid reposition. GoLeft
 * and GoRight step centerNo, and MoveList centers the grid child whose name is centerNo formatted
 * with nameStyle. Horizontal swipes of more than 70 pixels in OnPress call these. Clicks, presses
 * and drags are also forwarded to objects found behind this one by BackRaycastHits.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Collections;
using System;

public class SelectListParts : ListParts {
    #region Constant

    public const float INDICATOR_GAP = 10f;

    #endregion


    #region variables (from inspector)

    public Vector3 beforePos = Vector3.zero;

    public GameObject leftArrowGo;
    public GameObject rightArrowGo;

    UICenterOnChild centerOnChild_;

    /// <summary>
    /// Fetched lazily from the grid on first access and cached.
    /// </summary>
    public UICenterOnChild centerOnChild {
        get {
            if (centerOnChild_ == null) {
                centerOnChild_ = grid.GetComponent<UICenterOnChild>();
            }
            return centerOnChild_;
        }
    }

    public int centerNo = 0;
    private int _maxNum = 0;
    /// <summary>
    /// While indicators exist their count is the page total; otherwise the value stored by
    /// SetIndicator or SetPagerCounter is used.
    /// </summary>
    int maxNum {
        get {
            return indicators.Count > 0 ? indicators.Count : _maxNum;
        }
        set {
            _maxNum = value;
        }
    }

    public Action<int> afterCenterOnChildCallback;

    public UILabel pagerLeftLabel;
    public UILabel pagerRightLabel;
    public List<UISprite> indicators = new List<UISprite>();
    public Transform indicatorsTransform;


    #endregion

    GameObject indicatorPrefab_;

    GameObject indicatorPrefab {
        get {
            // Loads the prefab from Resources on every access.
            return Resources.Load("Common/PageParts/List/IndicatorIcon") as GameObject;
        }
    }


    /// <summary>
    /// Formats a 1-based page number as a child name, e.g. 5 becomes "005". Subclasses can override
    /// it to match their row names.
    /// </summary>
    protected virtual string nameStyle {
        get {
            return "{0:D3}";
        }
    }

    public override IEnumerator OnShow() {
        SetCenterOnChild();
        yield break;
    }

    #region UIListener

    public void SetCenterOnChild() {
        centerOnChild.onFinished = () =>
        {
            AfterCenterOnChild();
        };

        GridRepositionNow();
        // After each reposition the centered child stays centered, or, when none is centered,
        // Recenter picks one.
        grid.onReposition = () =>
        {
            if (centerOnChild.centeredObject != null) {
                CenterRow(centerOnChild.centeredObject);
            } else {
                centerOnChild.Recenter();
            }
        };
    }

    protected virtual void AfterCenterOnChild() {
        if (centerOnChild.centeredObject == null) return;

        // Child names must parse as integers. Here the value is 0-based ("005" gives 4) and
        // indexes indicators; the field set below keeps the 1-based value.
        var centerNo = int.Parse(centerOnChild.centeredObject.name) - 1;

        if (indicators.Count > 0) {
            var index = 0;
            // The dots are laid out around zero, 10 apart. With 4 pages, point is 2 and extraPoint
            // is 5, giving x = -15, -5, 5, 15. With 3 pages, point is 1.5 and extraPoint is 0,
            // giving -15, -5, 5.
            var point = maxNum / 2f;
            var extraPoint = maxNum % 2 != 0 ? 0f : INDICATOR_GAP/2f;
            foreach (var indicator in indicators) {
                // The centered dot shows the animated MovieClip instead of the sprite, offset 5
                // left and 5 up from its slot.
                if (indicator == indicators[centerNo]) {
                    indicator.GetComponent<UISprite>().enabled = false;
                    indicator.GetComponent<MovieClipBehaviour>().enabled = true;
                    indicator.GetComponent<MeshRenderer>().enabled = true;
                    indicator.transform.localPosition = new Vector3((index - point) * INDICATOR_GAP - 5f + extraPoint, 5f, 0f);
                } else {
                    indicator.GetComponent<UISprite>().enabled = true;
                    indicator.GetComponent<MovieClipBehaviour>().enabled = false;
                    indicator.GetComponent<MeshRenderer>().enabled = false;
                    indicator.transform.localPosition = new Vector3((index - point) * INDICATOR_GAP + extraPoint, 0f, 0f);
                }
                index++;
            }
        }

        UpdatePagerCounter(centerNo + 1);

        if (leftArrowGo != null) {
            // Each arrow is hidden on the first or last page, where it has nowhere to go.
            leftArrowGo.SetActive(centerNo != 0);
        }

        if (rightArrowGo != null) {
            rightArrowGo.SetActive(centerNo != maxNum - 1);
        }

        // GoLeft and GoRight step from this 1-based value.
        this.centerNo = int.Parse(centerOnChild.centeredObject.name);

        if(afterCenterOnChildCallback != null) {
            afterCenterOnChildCallback(this.centerNo);
        }
    }

    protected void CenterRow(GameObject _centerGo) {
        if (_centerGo == null) return;
        this.centerOnChild.SetCenteredObject(_centerGo);
    }

    protected void LeftArrow() {
        GoLeft();
    }

    protected void RightArrow() {
        GoRight();
    }

    protected virtual void AfterGoLeft() {
    }

    protected virtual void AfterGoRight() {
    }

    public void GoLeft(bool onDragFinish = false) {
        // Clamped to the range 1 to maxNum, so a step past either end re-centers the same page.
        centerNo = Mathf.Max(1, centerNo - 1);
        MoveList(onDragFinish);
        AfterGoLeft();
    }

    public void GoRight(bool onDragFinish = false) {
        centerNo = Mathf.Min(this.maxNum, centerNo + 1);
        MoveList(onDragFinish);
        AfterGoRight();
    }

    private void MoveList(bool onDragFinish = false) {
        var nameStr = string.Format(nameStyle, centerNo);
        // If no child has that name, nothing moves and the pager label keeps its value.
        var trans = grid.transform.Find(nameStr);
        if (trans != null) {
            this.centerOnChild.SetCenteredObject(trans.gameObject, onDragFinish);
            UpdatePagerCounter(centerNo);
        }
    }

    protected void SetIndicator(int _count) {
        // 設置済みのgridを削除
        foreach (var sprite in indicatorsTransform.GetComponentsInChildren<UISprite>()) {
            GameObject.Destroy(sprite.gameObject);
        }

        this.indicators = new List<UISprite>();
        this.maxNum = _count;

        var point = _count / 2f;
        var extraPoint = _count % 2 != 0 ? 0f : INDICATOR_GAP/2f;
        for (var i = 0; i < _count; i++) {
            var clone = common.InstantiateByRatio(indicatorPrefab) as GameObject;
            clone.transform.parent = indicatorsTransform.transform;
            clone.transform.localScale = indicatorPrefab.transform.localScale;
            // Uses the same layout formula as AfterCenterOnChild, without the centered-dot offset.
            clone.transform.localPosition = new Vector3((i - point) * INDICATOR_GAP + extraPoint, 0f, 0f);

            indicators.Add(clone.GetComponent<UISprite>());
        }
    }

    protected void SetPagerCounter(int _count) {
        this.maxNum = _count;
        // The right label shows the total and the left label starts at 1. UpdatePagerCounter later
        // changes only the left label.
        pagerRightLabel.text = _count.ToString();
        pagerLeftLabel.text = "1";
    }

    private void UpdatePagerCounter(int _count) {
        // Does nothing unless both labels are assigned.
        if (pagerRightLabel != null && pagerLeftLabel != null) {
            pagerLeftLabel.text = _count.ToString();
        }
    }

    protected void OnClick() {
        // Passes the click to every object hit behind this list, whether or not it has a handler.
        var hits = Common.instance.BackRaycastHits(UICamera.lastTouchPosition, this.transform);
        foreach (var hit in hits) {
            hit.transform.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }

    protected void OnPress(bool _pressed) {
        var doPress = false;
        if (_pressed) {
            beforePos = UICamera.lastTouchPosition;
        } else {
            // A release more than 70 pixels left of the press point goes right, and one more than
            // 70 pixels to its right goes left. Smaller movements pass the press through.
            float del = UICamera.lastTouchPosition.x - beforePos.x;
            float threshold = 70f;

            if(del < -threshold) {
                this.GoRight(true);
                doPress = true;
            }

            if(del>threshold) {
                this.GoLeft(true);
                doPress = true;
            }
        }
        if (doPress) return;  // 移動したときにはbuttonのpressを発火しないように

        var hits = Common.instance.BackRaycastHits(UICamera.lastTouchPosition, this.transform);
        foreach (var hit in hits) {
            hit.transform.gameObject.SendMessage("OnPress", _pressed, SendMessageOptions.DontRequireReceiver);
        }
    }

    protected void OnDrag(Vector2 delta) {
        var hits = Common.instance.BackRaycastHits(UICamera.lastTouchPosition, this.transform);
        foreach (var hit in hits) {
            hit.transform.gameObject.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
        }
    }

    #endregion
}
