/*
 * Chooses and shows a page background with an optional mask. PrepareImage picks the asset name,
 * starts loading its bundle and sets textureLoaded when the request is done. On the Home page the
 * user's own background id replaces the option's name. On a user page, the background id of the
 * user being viewed replaces it. ApplyTexture waits for that flag, assigns the image and then
 * rebuilds the mask. The mask's resource name is stored on the page, so it is shared with
 * everything else that reads it there.
 */
using System.Collections;
using UnityEngine;

public class BackgroundParts : PagePartsBase
{
	public UIPanel panel;
	public UITexture image;
	private string m_BackgroundName;

	public bool textureLoaded;

	public UITexture maskImage;

	public string BackgroundName
	{
		get { return m_BackgroundName; }
	}

	private string maskResourceName
	{
		get { return page.maskResourceName; }
		set { page.maskResourceName = value; }
	}

	public override void OnLoadOption()
	{
		// display defaults to true. A hidden part, or one with no asset name, gets the blank
		// texture.
		bool _display = option.b("display", true);

		gameObject.SetActive(_display);

		if (_display && option.has("texture_asset_name"))
		{
			common.StartPageCoroutine(ApplyTexture());
		}
		else
		{
			SetBlankImage();
		}
	}

	public void SetBlankImage()
	{
		image.mainTexture = common.blankTexture;
	}

	public override IEnumerator OnPrepare()
	{
		yield return common.StartPageCoroutine(PrepareImage());
	}

	public override IEnumerator OnPrepareReshow()
	{
		yield return common.StartPageCoroutine(PrepareImage());
	}

	public IEnumerator PrepareImage()
	{
		// Cleared first so that ApplyTexture waits for this load rather than an earlier one.
		textureLoaded = false;

		m_BackgroundName = option.s("texture_asset_name");
		string bgCustomId = null;

		if(page.type == "Home" && common.user.s("bg_id") != string.Empty)
		{
			m_BackgroundName = "storybackground/storybackground" + common.user.s("bg_id");
		}
		else if(page.type == "UserPage")
		{
			// user_temp comes from the page's required data, so the method waits until that data
			// has loaded.
			while (!page.requireDataLoaded)
			{
				yield return 0;
			}

			// On the player's own page the player's background is used. Otherwise the page's
			// userTemp is used, or the cached user_temp when userTemp is null.
			if (common.cache.Get("user_temp").s("id") == common.user.s("id"))
			{
				bgCustomId = common.user.s("bg_id");
			}
			else if (((UserPage)page).userTemp == null)
			{
				bgCustomId = common.cache.Get("user_temp").s("bg_id");
			}
			else
			{
				bgCustomId = ((UserPage)page).userTemp.s("bg_id");
			}
		}

		// An empty id keeps the name chosen above.
		if (!string.IsNullOrEmpty(bgCustomId))
		{
			m_BackgroundName = "storybackground/storybackground" + bgCustomId;
		}

		SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName(m_BackgroundName);

		while (!SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone(m_BackgroundName))
		{
			yield return 0;
		}

		textureLoaded = true;
	}

	public IEnumerator ApplyTexture(Texture _texture = null)
	{
		// Passing a texture skips both the wait and the asset load.
		if(_texture == null)
		{
			while (!textureLoaded)
			{
				yield return 0;
			}

			if (option.has("texture_asset_name"))
			{
				StartCoroutine(this.SetImageAsset(BackgroundName, image));
			}
		}
		else
		{
			image.mainTexture = _texture;
		}

		ChangeBackgroundMask();
	}

	public void ChangeBackgroundMask(string _maskResourceName = null)
	{
		// With no argument, the page's current mask is kept and the option's mask is used only
		// when the page has none. Any non-null argument, even an empty one, replaces it.
		if (_maskResourceName == null && string.IsNullOrEmpty(maskResourceName))
		{
			maskResourceName = option.s("mask_resource_name");
		}
		else if (_maskResourceName != null)
		{
			maskResourceName = _maskResourceName;
		}

		// An empty mask name hides the mask image.
		if (maskResourceName != string.Empty)
		{
			panel.MarkMaterialAsChanged(maskImage.material, false);

			// Story backgrounds use the chroma mask shader with the "_MaskTex" slot; every other
			// asset type uses the masked texture shader with "_Mask".
			if (SingletonAppMonoBehaviour<AssetResources>.instance.GetAssetByName(BackgroundName).type == "storybackground")
			{
				Shader shader = Shader.Find("Custom/ChromaPack/Mask");
				Material material = new Material(shader);
				material.mainTexture = image.mainTexture;
				material.SetTexture("_MaskTex", Resources.Load(maskResourceName, typeof(Texture)) as Texture);
				maskImage.material = material;
			}
			else
			{
				Shader shader = Shader.Find("Custom/MaskedTexture");
				Material material = new Material(shader);
				material.mainTexture = image.mainTexture;
				material.SetTexture("_Mask", Resources.Load(maskResourceName, typeof(Texture)) as Texture);
				maskImage.material = material;
			}

			maskImage.gameObject.SetActive(true);
		}
		else
		{
			maskImage.gameObject.SetActive(false);
		}
	}

	public void UpdateMaskTr()
	{
		if (!option.has("mask_target"))
		{
			return;
		}

		string _target = option.s("mask_target");

		foreach (PagePartsBase _parts in page.pagePartsList)
		{
			if (_target == _parts.gameObject.name)
			{
				UpdateMaskTr(_parts.transform, 0f);
			}
		}
	}

	public void UpdateMaskTr(Transform _maskTr, float _additionalZ = 0f)
	{
		// The mask is moved to the target's world depth and then shifted. A non-zero _additionalZ
		// takes priority; a zero value falls back to the option's offset.
		maskImage.transform.position = new Vector3(0f, 0f, _maskTr.position.z);

		if (_additionalZ != 0f)
		{
			Vector3 _pos = maskImage.transform.localPosition;
			maskImage.transform.localPosition = new Vector3(0f, 0f, _pos.z + _additionalZ);
		}
		else if (option.has("mask_z_additional"))
		{
			Vector3 _pos = maskImage.transform.localPosition;
			_pos.z = _pos.z + option.f("mask_z_additional", 0f);
			maskImage.transform.localPosition = new Vector3(0f, 0f, _pos.z);
		}
	}
}
