/*
 * Shows a button image chosen by whether an external app is installed and whether a
 * cannot_receive_key entry exists in the cache, and handles its clicks. OnLoadOption picks the
 * asset, creates the texture and wires UIButtonMessage to call OnClick on this object. OnClick
 * checks installation again on each click, so its branch can differ from the image shown.
 */
using UnityEngine;
using System;

public class CheckInstallParts : PagePartsBase {
	public override void OnLoadOption () {
		string packageName = option.s("packageNameCheck", string.Empty);
		// Installation is checked with schemaName and packageNameCheck.
		bool isInstalled = NativeUtils.CheckInstalled(option.s("schemaName", string.Empty), packageName);
		string assetName = option.s("installed_asset_name", string.Empty);
		
		if (!isInstalled) {
			assetName = option.s("not_installed_asset_name", string.Empty);
		} else if(option.has("cannot_receive_key") && Common.instance.cache.Has(option.s("cannot_receive_key", string.Empty))) {
			assetName = option.s("cannot_receive_asset_name", string.Empty);
		} 
		
		GameObject go = (GameObject)common.InstantiateByRatio(common.commonTexturePrefab);
		go.name = "InstallButton";
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		UITexture texture = go.GetComponent<UITexture>();
		StartCoroutine(this.SetTexture(assetName, texture));
		
		BoxCollider collider = texture.gameObject.GetComponent<BoxCollider>();
		
		// The texture needs a collider so the button can receive clicks.
		if (collider == null) {
			// BoxColliderが付いていなければ付ける
			texture.gameObject.AddComponent<BoxCollider>();
		}
		
		UIButtonMessage message = texture.gameObject.AddComponent<UIButtonMessage>();
		message.target = gameObject;
		message.functionName = "OnClick";
	}
	
	void OnClick () {
		string packageName  = option.s("packageNameCheck", string.Empty);
		string applicationName = option.s("packageName", string.Empty);
		
		bool isInstalled = NativeUtils.CheckInstalled(option.s("schemaName", string.Empty), packageName);
			
		if (isInstalled) {
			// A cached cannot_receive_key entry blocks the normal action; cannot_receive_url is
			// requested if it is set, and nothing else happens.
			if(option.has("cannot_receive_key") && Common.instance.cache.Has(option.s("cannot_receive_key", string.Empty))) {
				string nextURL = option.s("cannot_receive_url", string.Empty);
				if(nextURL != string.Empty) {
					string url = String.Format("{0}{1}", Setting.getBaseURL(), nextURL);
					JSONRequester.GetFromServer(url, delegate(JSONObject _json) {
						Common.instance.ResponseFilter(_json, false, true);
					});
				}
				return;
			}
			
			// With open_scheme, schemaName is opened directly; otherwise check_installed.json is
			// called with packageName, not packageNameCheck.
			if(option.b("open_scheme", false) == true){
				Application.OpenURL(option.s("schemaName", string.Empty));
			}else{
				string url = string.Format(@"{0}/users/check_installed.json?schema={1}&package={2}&result=true", Setting.getBaseURL(), option.s("schemaName", string.Empty), applicationName);
				JSONRequester.GetFromServer(url, delegate(JSONObject jsonObject_) {
					common.ResponseFilter(jsonObject_, false, true);
				});
			}
		} else {
			// When the app is not installed, androidUrl is opened.
			Application.OpenURL(option.s("androidUrl", string.Empty));
		}
	}
}
