/*
 * Describes downloadable assets and turns loaded asset bundles into name-to-object dictionaries.
 * Asset holds a name, type, version and preload/advance flags, filled by constructors or from a
 * JSON object. nameReal swaps in 240 folders for unit and monster types when AssetResources
 * reports a high-density screen. AssetResourceInitializer has one method per bundle kind, each
 * building its dictionary from the bundle's contents with its own rules for naming keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class Asset {
	public Asset(string _name, string _type) {
		name = _name;
		type = _type;
	}

	public Asset(string _name, string _type, double _version, bool _preload = false, bool _advance = false) {
		name = _name;
		type = _type;
		version = _version;
		preload = _preload;
		advance = _advance;
	}

	/// <summary>
	/// Reads only the name, type, version, advance and preload keys and ignores the rest. A missing
	/// key leaves its default: null, 0 or false.
	/// </summary>
	public Asset(JSONObject json) {
		for (int i=0; i<json.Count; i++) {
			switch (json.keys[i].ToString()) {
				case "name":
					name = json.list[i].str;
					break;

				case "type":
					type = json.list[i].str;
					break;

				case "version":
					version = (double) json.list[i].n;
					break;

				case "advance":
					advance = json.list[i].b;
					break;

				case "preload":
					preload = json.list[i].b;
					break;
			} // switch
		} // for
	}

	public string name { get; set; }
	public string type { get; set; }
	public double version { get; set; }
	public bool preload { get; set; }
	public bool advance { get; set; }

	/// <summary>
	/// For example, name "unit/a" with type "unit_list" becomes "unit_240/a" on high density. Other
	/// types, or normal density, return the name unchanged.
	/// </summary>
	public string nameReal {
		get {
			var ret = name;
			if (SingletonAppMonoBehaviour<AssetResources>.instance.shouldHdpi) {
				string[] arr = {"unit_list", "unit_large"};
				if (0 <= Array.IndexOf<string>(arr, type)) {
					ret = ret.Replace("unit/", "unit_240/");
					return ret;
				}
				
				arr = new string[] {"monster_list", "monster_large_ns"};
				if (0 <= Array.IndexOf<string>(arr, type)) {
					ret = ret.Replace("monster/", "monster_240/");
					return ret;
				}
			}
			return ret;
		}
	}
}

public static class AssetResourceInitializer {

	public static Dictionary<string, Object> InitPieceAssetBundle(AssetBundle _assetBundle) {
		int i = 0;
		var dict = new Dictionary<string, Object>();
		Object[] assetList = _assetBundle.LoadAll();
		foreach (Object asset in assetList) {
			// SpriteStudio root prefabs keep their own name as the key. Every other asset gets a
			// running index suffix, so two textures named "x" become "x_0" and "x_1". The index
			// counts only suffixed assets.
			if (asset is GameObject && (asset as GameObject).GetComponent<Script_SpriteStudio_PartsRoot>() != null) {
				dict.Add(asset.name, asset);
			} else {
				dict.Add(asset.name + "_" + i++, asset);
			}
		}
		return dict;
	}

	public static Dictionary<string, Object> InitEffectAssetBundle(AssetBundle _assetBundle, string _name) {
		var dict = new Dictionary<string, Object>();
		// For each child of the Root prefab, this ensures an IcoParticles component, sets its
		// source to the text asset named like the child and sets its material to the same-named
		// texture. Textures are keyed by name and the root as "main".
		if (_name.StartsWith("effect_pd")) {
			var root = (GameObject) _assetBundle.Load("Root");
			foreach (Transform child in root.transform) {
				var particle = child.gameObject.GetComponent<IcoParticles>();
				if (particle == null) particle = child.gameObject.AddComponent<IcoParticles>();
				var source = (TextAsset) _assetBundle.Load(child.gameObject.name, typeof(TextAsset));
				particle.source = source;
				var texture = (Texture) _assetBundle.Load(child.gameObject.name, typeof(Texture));
				particle.GetComponent<Renderer>().material.mainTexture = texture;
				dict.Add(texture.name, texture);
			}
			dict.Add("main", root);
		}
		else if (_name.StartsWith("effect_ss")) {
			int i = 0;
			Object[] assetList = _assetBundle.LoadAll();
			foreach (Object asset in assetList) {
				if (asset is GameObject && (asset as GameObject).GetComponent<Script_SpriteStudio_PartsRoot>() != null) {
					dict.Add(asset.name, asset);
				} else {
					dict.Add(asset.name + "_" + i++, asset);
				}
			}
		} else {
			dict.Add("main", _assetBundle.mainAsset);
		}
		return dict;
	}

	public static Dictionary<string, Object> InitStoryAssetBundle(AssetBundle _assetBundle) {
		var dict = new Dictionary<string, Object>();
		Object[] assetList = _assetBundle.LoadAll();
		foreach (Object asset in assetList) {
			string name = asset.name;
			// An asset with an empty name is keyed "mainTexture".
			if( name == string.Empty ) name = "mainTexture";
			dict.Add(name, asset);
		}
		return dict;
	}

	public static Dictionary<string, Object> InitBackgroundAssetBundle(AssetBundle _assetBundle) {
		var dict = new Dictionary<string, Object>();
		Object[] assetList = _assetBundle.LoadAll();
		foreach (Object asset in assetList) {
			// Keys are raw asset names with no suffix, so names within the bundle must be distinct
			// for Add to succeed.
			dict.Add(asset.name, asset);
		}
		return dict;
	}
}
