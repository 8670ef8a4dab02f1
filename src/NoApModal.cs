/*
 * Fills a modal from document with item and coin counts and a body text, and zooms it in over an
 * overlay. Show must run first, since it places the overlay that the click handlers later tween
 * out and destroy. UseItemClick and UseCoinClick go through ButtonClick with the keys "item" and
 * "coin". Those keys pick a page to show or a server path to call.
 */
using UnityEngine;

public class NoApModal : MonoBehaviour {
	//コンポーネント系.インスペクタから指定する必要あり
	public GameObject	overlayGo;
	
	//レイアウト系.インスペクタから指定する必要あり
	public UILabel		itemCount;
	public UILabel		coinCount;
	public UIImageButton	itemButton;
	public UIImageButton	coinButton;
	public UILabel		labelBody;

	//データ系
	public Document		document		= null;
	
	//状態管理系
	public bool		isShown		= false;
	/// <summary>
	/// Set by the first close or use click so later clicks are ignored while the zoom-out runs.
	/// </summary>
	private bool		buttonClicked	= false;
	
	public void Show(bool fromMessage = false) {
		// N0 adds group separators and drops decimals, e.g. 12345 becomes 12,345.
		itemCount.text = string.Format( Localization.instance.Get("NOAPMODAL_DESC_ITEM"), document.l("item",0).ToString("N0"), Common.instance.cache.consts.i("small_healer_value",0) );
		coinCount.text = string.Format( Localization.instance.Get("NOAPMODAL_DESC_COIN"), document.l("coin",0).ToString("N0") );

		// A count of zero or less disables the button; Show does not re-enable it.
		if(document.l("item",0) <= 0) {
			itemButton.isEnabled = false;
		}

		if(document.l("coin",0) <= 0) {
			coinButton.isEnabled = false;
		}

		if(fromMessage) {
			labelBody.text = Localization.instance.Get("NOAPMODAL_BODY_MESSAGE");
		} else {
			labelBody.text = Localization.instance.Get("NOAPMODAL_BODY");
		}
		
		overlayGo.transform.parent = gameObject.transform.parent;
		overlayGo.transform.localScale = new Vector3 (580, 325, 0);
		
		Common.instance.TweenZoomIn(gameObject, overlayGo, delegate {
			isShown 		= true;
		} );
	}

	//閉じるクリック
	private void CloseClick() {
		if(buttonClicked == true){ return; }
		buttonClicked = true;
		
		Common.instance.TweenZoomOut(gameObject, overlayGo, delegate {
			Destroy(gameObject);
			Destroy(overlayGo);
		} );
	}

	private void ButtonClick(string key) {
		if(buttonClicked == true){ return; }
		buttonClicked 	= true;
		
		Common.instance.TweenZoomOut(gameObject, overlayGo, delegate {
			Destroy(gameObject);
			Destroy(overlayGo);
		} );
		
		// A page_message entry for the key wins over a url entry; with neither, the click only
		// closes the modal.
		if(document.has("page_message") == true && document.doc("page_message").has(key) == true) {
			Common.instance.ShowPage( document.doc("page_message").s(key,string.Empty), null );
		}else if(document.has("url") == true && document.doc("url").has(key) == true) {
			Common.instance.TouchDisable();
			JSONRequester.GetFromServer(Setting.getBaseURL() + document.doc("url").s(key,string.Empty),delegate(JSONObject _json) {
				Common.instance.ResponseFilter(_json, false, true);
				Common.instance.TouchEnable();
			});
		}
	}

	private void UseItemClick() {
		ButtonClick("item");
	}

	private void UseCoinClick() {
		ButtonClick("coin");
	}
}
