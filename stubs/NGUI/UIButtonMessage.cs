// NGUI stand-in: UIButtonMessage, on a click sends functionName to the target object.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	/// <summary>The receiver; the button's own object when not set.</summary>
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject go = target != null ? target : gameObject;
		go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
