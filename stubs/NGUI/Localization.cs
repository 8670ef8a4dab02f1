// NGUI stand-in: Localization, texts by key from Resources/Localization/<language> ("key = value" lines).
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization mInstance;

	/// <summary>The first Localization created, or one made on first use.</summary>
	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new GameObject("Localization").AddComponent<Localization>();
			}
			return mInstance;
		}
	}

	/// <summary>Language used while no "Language" preference is saved.</summary>
	public string startingLanguage = "Japanese";

	string mLanguage;
	Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	/// <summary>The language the texts come from; setting it loads that language and saves it as
	/// the "Language" preference.</summary>
	public string currentLanguage
	{
		get
		{
			if (mLanguage == null) Load(PlayerPrefs.GetString("Language", startingLanguage));
			return mLanguage;
		}
		set
		{
			if (mLanguage == value) return;
			Load(value);
			PlayerPrefs.SetString("Language", value);
		}
	}

	void Awake()
	{
		if (mInstance == null) mInstance = this;
	}

	void OnDestroy()
	{
		if (mInstance == this) mInstance = null;
	}

	void Load(string language)
	{
		mLanguage = language ?? "";
		mDictionary.Clear();
		TextAsset asset = Resources.Load("Localization/" + mLanguage, typeof(TextAsset)) as TextAsset;
		if (asset == null || asset.text == null) return;
		foreach (string raw in asset.text.Split('\n'))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq <= 0) continue;
			mDictionary[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}

	/// <summary>The text for key in the current language, or the key itself when there is none.</summary>
	public string Get(string key)
	{
		if (mLanguage == null) Load(PlayerPrefs.GetString("Language", startingLanguage));
		string val;
		if (key != null && mDictionary.TryGetValue(key, out val)) return val;
		return key;
	}

	public static string Localize(string key)
	{
		return instance.Get(key);
	}
}
