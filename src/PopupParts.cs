/*
 * Shows a popup built from an asset bundle named in a document, choosing its content by asset
 * type. Show activates the object and starts ShowCore, which loads the bundle and builds one of
 * four things: an animation, a chroma-keyed story background, a sound with a label, or a plain
 * texture. ShowCore may also play a stamp sequence, then zooms the popup in over the overlay and
 * sets closable. PopupClose clears closable and starts CloseCore, which may run a story viewer,
 * restores the earlier music, zooms out, destroys the object and clears shown, which WaitForClosed
 * polls.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class PopupParts : PagePartsBase, IPageComponent
{
	public UILabel assetName = null;
	public GameObject playIcon = null;
	private Document document;
	/// <summary>
	/// True only from the end of ShowCore until the first close. A close request during loading, or
	/// any second request, is ignored.
	/// </summary>
	private bool closable = false;
	private string bgmName = string.Empty;
	/// <summary>
	/// Starts true and turns false only after the zoom-out finishes, so WaitForClosed blocks until
	/// the popup is gone.
	/// </summary>
	private bool shown = true;

	public void Show(Document _document)
	{
		gameObject.SetActive(true);
		document = _document;
		StartCoroutine (ShowCore ());
	}

	protected System.Collections.IEnumerator ShowCore()
	{
		string _popup_asset_name = document.s("popup_asset_name", string.Empty);
		// The action names the animation to play for unit and monster assets, and defaults to "s".
		string _popup_action = document.s("popup_action", "s");
		// Errors are cleared first so IsError reflects only this load. The loop then checks once
		// per frame until the request is done.
		SingletonAppMonoBehaviour<AssetResources>.instance.ClearError();
		SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName(_popup_asset_name);
		while(!SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone(null))
		{
			yield return 0;
		}

		// On a failed load the popup stays active but is never zoomed in. closable also stays
		// false, so PopupClose ignores it.
		if(SingletonAppMonoBehaviour<AssetResources>.instance.IsError())
		{
			yield break;
		}

		Asset _asset = SingletonAppMonoBehaviour<AssetResources>.instance.GetAssetByName(_popup_asset_name);
		if(_asset.type == "unit" || _asset.type == "monster")
		{
			string _id = "1";
			// The id is the name's suffix: "unit/unit_12" gives content "unit_12", and
			// "monster/monster_7" gives "unit_7".
			if(_asset.type == "unit")
				_id = _popup_asset_name.Replace("unit/unit_", string.Empty);
			else if(_asset.type == "monster")
				_id = _popup_asset_name.Replace("monster/monster_", string.Empty);
			string contentName = "unit_" + _id;
			// Waits for the shader bundle before instantiating the animated prefab from the popup
			// bundle.
			SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName("common/ssshader");
			while(SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone("common/ssshader") == false)
			{
				yield return null;
			}
			GameObject baseObj = new GameObject();
			baseObj.transform.parent = transform;
			GameObject prefab = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<GameObject>(_popup_asset_name, contentName);
			SSHelper helper = SSHelper.InitAssetBundle(prefab, baseObj.transform);
			baseObj.transform.localPosition = Vector3.zero;
			baseObj.transform.localScale = Vector3.one;
			helper.transform.localPosition = Vector3.zero;
			helper.transform.localScale = new Vector3(0.3f, 0.3f, 1);
			helper.Root.AnimationNo = helper.Root.AnimationGetIndexNo(_popup_action);
			helper.Root.PlayTimes = 0;
		}
		else if(_asset.type == "storybackground")
		{
			string _id = "1_1";
			_id = _popup_asset_name.Replace("storybackground/storybackground", string.Empty);

			Texture _texture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture>(_popup_asset_name, _id);
			GameObject _obj = (GameObject)SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(SingletonAppMonoBehaviour<Common>.instance.commonTexturePrefab);
			_obj.transform.parent = transform;
			_obj.transform.localPosition = Vector3.zero;
			// Story backgrounds use a fixed 568 by 320 size whatever the texture size, and are
			// drawn through the chroma-key shader.
			_obj.transform.localScale = new Vector3(568f, 320f, 0);
			// color chromakey
			UITexture _uitexture = _obj.GetComponent<UITexture>();
			_uitexture.material = new Material(Shader.Find("Custom/ChromaPack/Normal"));
			_uitexture.material.mainTexture = _texture;
			_obj.SetActive(true);
		}
		else if(_asset.type == "sound")
		{
			// Saves the playing BGM name so CloseCore can reload and replay it after the popup's
			// own sound.
			bgmName = SingletonAppMonoBehaviour<Common>.instance.audioManager.recentBgmName;
			SingletonAppMonoBehaviour<Common>.instance.audioManager.PlayBGM(_popup_asset_name, true);
			assetName.text = string.Concat ("♪ ", document.s ("name", string.Empty));
			assetName.gameObject.SetActive (true);
			playIcon.SetActive (true);
		}
		else
		{
			Texture _texture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture>(_popup_asset_name, string.Empty);
			GameObject _obj = (GameObject)SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(SingletonAppMonoBehaviour<Common>.instance.commonTexturePrefab);
			_obj.transform.parent = transform;
			_obj.transform.localPosition = Vector3.zero;
			// Other assets are drawn at half their pixel size: for example, a 1136 by 640 texture
			// gets a scale of 568 by 320.
			_obj.transform.localScale = new Vector3(_texture.width / 2f, _texture.height / 2f, 0);
			UITexture _uitexture = _obj.GetComponent<UITexture>();
			_uitexture.mainTexture = _texture;
			_obj.SetActive(true);
		}

		if(document.s("type", string.Empty) == "stamp")
		{
			StartCoroutine("PushAllStamp");
		}

		Vector3 _pos = SingletonAppMonoBehaviour<Common>.instance.overlayGo.transform.position;
		_pos.z = _pos.z - (float)0.1; 
		transform.position = _pos;
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomIn(
			gameObject, SingletonAppMonoBehaviour<Common>.instance.overlayGo, null);

		closable = true;
	}
	
	private System.Collections.IEnumerator PushAllStamp()
	{
		float _baseX = document.f("base_x", 0f);
		float _baseY = document.f("base_y", 0f);
		float _offsetX = document.f("offset_x", 0f);
		float _offsetY = document.f("offset_y", 0f);

		GameObject _stampPrefab = (GameObject)Resources.Load("SS/stamp/Prefab/stampBase");
		int _count = document.i("count", 0);
		GameObject[] _stamp = new GameObject[_count + 1];

		for (int i = 1; i < _count; i ++)
		{
			// Stamps fill rows of eight. For example, stamp 10 sits at row 1, column 1, which is
			// the base plus one offset on each axis.
			int _row = (i - 1) / 8;
			int _col = (i - 1) % 8;

			_stamp[i] = (GameObject)Object.Instantiate(_stampPrefab);
			_stamp[i].transform.parent = transform;
			_stamp[i].transform.localPosition = new Vector3(_baseX + _col * _offsetX, _baseY + _row * _offsetY, -1);

			Script_SpriteStudio_PartsRoot _anim = _stamp[i].GetComponentInChildren<Script_SpriteStudio_PartsRoot>();
			// The early stamps get start and end frame offsets of 5. The final stamp, added half a
			// second later, keeps the prefab's offsets.
			_anim.PlayTimes = 1;
			_anim.OffsetFrameStart = 5;
			_anim.OffsetFrameEnd = 5;
		}

		yield return new WaitForSeconds(0.5f);

		int __row = ( _count - 1 ) / 8;
		int __col = ( _count - 1 ) % 8;
		
		_stamp[_count] = (GameObject)Object.Instantiate(_stampPrefab);
		_stamp[_count].transform.parent = transform;
		_stamp[_count].transform.localPosition = new Vector3(_baseX + __col * _offsetX, _baseY + __row * _offsetY, -1);

		Script_SpriteStudio_PartsRoot __anim = _stamp[_count].GetComponentInChildren<Script_SpriteStudio_PartsRoot>();
		__anim.PlayTimes = 1;
	}

	private void PopupClose()
	{
		if(closable == false)
			return;

		closable = false;
		StartCoroutine("CloseCore");
	}

	protected System.Collections.IEnumerator CloseCore()
	{
		// For stamp popups, a story viewer prepared from the same document plays to its end before
		// the music is restored.
		if(document.s("type", string.Empty) == "stamp")
		{
			StoryViewer storyViewer = SingletonAppMonoBehaviour<Common>.instance.CreateStoryViewer(null, false);
			yield return StartCoroutine(storyViewer.PrepareByOption(document, true));
			yield return StartCoroutine(storyViewer.WaitForPrepared());

			storyViewer.ShowByManual();

			yield return StartCoroutine(storyViewer.WaitAndTerminate());
		}
		if(bgmName != string.Empty)
		{
			SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName(bgmName);
			while(true)
			{
				if(SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone(bgmName) == true)
				{
					break;
				}
				
				// Polls every 0.1 seconds until the saved BGM bundle is loaded.
				yield return new WaitForSeconds(0.1f);
			}
			SingletonAppMonoBehaviour<Common>.instance.audioManager.PlayBGM(bgmName, true);
		}
		SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-4", 1f);
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomOut(
			gameObject, SingletonAppMonoBehaviour<Common>.instance.overlayGo, delegate(){
			Destroy(gameObject);
			// Destroy takes effect at the end of the frame, so the flag is still cleared here and
			// WaitForClosed sees it on its next check.
			shown = false;
		});
	}

	public System.Collections.IEnumerator WaitForClosed()
	{
		while(true)
		{
			if(shown == false)
				yield break;

			yield return new WaitForSeconds(0.1f);
		}
	}
}
