/*
 * Shows a modal filled from a document. Each key under labels names a child whose UILabel receives
 * the value, with literal backslash-n turned into line breaks, and the image value sets the
 * texture. The modal zooms in over the overlay and takes HUD0's z depth. CancelButton zooms it out
 * and then destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class LotteryRateModal : MonoBehaviour, IPageComponent
{
	private Document document;

	public void Show(Document doc)
	{
		document = doc;
		foreach (KeyValuePair<string, string> pair in document.doc("labels").docHash())
		{
			transform.Find(pair.Key).GetComponent<UILabel>().text = pair.Value.Replace("\\n", "\n") ;
		}

		SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(this.SetTexture(document.s("image", string.Empty), transform.Find("Image/Texture").GetComponent<UITexture>()));

		// 演出開始
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomIn(gameObject, SingletonAppMonoBehaviour<Common>.instance.overlayGo);
		// ガシャボタンよりも手前に
		transform.position = Vector3.zero;
		var _pos = transform.position;
		_pos.z = SingletonAppMonoBehaviour<Common>.instance.transform.Find("HUD0").position.z;
		transform.position = _pos;
	}

	private void CancelButton()
	{
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomOut(gameObject, SingletonAppMonoBehaviour<Common>.instance.overlayGo, () =>
		{
			Destroy(this.gameObject);
		});
	}
}
