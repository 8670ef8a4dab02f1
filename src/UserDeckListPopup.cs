/*
 * Shows one of a deck row's two popups, country bonus or form rank, near the tapped point. Tap and
 * drag messages call IsTouchOverPanel, which raycasts the current touch and sets popupGo from the
 * name of the collider hit, hiding the other popup first. ShowPopup and HidePopup then zoom it in
 * or out. currentPopup records which popup is open, so neither tween is repeated.
 */
using UnityEngine;

public class UserDeckListPopup : MonoBehaviour {
	public UILabel labelFormRank;
	public UILabel labelCountryBonus;
	
	public GameObject popupGo;
	
	public GameObject currentPopup;
	
	void ShowPopup(){
		if(popupGo == null){
			return;
		}
		Reposition ();
		
		if(currentPopup == popupGo){
			return;
		}
		
		// A popup whose Label text is empty is never zoomed in, such as a party with no country
		// bonus.
		if(popupGo.transform.Find("Label").GetComponent<UILabel>().text != string.Empty){
			SingletonAppMonoBehaviour<Common>.instance.TweenZoomIn(popupGo, null, null);
			currentPopup = popupGo;
		}
	}
	
	void HidePopup(){
		if(popupGo == null){
			return;
		}
		Reposition ();
		
		if(currentPopup != popupGo){
			return;
		}
		
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomOut(popupGo, null, null);
		currentPopup = null;
	}
	
	protected virtual void Reposition ()
	{
		var pos = SingletonAppMonoBehaviour<AppCamera>.instance.TapWorldPosition();
		// Placed 50 units left of the tap in world space, while keeping the popup's own z depth.
		pos.x = pos.x - 50f;
		pos.z = popupGo.transform.position.z;
		popupGo.transform.position = pos;
	}
	
	
	void OnAppCameraTap(bool _pressed)
	{
		bool IsTouchOver = IsTouchOverPanel();
		
		
		// A release, or a tap outside both colliders, hides the open popup.
		if (IsTouchOver && _pressed != false) {
			ShowPopup ();
		}else{
			HidePopup ();
		}
	}
	
	void OnAppCameraDrag()
	{
		bool IsTouchOver = IsTouchOverPanel();
		if (IsTouchOver) {
			ShowPopup ();
		}else{
			HidePopup ();
		}
	}
	
	private bool IsTouchOverPanel(){
		Ray ray = SingletonAppMonoBehaviour<AppCamera>.instance.camera.ScreenPointToRay((Vector3)UICamera.currentTouch.pos);
		RaycastHit[] raycastHitArray = Physics.RaycastAll(ray);
		foreach( RaycastHit hit in raycastHitArray ){
			
			// The first hit whose name matches one of the two colliders decides the popup; other
			// hits are ignored.
			if( hit.transform.gameObject.name =="CountryBonusCollider" )
			{
				GameObject tmpPopupGoanger = base.transform.Find("CountryBonusPopup").gameObject;
				if( popupGo != null && popupGo != tmpPopupGoanger ){
					HidePopup ();
				}
				popupGo = tmpPopupGoanger;
				return true;
			}
			if( hit.transform.gameObject.name =="FormRankCollider" )
			{
				GameObject tmpPopupGoanger = base.transform.Find("FormRankPopup").gameObject;
				if( popupGo != null && popupGo != tmpPopupGoanger ){
					HidePopup ();
				}
				popupGo = tmpPopupGoanger;
				return true;
			}
		}
		return false;
	}
	
}
