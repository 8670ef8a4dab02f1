// NGUI stand-in: UIWidget, base of labels, sprites and textures; keeps what they would draw.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public Color color = Color.white;
	public int depth = 0;
	public Pivot pivot = Pivot.Center;

	Material mMat;
	UIPanel mPanel;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public virtual Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	public virtual Texture mainTexture
	{
		get
		{
			Material mat = material;
			return mat != null ? mat.mainTexture : null;
		}
		set
		{
			Material mat = material;
			if (mat != null) mat.mainTexture = value;
		}
	}

	/// <summary>The UIPanel on this object or the nearest parent; with none, one is added to the
	/// topmost parent, as the library does for a widget outside any panel.</summary>
	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(transform);
			if (mPanel == null && transform.parent != null) mPanel = transform.root.gameObject.AddComponent<UIPanel>();
			return mPanel;
		}
		set { mPanel = value; }
	}

	/// <summary>Size before the transform's scale: 1x1 for sprites and textures.</summary>
	public virtual Vector2 relativeSize
	{
		get { return new Vector2(1f, 1f); }
	}

	public void MarkAsChangedLite()
	{
	}
}
