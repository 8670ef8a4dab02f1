/*
 * Row base for piece lists. It lays out copies of a prefab along x by alignment, and it shows or
 * hides an overlay while toggling one designated object the opposite way. The overlay objects come
 * from the base row.
 */
using UnityEngine;

public class PieceListRowBase : ListRowBase
{
    public GameObject hideGameObjectWhenOverlay;
    public UILabel duplicateLimitCautionLabel;

    /// <summary>
    /// Places _count copies spaced by the prefab's x scale. "left" steps right from 0 and "right"
    /// steps left. "center" alternates right and left, starting at 0 for an odd count and at half a
    /// step left for an even one; with step 10, 3 copies sit at 0, 10, -10, and 4 copies at -5, 5,
    /// -15, 15.
    /// </summary>
    protected void CreateAlignSprites(string _align, int _count, GameObject _prefab, Transform _parentTr){

		Vector3 addLocalScale = _prefab.transform.localScale;
		float addX = addLocalScale.x;
		float startX = 0;

        switch(_align){
            case "center":
                startX = (_count % 2 != 0) ? 0 : (addX / 2) * -1;
                break;
            case "left":
                startX = 0;
                break;
            case "right":
                startX = 0;
                break;
        }

		for (int i = 0; i < _count; i++) {
			GameObject addObj = Common.instance.InstantiateByRatio(_prefab);
			addObj.transform.parent = _parentTr;

			float xPos = startX;
            switch(_align){
                case "center":
                    if (i != 0) {
                        int calcType = (i % 2 != 0) ? 1 : -1;
                        xPos = startX + (addX * Mathf.Ceil(i/2f)) * calcType;
                    }
                    break;
                case "left":
                    xPos = startX + (i * addX);
                    break;
                case "right":
                    xPos = startX - (i * addX);
                    break;
            }

			addObj.transform.localPosition = new Vector3(xPos, 0.0f, 0.0f);
			// The scale is set after parenting so each copy keeps the prefab's local scale under
			// the new parent.
			addObj.transform.localScale = _prefab.transform.localScale;
			addObj.SetActive(true);

		}
    }

	/// <summary>
	/// Does nothing unless overlayBaseGo is assigned. Showing hides the designated object and sets
	/// the overlay to _alpha with a zero-length tween; hiding restores the object.
	/// </summary>
	public void SetOverlay(bool _show, string _text = "", float _alpha = 1.0f) {
		if (overlayBaseGo != null) {
			if (_show) {
                ShowHideGameObjectWhenOverlay(false); // 基本的にはバッジなどを非表示にする
                overlayBaseGo.SetActive(true);
				TweenAlpha.Begin (overlayBaseGo, 0.0f, _alpha);
				overlayLabel.text = _text;
			} else {
                ShowHideGameObjectWhenOverlay(true); // 基本的にはバッジなどを表示する
                overlayBaseGo.SetActive(false);
			}
		}
	}

    public override void UpdateOverlayCondition(bool _show, string _text = "", float _alpha = 1.0f, bool showCollider = true) {
        // The base call runs first; the designated object is then toggled opposite to the overlay.
        base.UpdateOverlayCondition(_show, _text, _alpha, true);
        if (overlayBaseGo != null) {
            if (_show) {
                ShowHideGameObjectWhenOverlay(false); // 基本的にはバッジなどを非表示にする
            } else {
                ShowHideGameObjectWhenOverlay(true); // 基本的にはバッジなどを表示する
            }
        }
    }

    public void ShowHideGameObjectWhenOverlay(bool _show) {
        // Unassigned objects are skipped.
        if (hideGameObjectWhenOverlay != null) {
            hideGameObjectWhenOverlay.SetActive(_show);
        }
    }

    /// <summary>
    /// Empty hook for subclasses to set up their images.
    /// </summary>
    public virtual void InitImages() {
    }
}
