/*
 * On Start, loads the serialized asset into this object's UITexture, unless assetName is empty.
 */
using UnityEngine;

public class LazyLoadTexture : MonoBehaviour
{
	[SerializeField]
	private string assetName;

	private void Start()
	{
		if (assetName != string.Empty)
		{
			StartCoroutine(((IPageComponent)null).SetImageAsset(assetName, GetComponent<UITexture>()));
		}
	}
}
