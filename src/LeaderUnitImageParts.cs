/*
 * Shows the leader unit image for the current user or for another cached document named by the
 * data option. Preparation waits for that data, sizes the tap collider and loads the large unit
 * texture. On the home variant a tap opens the unit detail page; otherwise it opens a popup. Taps
 * on the popup background cycle through the large image, a second large variant and no image, then
 * close the popup.
 */
using UnityEngine;
using System.Collections;
using System;

public class LeaderUnitImageParts : PagePartsBase
{

	private Document userDocument;

	public UITexture image;
	public GameObject popupGo;
	public UITexture backgroundImage;
	public UITexture largeImage;
	public UITexture largeNsImage;
	public BoxCollider boxCollider;

	private enum PopupMode
	{
		LargeUnit = 1,
		LargeNsUnit = 2,
		NoUnit = 3,
	}

	/// <summary>
	/// True only when the data option is user; it decides whether a tap navigates away or opens the
	/// popup, and whether OnShow fills the popup.
	/// </summary>
	bool isHome;
	private PopupMode popupMode = PopupMode.LargeUnit;
	

	public override IEnumerator OnPrepare ()
	{
		isHome = true;

		string _dataKey = option.s ("data", string.Empty);
		if (_dataKey != "user") {
			isHome = false;

			// Other documents may still be loading, so this checks every 0.1 seconds and stops
			// early if the part was destroyed while waiting.
			while (!page.requireDataLoaded) {
				if (hasBeenDestroyed) {
					yield break;     // AB memory leak で上がったので修正
				}
				yield return new WaitForSeconds (0.1f);
			}
		}
		userDocument = common.cache.Get (_dataKey);

		boxCollider.enabled = true;
		boxCollider.center = new Vector3 (option.f ("collider_x", 0f), option.f ("collider_y", 0f));
		boxCollider.size = new Vector3 (option.f ("collider_size_x", 0f), option.f ("collider_size_y", 0f), 1);

		var _assetName = string.Format("unit/unit_large_{0}", userDocument.s("leader_unit_id", string.Empty));
		SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName (_assetName);

		// Checks once per frame until the asset request finishes; the texture is read only after
		// that.
		while (!SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone(_assetName))
			yield return 0;
		try
		{

			var texture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture>(_assetName, string.Empty);

			float rate = 1.0f;
			if (SingletonAppMonoBehaviour<AssetResources>.instance.shouldHdpi)
			{
				// On high-density displays the existing scale is multiplied by this rate, so a
				// scale of 0.75 becomes 1.0.
				rate = 1.3333334f;
			}

			image.transform.localScale = image.transform.localScale*rate;

			image.mainTexture = texture;
		}
		catch (Exception e)
		{
			// Any failure while reading the texture or scaling it is only logged, and the image
			// keeps its previous texture.
			Debug.LogWarning("LeaderUnitImageParts Exception : \n" + e.Message + ":\n" + e.ToString());
		}
	}

	public override IEnumerator OnShow ()
	{
		if (!isHome)
		{
			StartCoroutine(this.SetImageAsset(SingletonAppMonoBehaviour<Common>.instance.background.BackgroundName, backgroundImage));

			largeImage.mainTexture = image.mainTexture;
		}
		yield break;

	}

	public override void OnLoadOption ()
	{
	}
	
	public override IEnumerator OnPrepareReshow ()
	{
		if (hasBeenDestroyed) {
			yield break;

		}

		// Fades the part to transparent over 0.1 seconds and waits that long before the coroutine
		// ends.
		TweenAlpha.Begin (this.gameObject, 0.1f, 0);

		yield return new WaitForSeconds (0.1f);
	}
	
	
	private void UnitClick ()
	{
		if (isHome)
		{
			PageMessage _page = new PageMessage ("name=UserUnitDetail&base=Common/Pages/UserUnitDetail&method=Stack&id="+ userDocument.s ("leader_unit_id", string.Empty));
			page.common.ShowPage( _page );		
		}
		else
		{
			//遅延読み込みとなるため、ここで呼び出し
			StartCoroutine("LoadNoStageLarge");

			// The second texture starts loading on every tap and is not awaited, so it may arrive
			// after the popup opens; the cycle always restarts at LargeUnit.
			popupMode = PopupMode.LargeUnit;			
			UpdatePopupImages();

			//オーバーレイの位置を補正
			popupGo.transform.position = Vector3.zero;

			// Moves the popup to the world origin and then sets its local depth to -200 before it
			// zooms in.
			Vector3 _pos = popupGo.transform.localPosition;
			_pos.z = -200f;
			popupGo.transform.localPosition = _pos;

			SingletonAppMonoBehaviour<Common>.
			instance.TweenZoomIn (popupGo, null, null);
		}
	}

	
	private IEnumerator LoadNoStageLarge ()
	{
		var _assetName = string.Format("unit/unit_large_ns_{0}", userDocument.s("leader_unit_id", string.Empty));
		
		SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName (_assetName);

		while (!SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone(_assetName))
			yield return 0;
		
		largeNsImage.mainTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture> (_assetName, string.Empty);

	}
	
	
	void UpdatePopupImages ()
	{
		switch (popupMode) {
		case PopupMode.LargeUnit:
			largeImage.gameObject.SetActive (true);
			largeNsImage.gameObject.SetActive (false);
			break;
		case PopupMode.LargeNsUnit:
			largeNsImage.gameObject.SetActive (true);
			largeImage.gameObject.SetActive (false);
			break;
		case PopupMode.NoUnit:
			largeImage.gameObject.SetActive (false);			
			largeNsImage.gameObject.SetActive (false);
			break;		
		}
	}

	private void PopupBackgroundClicked ()
	{
		switch (popupMode) {
		case PopupMode.LargeUnit:
			popupMode = PopupMode.LargeNsUnit;
			UpdatePopupImages ();
			break;
		case PopupMode.LargeNsUnit:
			popupMode = PopupMode.NoUnit;
			UpdatePopupImages ();
			break;
		case PopupMode.NoUnit:
			popupMode = PopupMode.LargeUnit;
			SingletonAppMonoBehaviour<Common>.
			instance.TweenZoomOut (popupGo, null, null);
			break;
		}
	}
}
