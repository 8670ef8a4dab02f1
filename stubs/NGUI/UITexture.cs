// NGUI stand-in: UITexture, shows a texture of its own.
using UnityEngine;

public class UITexture : UIWidget
{
	public Shader shader;

	Texture mTexture;

	/// <summary>The texture set on the widget, else its material's.</summary>
	public override Texture mainTexture
	{
		get { return mTexture != null ? mTexture : base.mainTexture; }
		set { mTexture = value; }
	}
}
