/*
 * Builds child widgets from JSON text whose "parts" array lists elements, each with a type, an
 * "x,y,z" position, rotation, scale and content. Start and every set of text reparse: old children
 * are destroyed, the element list is rebuilt and a parse counter is raised, then each element gets
 * its own child. Text becomes a label, Image and URLImage become textures that coroutines fill
 * later, and SsSprite loads an asset bundle and instantiates a prefab. Those coroutines finish
 * after a delay, so they check that their target or parse is still current.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIRichLabel : MonoBehaviour {
	public enum ElementType
	{
		None,
		Text,
		Image,
		URLImage,
		SsSprite,
		Swf,
	};
	/// <summary>
	/// One parsed part: type and vectors are read as strings, while content is kept as raw JSON
	/// text for the Init methods to read again.
	/// </summary>
	class Element
	{
		public	Vector3		pos;
		public	Vector3		rot;
		public	Vector3		scale;
		public ElementType	type;
		public string		content;

		public Element(Document part)
		{
			// Enum.Parse throws when the string is not an ElementType name, which aborts the whole
			// Parse.
			type = (ElementType)System.Enum.Parse (typeof(ElementType), part.s ("type", ""));
			pos = getVec3 (part.s ("pos", ""));
			rot = getVec3 (part.s ("rot", ""));
			scale = getVec3 (part.s ("scale", ""));
			content = part.j ("content").ToString ();
		}

		/// <summary>
		/// Expects "x,y,z", so "10,-5,0" gives (10,-5,0); fewer than three fields or non-numeric
		/// text throws, and float.Parse follows the current culture.
		/// </summary>
		private static Vector3 getVec3 (string s)
		{
			string[] p = s.Split (',');
			return new Vector3 (float.Parse (p [0]), float.Parse (p [1]), float.Parse (p [2]));
		}
	};

	[Multiline(10)] public string mText = string.Empty;
	List<Element> elms = new List<Element>();
	/// <summary>
	/// Captured by sprite coroutines to tell whether the text was reparsed while they waited.
	/// </summary>
	int parseCount = 0;


	public string text{
		set{
			mText = value;
			Parse (mText);
			foreach( Element e in elms )
				InitElement( e );
		}
		get{
			return mText;
		}
	}
	
	void Start ()
	{
		Parse (mText);
		foreach( Element e in elms )
			InitElement( e );
	}

	void Parse (string jsonText)
	{
		// remove line feed/ space
		jsonText = jsonText.Replace ("\r\n", string.Empty).Replace ("\n", string.Empty).Replace (" ", string.Empty);

		// remove all children
		foreach( Transform t in transform )
			GameObject.Destroy( t.gameObject );
		elms.Clear ();
		parseCount++;

		Document doc = new Document( jsonText );
		List<Document> parts = doc.docs( "parts" );
		foreach( Document part in parts )
		{
			Element e = new Element( part );
			elms.Add( e );
		}

	}

	// -------------------------------------
	// UIRichLabel
	// -------------------------------------
	void InitElement (Element e)
	{
		// The coroutine builds the sprite itself; SsSprite falls to the default case, so the child
		// created below stays empty.
		if(e.type == ElementType.SsSprite)
		{
			StartCoroutine(InitSprite(e));
		}

		GameObject go = new GameObject ();
		go.transform.parent = transform;

		switch (e.type) {
		case ElementType.Text:
			InitLabel( go, e );
			break;
		case ElementType.Image:
			InitImage( go, e );
			break;
		case ElementType.URLImage:
			InitURLImage( go, e );
			break;
		case ElementType.Swf:
		default:
			break;
		}
		SetTransform (go, e);
	}

	IEnumerator InitSprite (Element e)
	{
		string _name = new JSONObject (e.content) ["name"].str;
		string _res = new JSONObject (e.content) ["res"].str;
		// If text is set again during loading, parseCount moves on and this stale sprite is
		// dropped.
		int _count = parseCount;

		SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName (_name);
		while (!SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone (_name)) {
			// Polls every 0.1 s until the bundle request reports done.
			yield return new WaitForSeconds (0.1f);
		}

		if (_count != parseCount)
			yield break;

		GameObject _prefab = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<GameObject> (_name, _res);
		GameObject go = (GameObject)SingletonAppMonoBehaviour < Common>.instance.InstantiateByRatio(_prefab);
		go.transform.parent = transform;
		go.SetActive (true);
		go.transform.localPosition = e.pos;
		go.transform.eulerAngles = e.rot;
		go.transform.localScale = e.scale;

		SetTransform( go, e );
	}

	void InitLabel (GameObject go, Element e)
	{
		UILabel label = go.AddComponent<UILabel> ();
		// Takes the first UIFont among all loaded objects, assets included; with none loaded,
		// index 0 throws.
		UIFont[] uifonts = Resources.FindObjectsOfTypeAll<UIFont> ();

		label.font = uifonts [0];
		// content is a JSON string value, and .str yields its text.
		label.text = new JSONObject (e.content).str;
		label.pivot = UIWidget.Pivot.TopLeft;
		label.color = Color.black;

		go.name = new JSONObject (e.content).str;
	}

	void InitImage (GameObject go, Element e)
	{
		UITexture u = go.AddComponent<UITexture> ();
		u.shader = Shader.Find ("Unlit/Transparent Colored");
		u.pivot = UIWidget.Pivot.TopLeft;
		// content names an asset bundle, and the texture is assigned once the bundle has loaded.
		StartCoroutine (SetImage (u, new JSONObject (e.content).str));

		go.name = new JSONObject (e.content).str;
	}

	void InitURLImage (GameObject go, Element e)
	{
		UITexture u = go.AddComponent<UITexture> ();
		u.shader = Shader.Find ("Unlit/Transparent Colored");
		u.pivot = UIWidget.Pivot.TopLeft;
		StartCoroutine (SetURLImage (u, new JSONObject (e.content).str));
	
		go.name = new JSONObject (e.content).str;
	}

	void SetTransform (GameObject go, Element e)
	{
		go.transform.localPosition = e.pos;
		go.transform.eulerAngles = e.rot;
		go.transform.localScale = e.scale;
	}

	// -------------------------------------
	// UIRichLabel
	// -------------------------------------
	IEnumerator SetImage( UITexture u, string path )
	{
		// An empty path skips loading and leaves the texture unset.
		if( path != string.Empty )
		{
			SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName (path);
			while (!SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone (path))
			{
				yield return new WaitForSeconds (0.1f);
			}

			// A reparse may have destroyed the widget while this waited, and Unity's null check
			// catches that.
			if( u != null )
				u.mainTexture = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture> (path, string.Empty);
		}
	}

	IEnumerator SetURLImage( UITexture u, string url )
	{
		WWW www = new WWW (url);
		// Yielding the WWW resumes the coroutine once the download ends.
		yield return www;
		if( u != null )
			u.mainTexture = www.textureNonReadable;
	}
} // end - UIRichLabel
