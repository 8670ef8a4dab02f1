// NGUI stand-in: NGUIMath, widget bounds.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>Bounds, in root's space, of the active widgets in child and its children: each
	/// widget covers its relativeSize placed by its pivot and scaled by its transform. Zero when
	/// there are none.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
		if (widgets == null || widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);

		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget w in widgets)
		{
			Vector2 size = w.relativeSize;
			Vector2 offset = PivotOffset(w.pivot);
			float x0 = -offset.x * size.x;
			float y1 = offset.y * size.y;
			float[] xs = { x0, x0 + size.x };
			float[] ys = { y1 - size.y, y1 };
			foreach (float x in xs)
			{
				foreach (float y in ys)
				{
					Vector3 p = root.InverseTransformPoint(w.transform.TransformPoint(x, y, 0f));
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				}
			}
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}

	/// <summary>Where the pivot sits in the widget: x 0 left .. 1 right, y 0 top .. 1 bottom.</summary>
	static Vector2 PivotOffset(UIWidget.Pivot pivot)
	{
		float x = 0.5f;
		float y = 0.5f;
		switch (pivot)
		{
		case UIWidget.Pivot.TopLeft: x = 0f; y = 0f; break;
		case UIWidget.Pivot.Top: y = 0f; break;
		case UIWidget.Pivot.TopRight: x = 1f; y = 0f; break;
		case UIWidget.Pivot.Left: x = 0f; break;
		case UIWidget.Pivot.Right: x = 1f; break;
		case UIWidget.Pivot.BottomLeft: x = 0f; y = 1f; break;
		case UIWidget.Pivot.Bottom: y = 1f; break;
		case UIWidget.Pivot.BottomRight: x = 1f; y = 1f; break;
		}
		return new Vector2(x, y);
	}
}
