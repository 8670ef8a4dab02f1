/*
 * Routes NGUI touch input for this camera's object. Awake registers the object as UICamera's
 * generic event handler and fall-through target, so OnPress and OnDrag receive touches not caught
 * elsewhere. A press, or a drag spaced more than TOUCH_EVENT_INTERVAL seconds after the last
 * stamp, records lastTouched and can spawn a tap effect at the touch's world position. Both
 * handlers then forward the event to sendMessageTarget by SendMessage. Helpers convert transforms
 * to viewport coordinates for on-screen tests.
 */
using UnityEngine;

public class AppCamera : SingletonAppMonoBehaviour<AppCamera> {

	private const float INSIDE_SCREEN_OFFSET = 0.5f;
	private const float TOUCH_EVENT_INTERVAL = 0.01f;

	private float _nearClipPlane;
	private Camera camera_;
	private UICamera uiCamera_;
	private float lastTouched;
	public GameObject sendMessageTarget;
	public bool showTapEffect = true;

	public Camera camera {
		get {
			if (camera_ == null) camera_ = gameObject.GetComponent<Camera>();
			return camera_;
		}
	}

	public UICamera uiCamera {
		get {
			if (uiCamera_ == null) uiCamera_ = gameObject.GetComponent<UICamera>();
			return uiCamera_;
		}
	}

	public float RealtimeSinceLastTouched {
		get {
			return Time.realtimeSinceStartup - lastTouched;
		}
	}

	protected override void Awake() {
		base.Awake();
		UICamera.genericEventHandler = gameObject;
		UICamera.fallThrough = gameObject;
		// Cached so TapEvent can place effects 5 units beyond the near clip plane, in front of the
		// scene.
		_nearClipPlane = camera.nearClipPlane;
	}

	public Vector3 ScreenPoint(Transform _transform) {
		return camera.WorldToViewportPoint(_transform.position);
	}

	public Vector3 TapWorldPosition() {
		return camera.ScreenToWorldPoint((Vector3) UICamera.currentTouch.pos);
	}

	/// <summary>
	/// An _offset of -1 selects INSIDE_SCREEN_OFFSET. Viewport coordinates run 0..1, so the default
	/// 0.5 accepts points up to half a screen past each edge: x = -0.4 passes and x = 1.6 fails.
	/// </summary>
	public bool IsInsideScreen(Transform _transform, float _offset = -1) {
		if (_offset == -1) _offset = INSIDE_SCREEN_OFFSET;
		Vector3 v = ScreenPoint(_transform);
		return (v.x >= 0 - _offset && v.x <= 1 + _offset) && (v.y >= 0 - _offset && v.y <= 1 + _offset);
	}

	private void TapEvent(bool _dragged) {
		// Stamped before the showTapEffect check, so RealtimeSinceLastTouched and the drag
		// throttle still work with effects turned off.
		lastTouched = Time.realtimeSinceStartup;
		if (!showTapEffect) return;
		Vector3 position = TapWorldPosition();
		SingletonAppMonoBehaviour<Common>.instance.TapEffect(new Vector3(position.x, position.y, _nearClipPlane + 5f), _dragged);
	}

	private void OnPress(bool _pressed) {
		if (_pressed) TapEvent(false);
		// Sent on both press and release. With DontRequireReceiver, the target need not define
		// OnAppCameraTap.
		if (sendMessageTarget != null) sendMessageTarget.SendMessage("OnAppCameraTap", _pressed, SendMessageOptions.DontRequireReceiver);
	}

	private void OnDrag() {
		// A drag spawns an effect only when more than 0.01 s of real time has passed since the
		// last stamp. Forwarding below still happens on every drag.
		if (Time.realtimeSinceStartup - lastTouched > TOUCH_EVENT_INTERVAL) TapEvent(true);
		if (sendMessageTarget != null) sendMessageTarget.SendMessage("OnAppCameraDrag", SendMessageOptions.DontRequireReceiver);
	}
}
