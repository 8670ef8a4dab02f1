/*
 * Builds a looping carousel of banner rows from the "banners" option and drives its centering,
 * auto-advance and page indicator. Only banners whose begin_at/end_at window is current are kept.
 * UpdateContents clears the old rows and indicators and instantiates every valid banner twice so
 * rows can wrap. It then sets loopX, starts each row's Show coroutine and centers the first row
 * one frame later. Each time UICenterOnChild finishes, the handler records centerRow, restarts the
 * three-second WaitAndScroll timer toward the right neighbour and redraws the indicators.
 * CarouselBannerRow reads loopX to jump rows across the strip.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarouselBannerParts : PagePartsBase {
	public GameObject rowPrefab;
	public UIDraggablePanel draggablePanel;
	public UIGrid grid;
	public UICenterOnChild centerOnChild;
	public Transform indicatorTr;
	public GameObject indicatorIcon;
	
	// 中央にあるROW
	public CarouselBannerRow centerRow;
	
	public List<UISprite> indicators = new List<UISprite>();
	public List<CarouselBannerRow> banners = new List<CarouselBannerRow>();
	
	// 折り返しの際の移動距離
	public int loopX;
	
	public GameObject leftArrowGo;
	public GameObject rightArrowGo;
	
	/// <summary>
	/// 右隣のROW 表示用
	/// </summary>
	CarouselBannerRow RightRow () {
		// Wraps from the last row to index 0; if centerRow is not in the list, IndexOf gives -1
		// and this returns the first row.
		int index = banners.IndexOf(centerRow);
		return banners[(index + 1) % banners.Count];
	}
	
	/// <summary>
	/// 左隣のROW　表示用
	/// </summary>
	CarouselBannerRow LeftRow () {
		int index = banners.IndexOf(centerRow);
		// Index 0, or -1 when centerRow is not in the list, both wrap to the last row.
		if (index <= 0) {
			return banners[banners.Count-1];
		} else {
			return banners[index-1];
		}
	}
	
	/// <summary>
	/// Auto-advance: remembers the row's offset from the panel, waits three seconds and centers the
	/// row only if that offset is unchanged, so a drag in between cancels the advance. It is
	/// started by name so the onFinished handler can stop a pending one with
	/// StopCoroutine("WaitAndScroll").
	/// </summary>
	System.Collections.IEnumerator WaitAndScroll (CarouselBannerRow _nextRow) {
		if (hasBeenDestroyed) {
			yield break;
		}
		
		float _before = _nextRow.DiffWithGrid();
		yield return new WaitForSeconds(3f);
		
		if (hasBeenDestroyed) {
			yield break;
		}
		
		// ドラッグ等で座標が動いていないか
		if (_nextRow.DiffWithGrid() != _before) {
			yield break;
		}
		
		StartCoroutine(CenterRow(_nextRow.gameObject));
	}
	
	public override System.Collections.IEnumerator OnShow () {
		
		// Rows are built only on the first show; later shows keep the existing carousel.
		if (firstTimeShow) {
			UpdateContents();
		}
		
		yield break;
	}
	
	public virtual void UpdateContents () {
		GameObject centerGo = null;
		
		Dictionary<string, Document> banners_ = option.docHash("banners");
		int loopCount = 2;
		
		// Removes rows and indicators from any earlier build before the lists are replaced.
		foreach (Transform t in grid.transform) {
			Destroy(t.gameObject);
		}
		
		foreach (Transform t in indicatorTr) {
			Destroy(t.gameObject);
		}
		
		indicators = new List<UISprite>();
		banners = new List<CarouselBannerRow>();
		
		Dictionary<string, Document> validBanners = new Dictionary<string, Document>();
		foreach (KeyValuePair<string, Document> pair in banners_) {
			if (PageBase.IsValidTime(pair.Value.i("begin_at"), pair.Value.i("end_at"))) {
				validBanners.Add(pair.Key, pair.Value);
			}
		}
		
		// ループ表示のため2つ繰り返す
		for (int cnt = 1; cnt <= loopCount; cnt++) {
			int index = 0;
			
			foreach (KeyValuePair<string, Document> pair in validBanners) {
				GameObject go = (GameObject)common.InstantiateByRatio(rowPrefab);
				go.transform.parent = grid.transform;
				go.SetActive(true);
				// The name is "pass_index_prefabName". The onFinished handler parses the second
				// field to pick the indicator, so both copies of a banner light the same
				// indicator.
				go.name = cnt.ToString() + "_" + index.ToString() + "_" + go.name;
				
				CarouselBannerRow row = go.GetComponent<CarouselBannerRow>();
				row.parts = this;
				row.draggablePanel = draggablePanel;
				StartCoroutine(this.SetTexture(pair.Value, row.bannerImage));
				
				// 1周目の左上が中央になるように
				if (cnt == 1 && centerGo == null) {
					centerGo = go;
				}
				
				banners.Add(row);
				index++;
			}
		}

		int bannerCount = validBanners.Count * loopCount;
		// Half the width of the doubled strip; e.g. 3 valid banners and cellWidth 200 give 6 * 200
		// / 2 = 600, which is the distance from centre at which a row wraps.
		loopX = (int)(bannerCount * grid.cellWidth / 2);
		
		// インジケータ設置
		for (int i = 0; i < validBanners.Count; i++) {
			GameObject go = (GameObject)common.InstantiateByRatio(indicatorIcon);
			go.transform.parent = indicatorTr;
			
			Vector3 pos = indicatorIcon.transform.localPosition;
			// Indicators start 10 units apart; the onFinished handler re-lays them out around the
			// centre.
			pos.x = i * 10;
			
			go.transform.localPosition = pos;
			go.transform.localScale = indicatorIcon.transform.localScale;
			indicators.Add(go.GetComponent<UISprite>());
		}
		
		
		foreach (CarouselBannerRow row in banners) {
			StartCoroutine(row.Show());
		}
		
		
		GridRepositionNow();
		// Centers the first row of the first pass after a one-frame delay.
		StartCoroutine(CenterRow(centerGo));
		
		// Runs after every centering, whether it came from a drag, an arrow or auto-advance, so
		// centerRow always follows what is actually centered.
		centerOnChild.onFinished = delegate {
			centerRow = centerOnChild.centeredObject.GetComponent<CarouselBannerRow>();

			StopCoroutine("WaitAndScroll");
			StartCoroutine("WaitAndScroll", RightRow());
			
			string[] sp = centerOnChild.centeredObject.name.Split('_');
			// E.g. "2_1_Row" gives index 1, the same indicator as "1_1_Row".
			int _index = int.Parse(sp[1]);
	
			int ii = 0;
			float _center = indicators.Count /2f;
			// E.g. 4 indicators: _center 2, _plus 5, so inactive ones sit at -15, -5, 5, 15. The
			// active one is shifted 5 left and 5 up, e.g. ii 0 goes to (-20, 5). With 3
			// indicators, _plus is 0 and they sit at -15, -5, 5.
			float _plus = (indicators.Count % 2 != 0 ? 0 : 5);
			foreach (UISprite sprite in indicators) {
				// The active indicator hides its sprite and shows the animated MovieClipBehaviour
				// and MeshRenderer instead.
				if (sprite == indicators[_index]) {
					sprite.GetComponent<UISprite>().enabled = false;
					sprite.GetComponent<MovieClipBehaviour>().enabled = true;
					sprite.GetComponent<MeshRenderer>().enabled = true;
					sprite.transform.localPosition = new Vector3((ii - _center) * 10 - 5 + _plus, 5, 0);
				} else {
					sprite.GetComponent<UISprite>().enabled = true;
					sprite.GetComponent<MovieClipBehaviour>().enabled = false;
					sprite.GetComponent<MeshRenderer>().enabled = false;
					sprite.transform.localPosition = new Vector3((ii - _center) * 10 + _plus, 0, 0);
				}
				sprite.gameObject.SetActive(true);
				ii ++;
			}	
		};
		
		// The arrows are shown only when at least one banner was built.
		leftArrowGo.SetActive(banners.Count > 0);
		rightArrowGo.SetActive(banners.Count > 0);
	}
	
	public void GridRepositionNow () {
		// Asks the grid to re-sort and lay out its children on its next update, not immediately.
		grid.sorted = true;
		grid.repositionNow = true;
	}
	
	System.Collections.IEnumerator CenterRow (GameObject _centerGo) {
		
		// Waits one frame, then gives up if this part or the target row was destroyed in the
		// meantime.
		yield return 0;
		
		if (hasBeenDestroyed) {
			yield break;
		}
		
		if (_centerGo == null || _centerGo.GetComponent<CarouselBannerRow>().hasBeenDestroyed) {
			yield break;
		}
		
		centerOnChild.SetCenteredObject(_centerGo);
		
	}
	
	void LeftArrow () {
		// Sets the neighbour as centerRow at once so repeated arrow presses step from it;
		// onFinished later reassigns it from the centered object.
		centerRow = LeftRow();
		centerOnChild.SetCenteredObject(centerRow.gameObject);
	}
	
	void RightArrow () {
		centerRow = RightRow();
		centerOnChild.SetCenteredObject(centerRow.gameObject);
	}
}
