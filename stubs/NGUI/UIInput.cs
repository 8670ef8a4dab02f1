// NGUI stand-in: UIInput, a text field (typing is not simulated; code sets the text).
using UnityEngine;

public class UIInput : MonoBehaviour
{
	/// <summary>Most characters the text may hold (0 = no limit).</summary>
	public int maxChars = 0;
	[SerializeField]
	string mDefaultText = "";

	/// <summary>Shown while the field is empty.</summary>
	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			if (label != null && label.text == mDefaultText) label.text = value;
			mDefaultText = value;
		}
	}
	/// <summary>The label that shows the text.</summary>
	public UILabel label;

	string mText = "";

	public string text
	{
		get { return mText; }
		set
		{
			string val = value ?? "";
			if (maxChars > 0 && val.Length > maxChars) val = val.Substring(0, maxChars);
			mText = val;
			if (label != null) label.text = val.Length > 0 ? val : mDefaultText;
		}
	}
}
