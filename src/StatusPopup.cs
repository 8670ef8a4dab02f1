/*
 * Shows a small popup near the touch point with the experience still needed and the time until the
 * next AP recovery. It also credits AP locally as each five-minute step passes. OnShow and
 * document updates load the cached "user" document, and Update then redraws it every frame. Taps
 * and drags decide whether the popup is visible by raycasting against this object, and every show
 * or hide first moves the popup to the touch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StatusPopup : PagePartsBase, IPageComponent {
	public GameObject popupGo;
	public UILabel expLabel;
	public UILabel apLabel;
	public UILabel expLabelTitle;
	public UILabel apLabelTitle;
	public UISprite bgSprite;

	/// <summary>
	/// The number of five-minute recovery steps already added to ap, kept in step with
	/// current_ap_diff in the user document.
	/// </summary>
	private int currentApDiff = 0;
	private bool isShown = false;
	private float labelInitialPos;
	private float bgSpriteInitialWidth;
	private bool isInitialLayoutCaptured = false;
	protected Document userDocument;

	/// <summary>
	/// OnAppCameraTap and OnAppCameraDrag have no callers in this class; Start sets this object as
	/// the camera's sendMessageTarget.
	/// </summary>
	void Start () {
		AppCamera.instance.sendMessageTarget = gameObject;
	}
	
	void Update () {
		if (userDocument == null) {
			return;
		}
		UpdateDisplay();
	}

	public override IEnumerator OnShow(){
		userDocument = common.cache.Get("user");
		currentApDiff = userDocument.i("current_ap_diff");
		// The baseline width and title position are captured once, before UpdateDisplay stretches
		// them, so a later show doesn't take an already widened layout as its starting point.
		if (!isInitialLayoutCaptured) {
			bgSpriteInitialWidth = bgSprite.gameObject.transform.localScale.x;
			labelInitialPos = expLabelTitle.gameObject.transform.localPosition.x;
			isInitialLayoutCaptured = true;
		}
		UpdateDisplay();
		yield break;
	}

	public override IEnumerator OnRequireDocumentUpdated(string _transactionId, string _key){
		userDocument = common.cache.Get("user");
		currentApDiff = userDocument.i("current_ap_diff");
		UpdateDisplay();
		yield break;
	}

	private void ShowPopup() {
		Reposition();
		// Repositioning comes before the early return, so a popup that is already visible still
		// follows a drag.
		if (isShown) { return; }
		common.TweenZoomIn(popupGo);
		isShown = true;
	}

	private void HidePopup() {
		Reposition();
		if (!isShown) { return; }
		common.TweenZoomOut(popupGo);
		isShown = false;
	}

	protected virtual void Reposition() {
		Vector3 pos = AppCamera.instance.TapWorldPosition();
		pos.x -= 50f;
		pos.z = popupGo.transform.position.z;
		popupGo.transform.position = pos;
	}

	private void UpdateDisplay(){
		// The layout reads the text set on the previous call, because expLabel is rewritten below.
		// With 10 characters, diff is 15, so the background grows by 30 and both titles move 15 to
		// the left.
		int expLength = expLabel.text.Length;
		if (expLength > 7)
		{
			int diff = (expLength - 7) * 5;
			Vector3 spriteScale = bgSprite.gameObject.transform.localScale;
			spriteScale.x = bgSpriteInitialWidth + diff *2;
			bgSprite.gameObject.transform.localScale = spriteScale;
			
			Vector3 localPosition = expLabelTitle.gameObject.transform.localPosition;
			localPosition.x = labelInitialPos - diff;
			expLabelTitle.gameObject.transform.localPosition = localPosition;
			
			localPosition = apLabelTitle.gameObject.transform.localPosition;
			localPosition.x = labelInitialPos - diff;
			apLabelTitle.gameObject.transform.localPosition = localPosition;
		}
		expLabel.text = (userDocument.i("need_exp") - userDocument.i("current_exp")).ToString("N0");

		if(userDocument.i("max_ap") <= userDocument.i("ap")){
			apLabel.text = "-";
		}else{
			int updatedAt = userDocument.i("int_ap_updated_at");
			long currentTime = Common.GetServerTime();
			long offset = currentTime - updatedAt;
			// These are the whole five-minute steps since the last AP update, and the seconds left
			// in the current step. An elapsed time of 725 s gives diffAp 2 and 175 s left, shown
			// as 2 and 55. A negative elapsed time gives more than 300, which shows the sync text.
			int diffAp = (int)(offset / (5 * 60));
			offset = (5 * 60) - (offset % (5 * 60));
			if (offset <= (5 * 60)){
				apLabel.text = string.Format(Localization.instance.Get("C_STATUSPOPUP_FORMAT_RECOVERY_TIME"),offset / 60,offset % 60);
			}else{
				apLabel.text = Localization.instance.Get("C_STATUSPOPUP_FORMAT_RECOVERY_TIME_SYNC");
			}
			// Only steps not yet credited are added, capped at max_ap: ap 10, currentApDiff 1 and
			// diffAp 3 give 12. The clone is written back to the cache so other readers see the
			// new ap.
			if (diffAp > 0 && diffAp != currentApDiff){
				Document newUserDoc = userDocument.Clone();
				int newAp = Mathf.Min(userDocument.i("ap") + diffAp - currentApDiff, userDocument.i("max_ap"));
				currentApDiff = diffAp;
				newUserDoc.AddField("ap", newAp);
				newUserDoc.AddField("current_ap_diff", currentApDiff);
				newUserDoc.json.originalStr = newUserDoc.json.str;
				Common.instance.cache.Add("user", newUserDoc);
				userDocument = newUserDoc;
			}
		}

	}

	private void OnAppCameraTap(bool _pressed) {
		if (status != PageBase.Status.Shown || Common.instance.IsLoading()) { return; }

		bool isTouchOverPanel = IsTouchOverPanel();
		if (isTouchOverPanel && _pressed != false) {
			ShowPopup();
		}
		else {
			HidePopup();
		}
	}

	private void OnAppCameraDrag() {
		if (status != PageBase.Status.Shown || Common.instance.IsLoading()) { return; }

		bool isTouchOverPanel = IsTouchOverPanel();
		if (isTouchOverPanel) {
			ShowPopup();
		}
		else {
			HidePopup();
		}
	}

	private bool IsTouchOverPanel(){
		// Returns true when any collider hit along the ray from the current touch belongs to this
		// object itself.
		Ray ray = AppCamera.instance.camera.ScreenPointToRay(UICamera.currentTouch.pos);
		var hits = Physics.RaycastAll(ray);
		foreach(var hit in hits) {
			if (hit.transform.gameObject == gameObject)
				return true;
		}
		return false;
	}
}
