/*
 * In the header, the popup goes 50 left of the touch when x is above -80 and 160 right of it
 * otherwise, and is kept no higher than y 147.5.
 */
using UnityEngine;

public class StatusPopupForHeader : StatusPopup {
	protected override void Reposition() {
		Vector3 pos = AppCamera.instance.TapWorldPosition();
		if (pos.x > -80f) {
			pos.x -= 50f;
		}
		else {
			pos.x += 160f;
		}
		pos.y = Mathf.Min(147.5f, pos.y);
		pos.z = popupGo.transform.position.z;
		popupGo.transform.position = pos;
	}
}
