/*
 * Detects horizontal or vertical swipes on this widget and relays other touch input. A release
 * more than 50 units from the press point fires LeftCallback or RightCallback; anything else is
 * forwarded as OnClick, OnPress or OnDrag to the objects that Common.instance.BackRaycastHits
 * reports behind this transform. Start records the screen orientation once, and together with
 * Landscape it decides the axis and the direction.
 */
using UnityEngine;
using System;

public class AssistDrag : MonoBehaviour
{
	public Action RightCallback;
	public Action LeftCallback;
	public Action OnClickCallback;

	/// <summary>
	/// Touch position saved on press and compared on release.
	/// </summary>
	Vector3 beforePos;

	bool landscape;
	public bool Landscape {
		get { return landscape; }
		set { landscape = value; }
	}

	public ScreenOrientation orien;

	void Start ()
	{
		orien = NativeUtils.GetOrientation ();
	}

	protected void OnClick ()
	{
		RaycastHit[] raycastHits = Common.instance.BackRaycastHits (UICamera.lastTouchPosition, this.transform, 1.0f);
		foreach (RaycastHit hit in raycastHits) {
			hit.transform.gameObject.SendMessage ("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}

	protected void OnPress (bool _pressed)
	{
		bool called = false;
		if (_pressed) {
			beforePos = UICamera.lastTouchPosition;
		} else {
			float def_pos_x = UICamera.lastTouchPosition.x - beforePos.x;
			// When not Landscape, the vertical axis is measured.
			if (!Landscape) {			
				def_pos_x = UICamera.lastTouchPosition.y - beforePos.y;
			}
			// Swipe threshold. For example, press at x=100 and release at x=30 gives -70, which is
			// below -50, so RightCallback fires, or LeftCallback under LandscapeRight when not
			// Landscape.
			float def = 50;
			if (def_pos_x < -def) {
				if (orien == ScreenOrientation.LandscapeRight && !landscape) {
					if (LeftCallback != null) {
						LeftCallback ();	
					}
				} else {
					if (RightCallback != null) {
						RightCallback ();
					}	
				}
				called = true;
			}
			if (def < def_pos_x) {
				if (orien == ScreenOrientation.LandscapeRight && !landscape) {
					if (RightCallback != null) {
						RightCallback ();	
					}
				} else {
					if (LeftCallback != null) {
						LeftCallback ();
					}
				}
				called = true;
			}
		}
		// A swipe consumes the release, so objects behind never get OnPress(false). The press
		// itself is always forwarded.
		if (called)
			return;

		RaycastHit[] raycastHits = Common.instance.BackRaycastHits (UICamera.lastTouchPosition, this.transform, 1.0f);
		foreach (RaycastHit hit in raycastHits) {
			hit.transform.gameObject.SendMessage ("OnPress", _pressed, SendMessageOptions.DontRequireReceiver);
		}

	}

	protected void OnDrag (Vector2 delta)
	{
		RaycastHit[] raycastHits = Common.instance.BackRaycastHits (UICamera.lastTouchPosition, this.transform, 1.0f);
		foreach (RaycastHit hit in raycastHits) {
			hit.transform.gameObject.SendMessage ("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		}
	}
}
