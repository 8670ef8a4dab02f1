// NGUI stand-in: UIPanel, holds the alpha and clipping of the widgets under it.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	/// <summary>Clip window in the panel's space: (center x, center y, width, height).</summary>
	public Vector4 clipRange = new Vector4(0f, 0f, 0f, 0f);
	public Vector2 clipSoftness = new Vector2(40f, 40f);

	float mAlpha = 1f;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public void MarkMaterialAsChanged(Material mat, bool sort)
	{
	}
}
