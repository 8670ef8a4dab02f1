// NGUI stand-in: UIAtlas, a sprite sheet: the sprites it knows and their material.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name;
	}

	/// <summary>Sprites the atlas holds (empty here: no art is loaded).</summary>
	public List<Sprite> spriteList = new List<Sprite>();

	Material mMaterial;
	UIAtlas mReplacement;

	/// <summary>When set, this atlas hands everything on to the replacement.</summary>
	public UIAtlas replacement
	{
		get { return mReplacement; }
		set { mReplacement = value != this ? value : null; }
	}

	public Material spriteMaterial
	{
		get { return mReplacement != null ? mReplacement.spriteMaterial : mMaterial; }
		set
		{
			if (mReplacement != null) mReplacement.spriteMaterial = value;
			else mMaterial = value;
		}
	}

	/// <summary>The sprite of that name, or null when the atlas has none.</summary>
	public Sprite GetSprite(string name)
	{
		if (mReplacement != null) return mReplacement.GetSprite(name);
		if (string.IsNullOrEmpty(name)) return null;
		foreach (Sprite s in spriteList)
		{
			if (s != null && s.name == name) return s;
		}
		return null;
	}
}
