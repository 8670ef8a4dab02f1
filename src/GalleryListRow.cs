/*
 * Loads a gallery image for one row only while the row is on screen. Update hides the texture when
 * the row is outside the screen margin. When the row is visible and either noImage is set or the
 * gallery's stage-image setting has changed, Update starts ShowGalleryPiece, which picks an asset
 * name and loads it through the gallery.
 */
using System.Collections;
using UnityEngine;

public class GalleryListRow : MonoBehaviour
{
	public UITexture texture;
	public GalleryParts gallery;
	public Document document;
	private bool noImage = true;
	private bool withStageImage;
	public bool loading;

	private void Update()
	{
		if (SingletonAppMonoBehaviour<AppCamera>.instance.IsInsideScreen(base.transform, 2f))
		{
			this.texture.gameObject.SetActive(true);
			if (this.noImage || this.withStageImage != this.gallery.withStageImage)
			{
				this.noImage = true;
				this.withStageImage = this.gallery.withStageImage;
				base.StartCoroutine("ShowGalleryPiece");
			}
		}
		else
		{
			this.texture.gameObject.SetActive(false);
		}
	}

	private IEnumerator ShowGalleryPiece()
	{
		string _assetName;
		// Units use the _ns_ name unless stage images are on; monsters always use the _ns_ name.
		if (this.gallery.TargetIsUnit)
		{
			_assetName = "unit/unit_large_ns_" + this.document.s("id", string.Empty);
			if (this.withStageImage)
			{
				_assetName = "unit/unit_large_" + this.document.s("id", string.Empty);
			}
		}
		else
		{
			_assetName = "monster/monster_large_ns_" + this.document.s("id", string.Empty);
		}
		// loading is true only while the gallery's LoadImage coroutine runs.
		this.loading = true;
		yield return base.StartCoroutine(this.gallery.LoadImage(_assetName, string.Empty, this.texture));
		this.loading = false;
		yield break;
	}
}
