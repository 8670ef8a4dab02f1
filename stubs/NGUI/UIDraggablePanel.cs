// NGUI stand-in: UIDraggablePanel, a clipped panel whose contents are scrolled by moving its transform.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	/// <summary>Axes the panel may move along (0 = fixed).</summary>
	public Vector3 scale = new Vector3(1f, 1f, 0f);
	public bool alwaysDisableDrag = false;
	public UIScrollBar verticalScrollBar;

	UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	/// <summary>Moves the clip window opposite to a move of the transform, so it stays in place on screen.</summary>
	internal void ShiftClip(Vector3 moved)
	{
		UIPanel p = panel;
		if (p == null) return;
		Vector4 cr = p.clipRange;
		cr.x -= moved.x;
		cr.y -= moved.y;
		p.clipRange = cr;
	}

	public void DisableSpring()
	{
		SpringPanel sp = NGUITools.Existing<SpringPanel>(gameObject);
		if (sp != null) sp.enabled = false;
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition = transform.localPosition + relative;
		ShiftClip(relative);
	}

	public void MoveAbsolute(Vector3 absolute)
	{
		Vector3 a = transform.InverseTransformPoint(absolute);
		Vector3 b = transform.InverseTransformPoint(Vector3.zero);
		MoveRelative(a - b);
	}

	/// <summary>Scrolls to the top-left of the contents.</summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, true);
	}

	/// <summary>Scrolls so the clip window sits at x (0 left .. 1 right) and y (0 top .. 1 bottom) of
	/// the contents; contents smaller than the window keep their top-left at its top-left.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		DisableSpring();
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
		if (b.size == Vector3.zero) return; // no contents to align with
		Vector4 cr = p.clipRange;
		float hx = cr.z * 0.5f;
		float hy = cr.w * 0.5f;
		float left = b.min.x + hx;
		float right = b.max.x - hx;
		float top = b.max.y - hy;
		float bottom = b.min.y + hy;
		float cx = right < left ? left : left + (right - left) * x;
		float cy = bottom > top ? top : top + (bottom - top) * y;

		Vector3 move = new Vector3(scale.x != 0f ? cr.x - cx : 0f, scale.y != 0f ? cr.y - cy : 0f, 0f);
		MoveRelative(move);
		if (updateScrollbars) UpdateScrollbars(false);
	}

	/// <summary>Sets the vertical scroll bar from how far the clip window is below the top of the contents.</summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (verticalScrollBar == null) return;
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
		Vector4 cr = p.clipRange;
		float overflow = b.size.y - cr.w;
		float value = 0f;
		if (overflow > 0f) value = Mathf.Clamp01((b.max.y - (cr.y + cr.w * 0.5f)) / overflow);
		verticalScrollBar.scrollValue = value;
	}
}
