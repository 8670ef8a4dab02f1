/*
 * Drives the take-over form. OnShow resets the inputs and shows the current state, and
 * OnTextChange enables submit only when both fields hold text. OnClick encrypts the password,
 * closes the modal, blocks touches and posts the code and encrypted password to the take_over
 * endpoint. The response callback re-enables touches when no take_over_uuid comes back. Otherwise
 * it reloads the cache for the returned UUID and backs that UUID up.
 */
using UnityEngine;
using System.Collections.Generic;

public class TakeOverParts : MonoBehaviour
{
	public UILabel nameLabel;
	public UIImageButton submitButton;
	public UIInput inputTakeOverCode;
	public UIInput inputUserPassword;
		
	public void OnShow()
	{
		// 切り替えごとにクリアが必要な項目
		inputTakeOverCode.enabled = true;
		inputUserPassword.enabled = true;
		// Submit starts disabled each time the form is shown, and OnTextChange turns it on once
		// both fields have text.
		submitButton.isEnabled = false;
		
		// この場に表示されているときは未引き継ぎ状態
		nameLabel.text = Localization.instance.Get("TOP_STATE_TAKEOVER") ;
				
		// Without a cached user, the generic not-taken-over label set above stays as it is.
		if (SingletonAppMonoBehaviour<Common>.instance.user != null) {
			string userName = SingletonAppMonoBehaviour<Common>.instance.user.s("name", string.Empty);
			// 引き継ぎ済み
			if (SingletonAppMonoBehaviour<Common>.instance.user.i("game_status", 0) == 2) {
				nameLabel.text = string.Format(Localization.instance.Get("C_TAKEOVERPARTS_STATE_TAKEOVER"), userName);
			}
		}
	}

	void Update ()
	{

	}
	
	void OnClick()
	{
		string takeOverCode = inputTakeOverCode.text;
		string plaindUserPassword = inputUserPassword.text;
		string encryptedUserPassword = CryptManager.EncryptString(plaindUserPassword);
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("takeOverCode", takeOverCode);
		parameters.Add("userPassword", encryptedUserPassword);
		// The modal is closed before the request is sent, so the form is gone whatever the server
		// answers.
		BackButtonClick();
		
		SingletonAppMonoBehaviour<Common>.instance.TouchDisable();
		
		JSONRequester.SendToServer(Setting.getBaseURL() + "/user_settings/take_over",
			parameters,
			delegate(JSONObject _jsonReturnedFinished) {
				SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(_jsonReturnedFinished, false, true);
				Document retDoc = new Document(_jsonReturnedFinished);
				
				// An empty or missing take_over_uuid ends the callback here with touches
				// re-enabled. This is the only branch in the callback that calls TouchEnable.
				if (retDoc.s("take_over_uuid", string.Empty) == string.Empty) {
					SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
					return;
				}
				
				// 新UUID用のキャッシュを取り直し
				UuidRequesterAndroid.ReloadCacheByUUID(retDoc.s("take_over_uuid", string.Empty));

				// 引継ぎコード(UUID)を再バックアップ
				UserInfo.Instance.BackupUUID();
			}
		, true);
	}
	
	
	void BackButtonClick()
	{
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomOut(
				gameObject,
				SingletonAppMonoBehaviour<Common>.instance.overlayGo,
				null);
		SingletonAppMonoBehaviour<Common>.instance.top.OnHideModal();
	}
	
	public void OnTextChange()
	{
		// Both fields must be non-empty, and text made only of spaces still counts as filled.
		if (inputTakeOverCode.text == string.Empty || 
			inputUserPassword.text == string.Empty) {
			submitButton.isEnabled = false;			
		} else {
			submitButton.isEnabled = true;
		}
	}
}
