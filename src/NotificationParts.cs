/*
 * Lets the user type a push message for the user on userPage. An empty message brings up an error
 * modal. Otherwise a yes/no confirmation appears, and the yes answer sends the escaped text to the
 * server, then refreshes the page.
 */
using UnityEngine;

public class NotificationParts : AppMonoBehaviour, IPageComponent
{
	public UserPage userPage;
	public UIImageButton submitButton;
	public UIInput input;
	public UISprite inputBg;
	private string userId{
		get{
			return userPage.userId;
		}
	}

	public void Start()
	{
		input.enabled = true;
	}

	public void OnShow()
	{
		input.text = string.Empty;
	}
	
	void SubmitButtonClick(){
		Modal modal = Common.instance.modal;
		
		if (input.text == string.Empty){
			modal.Init(Localization.instance.Get("COMMON_TITLE_ERR"), true);
			modal.SetBody(Localization.instance.Get("COMMON_INFO_INPUT_MESSAGE_EMPTY_VERIFY"));
			modal.ShowOkModal();
		}else{
			modal.Init(Localization.instance.Get("C_NOTIFICATIONPARTS_TITLE_PUSH_MESSAGE_SEND_CONF"), true);
			modal.SetBody(input.text);
			string url = "/users/post_push_notify.json?";
			// Escaping keeps the text inside one query value: for example, "a&b" becomes "a%26b".
			url += string.Format("id={0}&text={1}", userId, WWW.EscapeURL(input.text));
			modal.SetCallback(url, (JSONObject _json)=>{
				Common.instance.TouchEnable();
				if ( _json != null )
				{
					Common.instance.ResponseFilter (_json, false, true);
					Common.instance.SetPushNotifyTime();
					userPage.UpdateDisplay();
				}
			});
			modal.SetNoCallback(()=>{
				Common.instance.TouchEnable();
			});
			
			CloseButtonClick();
			// Touch stays disabled until either modal answer runs. Both callbacks re-enable it,
			// including when the response is null.
			Common.instance.TouchDisable();
			
			modal.ShowYesNoModal();
			
			input.text = string.Empty;
		}
	}
	
	void CloseButtonClick()
	{
		Common.instance.TweenZoomOut(gameObject, Common.instance.overlayGo, null);
	}
}
