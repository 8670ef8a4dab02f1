// NGUI stand-in: UICheckbox, a toggle that reports its state on change.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	public OnStateChange onStateChange;
	/// <summary>Receives functionName(bool); the checkbox's own object when not set.</summary>
	public GameObject eventReceiver;
	public string functionName;

	bool mChecked = false;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (mChecked == value) return;
			mChecked = value;
			if (onStateChange != null) onStateChange(value);
			if (!string.IsNullOrEmpty(functionName))
			{
				GameObject go = eventReceiver != null ? eventReceiver : gameObject;
				go.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}
}
