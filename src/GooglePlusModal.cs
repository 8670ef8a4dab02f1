/*
 * Modal for loading or saving the game through a cloud saved-game service. Start sets the state
 * label and enables buttons from the current user: with no user both buttons are disabled, and
 * saving also needs game_status 2 and a level other than 1. Each action asks for confirmation and
 * disables touch. It then runs a coroutine that creates a requester from a prefab and polls it
 * until it finishes or its connection fails. The coroutine destroys the requester, restores touch
 * and shows a completion modal only on success.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using static UuidPlugin;

public class GooglePlusModal : MonoBehaviour {

	// Use this for initialization
	void Start () {
		gameObject.transform.Find("NameLabel").GetComponent<UILabel>().text = Localization.instance.Get("TOP_STATE_TAKEOVER");
		if(SingletonAppMonoBehaviour<Common>.instance.user != null){
			string userName = SingletonAppMonoBehaviour<Common>.instance.user.s("name");
			if(SingletonAppMonoBehaviour<Common>.instance.user.i("game_status") == 2)
			{
				gameObject.transform.Find("NameLabel").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("C_TAKEOVERPARTS_STATE_SAVEDGAME"),userName, SingletonAppMonoBehaviour<Common>.instance.user.i("level"));
			}
		}
		// game save state
		if(SingletonAppMonoBehaviour<Common>.instance.user == null){
			gameObject.transform.Find("LoadButton").GetComponent<UIImageButton>().isEnabled = false;
			gameObject.transform.Find("SaveButton").GetComponent<UIImageButton>().isEnabled = false;
		} else if(SingletonAppMonoBehaviour<Common>.instance.user.i("game_status") != 2 || SingletonAppMonoBehaviour<Common>.instance.user.i("level") == 1){
			gameObject.transform.Find("SaveButton").GetComponent<UIImageButton>().isEnabled = false;
		}
	}

	void BackButtonClick()
	{
		// Zooms the modal out over the overlay and tells the top page that the modal is hidden.
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomOut(gameObject, SingletonAppMonoBehaviour<Common>.instance.overlayGo, null);
		SingletonAppMonoBehaviour<Common>.instance.top.OnHideModal();
	}

	void LoadButtonClick()
	{
		SingletonAppMonoBehaviour<Common>.instance.modal.ShowYesNoModal(
			Localization.instance.Get("COMMON_TITLE_CONFIRM"),
			Localization.instance.Get("TOP_CONFIRM_GOOGLE_PLUS_LOAD"),
			() => 
			{
				SingletonAppMonoBehaviour<Common>.instance.TouchDisable();
				StartCoroutine("SavedGameLoad");
			},
			null
		);
	}

	void SaveButtonClick()
	{
		SingletonAppMonoBehaviour<Common>.instance.modal.ShowYesNoModal(
			Localization.instance.Get("COMMON_TITLE_CONFIRM"),
			Localization.instance.Get("TOP_CONFIRM_GOOGLE_PLUS_SAVE"),
			() =>
			{
				SingletonAppMonoBehaviour<Common>.instance.TouchDisable();
				StartCoroutine("SavedGameSave");
			},
			null
		);
	}

	IEnumerator SavedGameLoad()
	{
		var _prefab = (GameObject)Resources.Load("Common/App/UuidRequester");
		var uuidRequesterObject = (GameObject)Instantiate(_prefab, new Vector3(0,0,0), Quaternion.identity);
		var uuidRequester = uuidRequesterObject.GetComponent<UuidRequesterAndroid>();
		uuidRequester.TriggerLoadFlow(ServiceType.GOOGLE_PLUS, false, false, false);
		// Polls every 0.1 seconds. A connection failure ends the wait early and leaves
		// IsUuidLoaded false, so no completion modal appears.
		while (!uuidRequester.IsUuidLoaded()) {
			yield return new WaitForSeconds(0.1f);
			if (uuidRequester.IsApiConnectionFailed()) {
				break;
			}
		}
		// Unity defers Destroy to the end of the frame, so the checks below can still read the
		// requester's state.
		Destroy(uuidRequesterObject);
		// Pairs with the TouchDisable call in the confirm callback, so touch is restored whatever
		// the outcome.
		SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
		// iPhoneではplugin側から画面遷移
		if (uuidRequester.IsUuidLoaded() && !uuidRequester.IsNoDataModalShown && !uuidRequester.HasError()) {
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
				Localization.instance.Get("COMMON_COMPLETE"),
				Localization.instance.Get("TOP_COMPLETE_GOOGLE_PLUS_LOAD"),
				() => {
				}
			);
		}
	}

	IEnumerator SavedGameSave()
	{
		var _prefab = (GameObject)Resources.Load("Common/App/UuidRequester");
		var uuidRequesterObject = (GameObject)Instantiate(_prefab, new Vector3(0,0,0), Quaternion.identity);
		var uuidRequester = uuidRequesterObject.GetComponent<UuidRequesterAndroid>();
		// The save flow stores the current UserInfo UUID with the service.
		uuidRequester.TriggerSaveFlow(ServiceType.GOOGLE_PLUS, UserInfo.Instance.UUID);
		while (!uuidRequester.IsUuidLoaded()) {
			yield return new WaitForSeconds(0.1f);
			if (uuidRequester.IsApiConnectionFailed()) {
				break;
			}
		}
		Destroy(uuidRequesterObject);
		SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
		// After a successful save, dismissing the completion modal also closes this modal.
		if (uuidRequester.IsUuidLoaded() && !uuidRequester.HasError()) {
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(
				Localization.instance.Get("COMMON_COMPLETE"),
				Localization.instance.Get("TOP_COMPLETE_GOOGLE_PLUS_SAVE"),
				() => {
					BackButtonClick();
				}
			);
		}
	}
}
