// uniSWF stand-in: pumpkin.swf, the loader that keeps the swf asset bundles, and the texture cache.
using System.Collections.Generic;
using UnityEngine;
using pumpkin.events;

namespace pumpkin.swf
{
	public class ResourceLoader
	{
	}

	public class BuiltinResourceLoader : ResourceLoader
	{
		public List<AssetBundle> bundles = new List<AssetBundle>();

		public void addAssetBundle(AssetBundle _bundle)
		{
			bundles.Add(_bundle);
		}

		// No swf data is read from the bundles here, so none is cached to drop.
		public void unloadSWF(string _swfName)
		{
		}
	}

	public class MovieClipPlayer
	{
		public delegate void FrameCallback(CEvent e);

		public static ResourceLoader rootResourceLoader = new BuiltinResourceLoader();

		// No swf data is cached here to drop.
		public static void unloadSwf(string _swfName)
		{
		}
	}

	public class TextureManager
	{
		public static TextureManager instance = new TextureManager();

		public Dictionary<string, Material> materials = new Dictionary<string, Material>();
		public Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
	}
}
