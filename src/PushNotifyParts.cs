/*
 * Lets a guild member with a sending role post a push-notice text to the server through a confirm
 * modal. OnPrepare reads the player's guild role from the cache, and OnShow hides or disables the
 * send button for judge mode, plain members or an exhausted send allowance. While a request is in
 * flight the sended flag blocks both Update's Yes toggling and a second YesClicked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PushNotifyParts : PagePartsBase
{
	public UIImageButton sendButton;
	public GameObject modal;
	public UIImageButton yesButton;
	public UIImageButton noButton;
	public UILabel inputText;

	public GuildTop.Role role;

	/// <summary>
	/// True from the moment Yes is pressed until the server reply arrives; Update skips its work
	/// while it is set so Yes stays disabled.
	/// </summary>
	private bool sended = false;

	public PushNotifyParts()
	{
	}


	public override IEnumerator OnPrepare()
	{
		//ギルドロール情報の取得
		role = (GuildTop.Role)Common.instance.cache.Get("guild_role").i("id", 0);

		yield break;
	}

	public override IEnumerator OnShow()
	{
		if(JudgeMode.IsJudgeMode())
		{
			sendButton.gameObject.SetActive(false);
		}

		//メンバーの時は非アクティブ
		if(role == GuildTop.Role.User)
		{
			sendButton.gameObject.SetActive(false);
		}

		//有効者の送信回数チェック
		if(!Common.instance.PushNotifySendable())
		{
			sendButton.isEnabled = false;
		}

		yield break;
	}

	void OnClick()
	{
		// Update recomputes Yes on the next frame, turning it off again if the text is empty.
		yesButton.isEnabled = true;
		noButton.isEnabled = true;
		modal.SetActive(true);
	}

	void YesClicked()
	{
		if(sended)
		{
			return;
		}

		sended = true;

		yesButton.isEnabled = false;
		noButton.isEnabled = false;

		string url = Setting.getBaseURL() + "/guilds/send_push_notify";
		Dictionary<string, string> request = new Dictionary<string, string>();
		request.Add("text", inputText.text);

		JSONRequester.SendToServer(url, request, delegate(JSONObject _json) {
			// A null reply leaves the modal open, clears sended and re-enables No, so the player
			// can try again or close it.
			if(_json != null)
			{
				modal.SetActive(false);
				inputText.text = string.Empty;

				Common.instance.ResponseFilter(_json, false, true);
				Common.instance.SetPushNotifyTime();

				// After an accepted send the button stays off until the page is shown again and
				// the allowance check passes.
				sendButton.isEnabled = false;
			}

			sended = false;
			noButton.isEnabled = true;

		});


	}

	void NoClicked()
	{
		modal.SetActive(false);
	}

	public void Update()
	{
		if(sended)
		{
			return;
		}

		if(0 < inputText.text.Length)
		{
			yesButton.isEnabled = true;
		}
		else
		{
			yesButton.isEnabled = false;
		}
	}
}
