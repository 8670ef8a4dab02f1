// NGUI stand-in: UILabel, keeps its text and look; its size counts characters and lines.
using UnityEngine;

public class UILabel : UIWidget
{
	public UIFont font;
	/// <summary>Wrap width in pixels (0 = no wrapping).</summary>
	public int lineWidth = 0;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = new Vector2(1f, 1f);

	string mText = "";

	public string text
	{
		get { return mText; }
		set { if (value != null) mText = value; }
	}

	/// <summary>(longest line in characters, number of lines), with lines wrapped at lineWidth
	/// taking one character as wide as the label's scale (its font size).</summary>
	public override Vector2 relativeSize
	{
		get
		{
			string plain = NGUITools.StripSymbols(mText);
			if (plain.Length == 0) return new Vector2(0f, 0f);
			int perLine = 0;
			float charWidth = transform.localScale.x;
			if (lineWidth > 0 && charWidth > 0f) perLine = Mathf.Max(1, Mathf.FloorToInt(lineWidth / charWidth));

			int lines = 0;
			int widest = 0;
			foreach (string line in plain.Replace("\r", "").Split('\n'))
			{
				int len = line.Length;
				if (perLine > 0 && len > perLine)
				{
					lines += (len + perLine - 1) / perLine;
					len = perLine;
				}
				else
				{
					lines++;
				}
				widest = Mathf.Max(widest, len);
			}
			return new Vector2(widest, lines);
		}
	}
}
