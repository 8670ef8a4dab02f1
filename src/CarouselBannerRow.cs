/*
 * Scales, depth-orders, fades and wraps one carousel row according to its horizontal distance from
 * the panel centre. Show first fades the mask in, then calls UpdatePosition every 0.05 s until the
 * row is destroyed. When the distance reaches the parent's loopX, the row jumps by twice that
 * distance, so the doubled strip appears endless.
 */
using UnityEngine;
using System.Collections;

public class CarouselBannerRow : MonoBehaviour {
	private bool _hasBeenDestroyed;
	
	public UITexture bannerImage;
	public UITexture maskImage;
	public UIPanel maskPanel;
	
	public CarouselBannerParts parts;
	public UIDraggablePanel draggablePanel;
	
	public bool hasBeenDestroyed {
		get { return _hasBeenDestroyed; }
	}
	void OnDestroy () {
		this._hasBeenDestroyed = true;
	}
	
	/// <summary>
	/// Distance from the panel centre: the row's local x plus the panel's local x, since the panel
	/// moves while rows stay fixed in it.
	/// </summary>
	public float DiffWithGrid () {
		Vector3 pos = transform.localPosition;
		return pos.x + draggablePanel.transform.localPosition.x;
	}
	
	public IEnumerator Show () {
		maskPanel.alpha = 0;
		
		// フェードインしきるまで
		do {
			if (hasBeenDestroyed) {
				yield break;
			}
			
			float _rate =  UpdatePosition(false);
			
			// 中心との距離によってフェードイン
			maskPanel.alpha = Mathf.Min((1 - _rate) * 3, maskPanel.alpha + 0.1f);
			yield return new WaitForSeconds(0.03f);
			
		} while (maskPanel.alpha <= 0.6f);
		
		while (true) {
			if (hasBeenDestroyed) {
				yield break;
			}
			
			UpdatePosition(true);
			yield return new WaitForSeconds(0.05f);
		}
	}
	
	float UpdatePosition (bool _withAlpha) {
		
		/*  表示スケール計算  **********************/
		// 中心からの距離を計算　
		float diff = DiffWithGrid();
		
		// Shrinks 0.002 per unit of distance; e.g. diff 100 gives 0.8, and the 0.65 floor is
		// reached at 175.
		float scaleRate = -0.002f * Mathf.Abs(diff) + 1;
		scaleRate = Mathf.Max(scaleRate, 0.65f);
		
		transform.localScale = new Vector3(scaleRate, scaleRate, 1);
		
		// スケールに応じて奥まった位置に
		Vector3 pos = transform.localPosition;
		// z takes the scale value, so rows nearer the centre get a larger z.
		pos.z = scaleRate;
		transform.localPosition = pos;
		
		// 透過計算
		if (_withAlpha) {
			// E.g. scale 0.8 gives mask alpha 0.4 and the floor 0.65 gives 0.7, so rows farther
			// out are masked more.
			maskPanel.alpha = (1 - scaleRate) * 2;
		}
		
		
		/* 詳細位置用レイアウト計算  ******************/
		bannerImage.transform.localScale = new Vector3(200, 40, 1);
		maskImage.transform.localScale = new Vector3(200, 40, 1);
		
		// 中心からの距離に応じて詳細位置を調整
		float newY = Mathf.Max(-7, scaleRate * 20 - 20);

		bannerImage.transform.localPosition = new Vector3(0, newY, 1);
		maskImage.transform.localPosition = new Vector3(0, newY, 0);
		
		
		// 折り返し処理
		if (parts.loopX <= Mathf.Abs(diff)) {
			pos = transform.localPosition;
			if (diff <= 0) {
				pos.x += parts.loopX * 2;
			} else {
				pos.x -= parts.loopX * 2;	
			}
			
			transform.localPosition = pos;
		}
		
		return scaleRate;
	}
}
