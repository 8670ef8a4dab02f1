// NGUI stand-in: UISlider, keeps a 0..1 value and reports changes.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);

	public OnValueChange onValueChange;

	float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			mValue = val;
			if (onValueChange != null) onValueChange(val);
		}
	}
}
