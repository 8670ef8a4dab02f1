// NGUI stand-in: UIScrollBar, keeps a 0..1 scroll value and reports changes.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	public enum Direction
	{
		Horizontal,
		Vertical,
	}

	public delegate void OnScrollBarUpdate(UIScrollBar sb);

	public UISprite background;
	public UISprite foreground;
	public Direction direction = Direction.Horizontal;
	/// <summary>Called whenever scrollValue changes.</summary>
	public OnScrollBarUpdate onScrollBarUpdate;

	float mScroll = 0f;

	public float scrollValue
	{
		get { return mScroll; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mScroll == val) return;
			mScroll = val;
			if (onScrollBarUpdate != null) onScrollBarUpdate(this);
		}
	}
}
