/*
 * Shows one of three button images by an install and event state, and performs the matching action
 * on click. CheckCondition returns NotInstall when the app is missing and Receivable when no
 * receivable_event_key is set or the cached event entry is marked receivable. Otherwise it returns
 * NotCleared. OnLoadOption builds the texture button with a UIButtonMessage that calls OnClick.
 * OnClick evaluates the state again, so it acts on the current state rather than the one at load.
 */
using UnityEngine;

public class CheckInstallPartsV2 : PagePartsBase {
	private enum Condition {
		NotInstall = 1,		// アプリがインストールされていない
		NotCleared,			// 特定イベントをクリアしていない
		Receivable,			// 受け取り可能
	}
	
	public override void OnLoadOption () {
		string assetName = string.Empty;
		
		// Each state maps to its own asset key; an unset key gives an empty asset name.
		switch (CheckCondition()) {
		case CheckInstallPartsV2.Condition.NotInstall:
			assetName = option.s("not_installed_asset_name", string.Empty);
			break;
		case CheckInstallPartsV2.Condition.NotCleared:
			assetName = option.s("cannot_receive_asset_name", string.Empty);
			break;
		case CheckInstallPartsV2.Condition.Receivable:
			assetName = option.s("receivable_asset_name", string.Empty);
			break;
		}
		
		GameObject go = (GameObject)common.InstantiateByRatio(common.commonTexturePrefab);
		go.name = "InstallButton";
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		UITexture texture = go.GetComponent<UITexture>();
		// The texture loads asynchronously; the button is wired before it appears.
		StartCoroutine(this.SetTexture(assetName, texture));
		
		BoxCollider collider = texture.gameObject.GetComponent<BoxCollider>();
		
		if (collider == null) {
			// BoxColliderが付いていなければ付ける
			texture.gameObject.AddComponent<BoxCollider>();
		}
		
		UIButtonMessage message = texture.gameObject.AddComponent<UIButtonMessage>();
		message.target = gameObject;
		message.functionName = "OnClick";
	}
	
	void OnClick () {
		switch (CheckCondition()) {
		// Opens androidUrl only when it is set; an empty value makes the click do nothing.
		case CheckInstallPartsV2.Condition.NotInstall:
			string androidUrl = string.Empty;
			
			androidUrl = option.s("androidUrl", string.Empty);
			if(androidUrl != string.Empty){
				Application.OpenURL(androidUrl);
			}
			break;
		case CheckInstallPartsV2.Condition.NotCleared:
			// Requests cannot_receive_url relative to the base URL and passes the response to
			// ResponseFilter; unset means no action.
			string nextUrl = option.s("cannot_receive_url", string.Empty);
			if(nextUrl != string.Empty) {
				string url = string.Format("{0}{1}", Setting.getBaseURL(), nextUrl);
				JSONRequester.GetFromServer(url, delegate(JSONObject _json) {
					Common.instance.ResponseFilter(_json, false, true);
				});
			}
			break;
		case CheckInstallPartsV2.Condition.Receivable:
			// receive_url takes precedence; schemaName is opened only when receive_url is empty,
			// and nothing happens if both are empty.
			string receiveUrl = option.s("receive_url", string.Empty);
			if (receiveUrl != string.Empty) {
				string url = string.Format("{0}{1}", Setting.getBaseURL(), receiveUrl);
				JSONRequester.GetFromServer(url, delegate(JSONObject _json) {
					Common.instance.ResponseFilter(_json, false, true);
				});
			} else {
				string scheme = string.Empty;
				scheme = option.s("schemaName", string.Empty);
				if (scheme != string.Empty) {
					Application.OpenURL(scheme);
				}
			}
			break;
		}
	}
	
	private Condition CheckCondition () {
		// The check keys fall back to schemaName and packageName when schemaNameCheck or
		// packageNameCheck is absent.
		bool isInstalled = NativeUtils.CheckInstalled(option.s("schemaNameCheck", option.s("schemaName", string.Empty)), option.s("packageNameCheck", option.s("packageName", string.Empty)));
		string assetName = option.s("installed_asset_name", string.Empty);
		
		if (!isInstalled) {
			return Condition.NotInstall;
		}
		
		string receivableEvent = option.s("receivable_event_key", string.Empty);
		
		// An empty receivable_event_key makes an installed app receivable without any event check.
		if (receivableEvent == string.Empty) {
			// 該当のキーが無効であれば無条件に受け取り可能
			return Condition.Receivable;
		}
		
		// Reads the "receivable" flag from the cached document named by the event key.
		if (Common.instance.cache.Get(receivableEvent).b("receivable")) {
			return Condition.Receivable;
		}
		return Condition.NotCleared;
	}
}
