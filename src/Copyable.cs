/*
 * Copies this object's label text to the clipboard after a long press. Pressing starts a
 * 1.5-second wait and releasing cancels it. The copy runs only if the touch is still held and has
 * not moved.
 */
using UnityEngine;
using System.Collections;

public class Copyable : MonoBehaviour {

	public bool pressed = false;
	public Vector3 pressMousePosition;
	public UILabel label;
	public bool checkMessageSetting;

	// Use this for initialization
	public void Start () {
		label = GetComponent<UILabel>();
	}

	private void OnPress(bool _pressed) {
		if (_pressed) {
			pressed = true;
			pressMousePosition = UICamera.lastTouchPosition;
			// Started by name so that StopCoroutine with the same string can cancel it on release.
			StartCoroutine("WaitForLongPress");
		} else {
			pressed = false;
			StopCoroutine("WaitForLongPress");
		}
	}

	private bool MouseMoved() {
		// A shift of 10 or more on either axis counts as moved. For example, dx 4 and dy 12
		// cancels the copy.
		if (10.0f <= Mathf.Abs(pressMousePosition.x - UICamera.lastTouchPosition.x)) {
			return true;
		}
		if (10.0f <= Mathf.Abs(pressMousePosition.y - UICamera.lastTouchPosition.y)) {
			return true;
		}
		return false;
	}

	private IEnumerator WaitForLongPress() {
		// When checkMessageSetting is set, a disabled messageCopy setting ends the wait before it
		// starts.
		if (checkMessageSetting && !Common.instance.message.messageCopy) {
			yield break;
		}
		yield return new WaitForSeconds(1.5f);
		if (pressed) {
			if (MouseMoved()) {
				yield break;
			}
			LongPress();
		}
	}

	private void LongPress() {
		// Empty text copies nothing and shows no modal.
		if (0 < label.text.Length) {
			NativeUtils.CopyToClipboard(label.text);
			Common.instance.modal.ShowOkModal(Localization.instance.Get("C_COMMON_TITLE_COPIED"), label.text, null);
		}
	}
}
