// NGUI stand-in: UISprite, names a sprite of an atlas.
using UnityEngine;

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;

	float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	/// <summary>The atlas's material while there is an atlas.</summary>
	public override Material material
	{
		get { return atlas != null ? atlas.spriteMaterial : base.material; }
		set { base.material = value; }
	}
}
