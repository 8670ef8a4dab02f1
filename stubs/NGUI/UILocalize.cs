// NGUI stand-in: UILocalize, sets the label on its object to the localized text of key when it starts.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;

	bool mStarted = false;

	void OnEnable()
	{
		if (mStarted) Localize();
	}

	void Start()
	{
		mStarted = true;
		Localize();
	}

	void Localize()
	{
		if (string.IsNullOrEmpty(key)) return;
		UILabel label = GetComponent<UILabel>();
		if (label != null) label.text = Localization.instance.Get(key);
	}
}
