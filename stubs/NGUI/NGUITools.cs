// NGUI stand-in: NGUITools, helpers.
using System.Text;
using UnityEngine;

public static class NGUITools
{
	/// <summary>Removes colour codes such as [ff0000] and [-].</summary>
	public static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text)) return text ?? "";
		StringBuilder sb = new StringBuilder(text.Length);
		int i = 0;
		while (i < text.Length)
		{
			char c = text[i];
			if (c == '[')
			{
				if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']')
				{
					i += 3;
					continue;
				}
				if (i + 7 < text.Length && text[i + 7] == ']' && IsHex(text, i + 1, 6))
				{
					i += 8;
					continue;
				}
			}
			sb.Append(c);
			i++;
		}
		return sb.ToString();
	}

	static bool IsHex(string text, int start, int count)
	{
		for (int i = start; i < start + count; ++i)
		{
			if (!System.Uri.IsHexDigit(text[i])) return false;
		}
		return true;
	}

	/// <summary>The component on the transform or its nearest parent, or null (never adds one).</summary>
	internal static T FindInParents<T>(Transform t) where T : Component
	{
		while (t != null)
		{
			T comp = Existing<T>(t.gameObject);
			if (comp != null) return comp;
			t = t.parent;
		}
		return null;
	}

	/// <summary>The component the object already has, or null (GetComponent on a built prefab
	/// object would add a blank one).</summary>
	internal static T Existing<T>(GameObject go) where T : Component
	{
		T[] comps = go.GetComponents<T>();
		return comps.Length > 0 ? comps[0] : null;
	}
}
