// NGUI stand-in: UITable, lays its active children out in columns, each cell as large as its widgets.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	/// <summary>Cells per row (0 = all in one row).</summary>
	public int columns = 0;
	/// <summary>Reposition on the next Update.</summary>
	public bool repositionNow = false;

	/// <summary>The active children, ordered by name.</summary>
	public List<Transform> children
	{
		get
		{
			List<Transform> list = new List<Transform>();
			for (int i = 0; i < transform.childCount; ++i)
			{
				Transform t = transform.GetChild(i);
				if (t.gameObject.activeSelf) list.Add(t);
			}
			list.Sort((a, b) => string.CompareOrdinal(a.gameObject.name, b.gameObject.name));
			return list;
		}
	}

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// <summary>Rows run downward and columns rightward; each column is as wide and each row as
	/// tall as its largest cell, and a cell's bounds start at its slot's top-left corner.</summary>
	public void Reposition()
	{
		List<Transform> list = children;
		int cols = columns > 0 ? columns : Mathf.Max(1, list.Count);
		int rows = (list.Count + cols - 1) / cols;
		Bounds[] bounds = new Bounds[list.Count];
		float[] widths = new float[cols];
		float[] heights = new float[rows];

		for (int i = 0; i < list.Count; ++i)
		{
			bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i], list[i]);
			widths[i % cols] = Mathf.Max(widths[i % cols], bounds[i].size.x);
			heights[i / cols] = Mathf.Max(heights[i / cols], bounds[i].size.y);
		}

		float y = 0f;
		for (int r = 0; r < rows; ++r)
		{
			float x = 0f;
			for (int c = 0; c < cols; ++c)
			{
				int i = r * cols + c;
				if (i >= list.Count) break;
				list[i].localPosition = new Vector3(x - bounds[i].min.x, y - bounds[i].max.y, list[i].localPosition.z);
				x += widths[c];
			}
			y -= heights[r];
		}
	}
}
