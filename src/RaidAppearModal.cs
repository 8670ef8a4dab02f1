/*
 * Shows a modal with localized left and right choices and a message from document, and keeps a
 * coroutine running until the choice is settled. Show sets isOpened and then polls it every 0.1
 * seconds, so a caller yielding on Show waits for the modal. Close and right end the wait when the
 * zoom-out finishes. Left closes the modal and asks for confirmation, and the wait ends after the
 * yes or no answer.
 */
using System.Collections;
using UnityEngine;

public class RaidAppearModal : MonoBehaviour {
	//コンポーネント系.インスペクタから指定する必要あり
	public GameObject	overlayGo;
	
	//レイアウト系.インスペクタから指定する必要あり
	public UILabel		leftCount;
	public UILabel		rightCount;
	public UIImageButton	leftButton;
	public UIImageButton	rightButton;
	public UILabel		labelBody;
	
	//データ系
	public Quest		quest			= null;
	public Document		document		= null;
	
	//状態管理系
	private bool		isOpened	= false;
	/// <summary>
	/// Set by the first click so the other handlers do nothing afterwards.
	/// </summary>
	private bool		buttonClicked	= false;

	public IEnumerator Show () {

		leftCount.text = Localization.instance.Get("RAID_APPEAR_MODAL_LEFT_DESC");
		leftButton.transform.Find("Label").GetComponent<UILabel>().text = Localization.instance.Get("RAID_APPEAR_MODAL_LEFT_LABEL");

		rightCount.text = Localization.instance.Get("RAID_APPEAR_MODAL_RIGHT_DESC");
		rightButton.transform.Find("Label").GetComponent<UILabel>().text = Localization.instance.Get("RAID_APPEAR_MODAL_RIGHT_LABEL");
		labelBody.text = document.s("message", string.Empty);
		
		overlayGo.transform.parent = gameObject.transform.parent;
		overlayGo.transform.localScale = new Vector3 (580, 325, 0);
		overlayGo.transform.localPosition = new Vector3 (0,0,1);
		
		Common.instance.TweenZoomIn(gameObject, overlayGo);
		
		isOpened 		= true;

		while(isOpened){
			yield return new WaitForSeconds (0.1f);
		}
	}

	//閉じるクリック
	private void CloseClick() {
		if(buttonClicked == true){ return; }
		buttonClicked = true;
		
		Common.instance.TweenZoomOut(gameObject, overlayGo, delegate {
			Destroy(gameObject);
			Destroy(overlayGo);
			isOpened = false;
		} );
	}

	private void LeftClick() {
		if(buttonClicked == true){ return; }
		buttonClicked = true;
		
		Common.instance.TweenZoomOut(gameObject, overlayGo, delegate {
			Destroy(gameObject);
			Destroy(overlayGo);
		} );
		
		Common.instance.modal.ShowYesNoModal( 
			Localization.instance.Get("COMMON_TITLE_CONFIRM")
			, document.s("giveup_confirm", string.Empty)
			, delegate {
				// On yes the give-up request is sent with the document's id, and the wait ends
				// only after the response is filtered.
				string url = Setting.getBaseURL() + "/raid_monsters/giveup?confirmed=true&no_page_message=true&id=" + document.s("id", string.Empty);
				JSONRequester.GetFromServer(url, delegate(JSONObject _json) 
                {
                    Common.instance.ResponseFilter(_json, false, true);
                    isOpened 		= false;
				});
			}, delegate {
				isOpened 		= false;
			}
		);
	}

	private void RightClick() {
		if(buttonClicked == true){ return; }
		buttonClicked = true;

		// Hands next_page_message to quest; this choice makes no server call here.
		quest.nextPageMessage = document.s("next_page_message", string.Empty);
		
		Common.instance.TweenZoomOut(gameObject, overlayGo, delegate {
			Destroy(gameObject);
			Destroy(overlayGo);
			isOpened 		= false;
		} );
	}
}
