/*
 * Looks up a user by invitation code. On submit the modal zooms out, the trimmed code is escaped
 * into a users/show request, and touch stays disabled until the reply arrives. A reply whose
 * "modal" document has no title clears the cached user comments, plays a sound and stacks the user
 * page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SearchUserModal : MonoBehaviour
{
	public UIInput input;

	private void SubmitButtonClick()
	{
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomOut(base.gameObject, SingletonAppMonoBehaviour<Common>.instance.overlayGo);
		// Trims spaces around the code before escaping, so padding in the input does not change
		// the lookup.
		string _invitation_code = input.text.Trim();
		string _url = Setting.getBaseURL() + "/users/show?invitation_code=" + WWW.EscapeURL(_invitation_code);
		SingletonAppMonoBehaviour<Common>.instance.TouchDisable();
		Dictionary<string, string> _params = new Dictionary<string, string>();
		JSONRequester.SendToServer(_url, _params, delegate(JSONObject _jsonReturnedFinished)
		{
			// The reply goes through ResponseFilter first, and touch is enabled again whatever the
			// result.
			SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(_jsonReturnedFinished, false, true);
			SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
			Document document = new Document(_jsonReturnedFinished);
			// A non-empty modal title is taken as an error reply, and no page is opened.
			if (document.doc("modal").s("title") == string.Empty)
			{
				SingletonAppMonoBehaviour<Common>.instance.cache.Expire("temp_user_comments");
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-1", 1f, 0f, 1f);
				string _url2 = "name=UserPage&base=Common/Pages/UserPage&method=Stack";
				PageMessage pageMessage = new PageMessage(_url2);
				SingletonAppMonoBehaviour<Common>.instance.ShowPage(pageMessage);
			}
		}, true);
	}

	private void CloseButtonClick()
	{
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomOut(base.gameObject, SingletonAppMonoBehaviour<Common>.instance.overlayGo);
	}
}
