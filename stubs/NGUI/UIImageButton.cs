// NGUI stand-in: UIImageButton, a button whose sprite and label colours follow its enabled state.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	// Label colours (text and outline) of the labels under the button, by state.
	public Color normalColor = new Color(0x46 / 255f, 0x38 / 255f, 0x2f / 255f, 1f);
	public Color disableColor = new Color(0x46 / 255f, 0x38 / 255f, 0x2f / 255f, 1f);
	public Color normalOutlineColor = new Color(0x71 / 255f, 0x6f / 255f, 0x68 / 255f, 1f);
	public Color disableOutlineColor = new Color(0x71 / 255f, 0x6f / 255f, 0x68 / 255f, 1f);

	bool mEnabled = true;

	/// <summary>Follows the button's collider (touches reach it only while enabled); without a
	/// collider the state is kept here.</summary>
	public bool isEnabled
	{
		get
		{
			Collider col = collider;
			return col != null ? col.enabled : mEnabled;
		}
		set
		{
			Collider col = collider;
			if (col != null) col.enabled = value;
			mEnabled = value;
			UpdateImage();
			UpdateTargetLabelColor();
		}
	}

	void Awake()
	{
		if (target == null) target = GetComponentInChildren<UISprite>();
	}

	/// <summary>Shows the sprite and label colours of the current state again.</summary>
	public void OnEnable()
	{
		UpdateImage();
		UpdateTargetLabelColor();
	}

	void UpdateImage()
	{
		if (target == null) return;
		string name = isEnabled ? normalSprite : disabledSprite;
		if (!string.IsNullOrEmpty(name)) target.spriteName = name;
	}

	public void UpdateTargetLabelColor()
	{
		bool on = isEnabled;
		foreach (UILabel label in GetComponentsInChildren<UILabel>(true))
		{
			label.color = on ? normalColor : disableColor;
			label.effectColor = on ? normalOutlineColor : disableOutlineColor;
		}
	}

	public void UpdateTargetLabelText(string text)
	{
		foreach (UILabel label in GetComponentsInChildren<UILabel>(true))
		{
			label.text = text;
		}
	}
}
