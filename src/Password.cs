/*
 * Lets the user set a password for account take-over. OnShow shows the cached take-over code and
 * locks the submit button, and OnTextChange unlocks it only when both fields are non-empty and
 * match. OnClick then sends the encrypted password and closes the dialog when the server reports
 * success.
 */
using UnityEngine;
using System.Collections.Generic;

public class Password : MonoBehaviour {
	public UILabel takeOverCodeLabel;
	public UIImageButton submitButton;
	public UIInput input;
	public UIInput inputConfirm;

	private string takeOverCode;
	public void OnShow() {
		input.enabled = true;
		inputConfirm.enabled = true;
		submitButton.isEnabled = false;

		takeOverCode = SingletonAppMonoBehaviour<Common>.instance.cache.Get("user_setting").s("take_over_code");
		takeOverCodeLabel.text = takeOverCode;
	}
	void Update () {
	}

	void OnClick() {
		var password = input.text;

		var param = new Dictionary<string, string>();
		// Only the encrypted form is sent; touch input stays disabled until the response callback
		// re-enables it.
		var encryptedPassword = CryptManager.EncryptString(password);
		param.Add("userPassword", encryptedPassword);

		SingletonAppMonoBehaviour<Common>.instance.TouchDisable();
		JSONRequester.SendToServer(
			Setting.getBaseURL() + "/user_settings/set_password",
			param, (_jsonReturnedFinished) => {
				SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
				var common = SingletonAppMonoBehaviour<Common>.instance;
				common.ResponseFilter(_jsonReturnedFinished);
				var doc = new Document(_jsonReturnedFinished);

				// On any other result the dialog stays open.
				if(doc.s("result") == "success") {
					CloseButtonClick();
				}

			}, true);
	}

	public void OnTextChange() {
		if(input.text == string.Empty || input.text != inputConfirm.text) {
			submitButton.isEnabled = false;
		}else {
			submitButton.isEnabled = true;
		}
	}

	private void CloseButtonClick() {
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomOut(gameObject, SingletonAppMonoBehaviour<Common>.instance.overlayGo, null);
	}

	public void CodeCopyToClipboard() {
		NativeUtils.CopyToClipboard(takeOverCode);
		SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(Localization.instance.Get("PASSWORD_TITLE_COPY_COMPLETE"), Localization.instance.Get("PASSWORD_BODY_COPY_COMPLETE"));
	}
}
