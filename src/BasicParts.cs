/*
 * Builds a page part's child widgets from its option document under tempTr, can skip the build
 * based on a cached value, and can set clipping on the part's UIPanel. OnLoadOption and
 * OnRequireDocumentUpdated both clear and then rebuild. RemoveContents destroys tempTr's children
 * and resets the widget map and the extra fade-in panel list. UpdateContents then refills them
 * through the static CreateWidgets. FadeInPanels merges the base fadeInPanels with the
 * image-button panels collected during building. Clearing must come before each build because
 * CreateWidgets fills widgets with Dictionary.Add, which throws on a key already present.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BasicParts : PagePartsBase, IPageComponent
{
	/// <summary>
	/// Parent of every generated widget; RemoveContents destroys all of its children, including
	/// anything else placed under it.
	/// </summary>
	public Transform tempTr;

	/// <summary>
	/// Holds label, sprite, 9s_sprite and texture entries by key; ss, imageButton and parts entries
	/// are not added here.
	/// </summary>
	public Dictionary<string, UIWidget> widgets = new Dictionary<string, UIWidget>();
	/// <summary>
	/// Receives the UIPanel of each image button that CreateWidgets builds.
	/// </summary>
	public List<UIPanel> additionalFadeInPanels = new List<UIPanel>();

	public override void OnLoadOption()
	{
		// Unity's Destroy is deferred to the end of the frame, so old and new children briefly
		// coexist under tempTr.
		RemoveContents();
		UpdateContents();
	}

	public void RemoveContents()
	{
		foreach (Transform tr in tempTr)
		{
			Destroy(tr.gameObject);
		}

		// Fresh instances rather than Clear, so a reference taken earlier keeps its old entries.
		widgets = new Dictionary<string, UIWidget>();
		additionalFadeInPanels = new List<UIPanel>();
	}

	public override List<UIPanel> FadeInPanels()
	{
		// A new list on every call, with the base panels first and the image-button panels after
		// them.
		List<UIPanel> l = new List<UIPanel>();
		l.AddRange(fadeInPanels);
		l.AddRange(additionalFadeInPanels);
		return l;
	}
	
	/// <summary>
	/// With parts_filter set, the value at "key" in the cached document named by "data" must lie
	/// strictly between "fewer" and "over". With fewer 3 and over 10, the value 3 returns early, 5
	/// builds and 10 returns early. An early return also skips clipping.
	/// </summary>
	public virtual void UpdateContents()
	{
		if (option.has("parts_filter"))
		{
			Document parts_filter = option.doc("parts_filter");
			
			Document consts = common.cache.Get(parts_filter.s("data"));
			// An empty cached document disables the filter, and the widgets are built.
			if (0 < consts.Count)
			{
				if (parts_filter.has("fewer"))
				{
					double fewer = parts_filter.d("fewer");
					if (consts.d(parts_filter.s("key")) <= fewer)
					{
						return;
					}
				}
	
				if (parts_filter.has("over"))
				{
					double over = parts_filter.d("over");
					if (over <= consts.d(parts_filter.s("key")))
					{
						return;
					}
				}
			}
		}
		
		// Passes null as _data, so widgets without their own "data" receive null.
		CreateWidgets(this, option, tempTr, null, widgets, additionalFadeInPanels);
		
		// An unknown type leaves the clipping mode unchanged but still sets clipRange.
		if (option.has("clipping"))
		{
			Document document = option.doc("clipping");
			
			UIPanel panel = GetComponent<UIPanel>();
			switch (document.s("type"))
			{
			case "soft":
				panel.clipping = UIDrawCall.Clipping.SoftClip;
				// Softness is read only for soft clipping.
				Document soft = document.doc("softness");
				panel.clipSoftness = new Vector2(soft.f("x"), soft.f("y"));
				break;
			case "hard":
				panel.clipping = UIDrawCall.Clipping.HardClip;
				break;
			case "alpha":
				panel.clipping = UIDrawCall.Clipping.AlphaClip;
				break;
			}
			
			Document center = document.doc("center");
			Document range = document.doc("range");
			// The four clipRange components come from center x, center y, range x and range y.
			panel.clipRange = new Vector4(center.f("x"), center.f("y"), range.f("x"), range.f("y"));
		}
	}
	
	/// <summary>
	/// Builds each entry of the option's "widgets" under tempTr, named by its key, and returns them
	/// by key. A widget's values come from the cached document its "data" names, else from _data (a
	/// list row's own document). Page parts and list rows build their widgets here.
	/// </summary>
	public static Dictionary<string, GameObject> CreateWidgets<T>(T _owner, Document option, Transform tempTr, Document _data, Dictionary<string, UIWidget> widgets, List<UIPanel> additionalFadeInPanels) where T : MonoBehaviour, IPageComponent
	{
		Common common = SingletonAppMonoBehaviour<Common>.instance;
		Dictionary<string, GameObject> widgetGos = new Dictionary<string, GameObject>();
		Document data = null;
		
		foreach (KeyValuePair<string, Document> kvp in option.docHash("widgets"))
		{
			// Reset for each entry so that one entry's cache lookup does not carry over to the
			// next.
			data = _data;
			
			// begin_at と end_at を確認し、期間外ならスキップ
			if (!PageBase.IsValidTime(kvp.Value.i("begin_at", 0), kvp.Value.i("end_at", 0)))
			{
				continue;
			}
			
			// Entries with an unrecognized type are skipped and appear in neither map.
			switch (kvp.Value.s("type"))
			{
			case "ss":
			{
				GameObject temp = new GameObject();
				temp.transform.parent = tempTr;
				temp.name = kvp.Key;
				temp.transform.localPosition = Vector3.zero;
				temp.transform.localScale = Vector3.one;
				if (kvp.Value.has("data"))
				{
					data = common.cache.Get(kvp.Value.s("data"));
				}
				// The animation is set in a coroutine on the owner, so it may finish after
				// CreateWidgets returns.
				_owner.StartCoroutine(_owner.SetSsAnimation(kvp.Value, temp, data));
				widgetGos.Add(kvp.Key, temp);
				break;
			}
			case "label":
			{
				GameObject tempGo;
				
				// A missing or unrecognized prefab falls back to the black label.
				switch (kvp.Value.s("prefab"))
				{
				case "iconLabel":
					tempGo = (GameObject)common.InstantiateByRatio(common.iconLabelPrefab);
					break;
				case "rockSmall":
					tempGo = (GameObject)common.InstantiateByRatio(common.rockSmallLabelPrefab);
					break;
				case "white":
					tempGo = (GameObject)common.InstantiateByRatio(common.whiteLabelPrefab);
					break;
				case "red":
					tempGo = (GameObject)common.InstantiateByRatio(common.redLabelPrefab);
					break;
				default:
					tempGo = (GameObject)common.InstantiateByRatio(common.blackLabelPrefab);
					break;
				}
				tempGo.name = kvp.Key;
				tempGo.transform.parent = tempTr;
				UILabel label = tempGo.GetComponent<UILabel>();
				if (kvp.Value.has("data"))
				{
					data = common.cache.Get(kvp.Value.s("data"));
				}
				_owner.SetLabel(kvp.Value, label, data);
				
				if (kvp.Value.has("components"))
				{
					// Only "scalable" and "countdown" are recognized; other component keys are
					// ignored.
					foreach (KeyValuePair<string, Document> pair in kvp.Value.docHash("components"))
					{
						switch (pair.Key)
						{
						case "scalable":
							tempGo.AddComponent<ScalableLabel>().Init(pair.Value, label);
							break;
						case "countdown":
							CountDownLabel component = tempGo.AddComponent<CountDownLabel>();
							component.SetTime(pair.Value.l("until"), pair.Value.s("after"), pair.Value.s("type"));
							break;
						}
					}
				}
				// Add throws if the key is already in widgets, which is why callers clear the map
				// before rebuilding.
				widgets.Add(kvp.Key, label);
				widgetGos.Add(kvp.Key, tempGo);
				break;
			}
			case "sprite":
			{
				GameObject tempGo = (GameObject)common.InstantiateByRatio(common.commonSpritePrefab);
				tempGo.name = kvp.Key;
				tempGo.transform.parent = tempTr;
				UISprite sprite = tempGo.GetComponent<UISprite>();
				if (kvp.Value.has("data"))
				{
					data = common.cache.Get(kvp.Value.s("data"));
				}
				_owner.SetSprite(kvp.Value, sprite, data);
				widgets.Add(kvp.Key, sprite);
				widgetGos.Add(kvp.Key, tempGo);
				break;
			}
			case "9s_sprite":
			{
				// The wrapper sits at half scale and z 1, and the sprite is its child. The
				// returned object is the sprite, and every 9s_sprite wrapper is named
				// "background".
				GameObject backgroundGo = new GameObject();
				backgroundGo.transform.parent = tempTr;
				backgroundGo.name = "background";
				backgroundGo.transform.localScale = new Vector3(0.5f, 0.5f, 1);
				backgroundGo.transform.localPosition = new Vector3(0, 0, 1);
				GameObject spriteGo = (GameObject)common.InstantiateByRatio(common.commonSpritePrefab);
				spriteGo.name = kvp.Key;
				spriteGo.transform.parent = backgroundGo.transform;
				UISprite sprite = spriteGo.GetComponent<UISprite>();
				if (kvp.Value.has("data"))
				{
					data = common.cache.Get(kvp.Value.s("data"));
				}
				_owner.SetSprite(kvp.Value, sprite, data);
				widgets.Add(kvp.Key, sprite);
				widgetGos.Add(kvp.Key, spriteGo);
				break;
			}
			case "texture":
			{
				GameObject tempGo = (GameObject)common.InstantiateByRatio(common.commonTexturePrefab);
				tempGo.name = kvp.Key;
				tempGo.transform.parent = tempTr;
				UITexture texture = tempGo.GetComponent<UITexture>();
				if (kvp.Value.has("data"))
				{
					data = common.cache.Get(kvp.Value.s("data"));
				}
				// The texture is registered at once, possibly before the coroutine has set its
				// image.
				_owner.StartCoroutine(_owner.SetTexture(kvp.Value, texture, data));
				widgets.Add(kvp.Key, texture);
				widgetGos.Add(kvp.Key, tempGo);
				break;
			}
			case "imageButton":
			{
				GameObject tempGo;
				
				switch (kvp.Value.s("prefab"))
				{
				case "help":
					tempGo = (GameObject)common.InstantiateByRatio(common.helpImageButton);
					break;
				case "exchange":
					tempGo = (GameObject)common.InstantiateByRatio(common.exchangeButton);
					break;
				default:
					tempGo = (GameObject)common.InstantiateByRatio(common.commonImageButton);
					break;
				}
				
				tempGo.name = kvp.Key;
				tempGo.transform.parent = tempTr;
				UIImageButton imageButton = tempGo.GetComponent<UIImageButton>();
				if (kvp.Value.has("data"))
				{
					data = common.cache.Get(kvp.Value.s("data"));
				}
				_owner.SetImageButton(kvp.Value, imageButton, data);
				CommonImageButton commonImageButton = tempGo.GetComponent<CommonImageButton>();
				// Set even when there is no document, in which case the button gets null.
				commonImageButton.document = data;
				commonImageButton.Init();
				
				// Image buttons are not added to widgets; only their panel and object are
				// recorded.
				additionalFadeInPanels.Add(tempGo.GetComponent<UIPanel>());
				widgetGos.Add(kvp.Key, tempGo);
				break;
			}
			case "parts":
			{
				// A row's own part (the coin shop's buy button): the prefab's ListRowPartsBase take the
				// document and this entry as their option; its button is set like an image button.
				GameObject tempGo = (GameObject)common.InstantiateByRatio((GameObject)Resources.Load(kvp.Value.s("prefab")));
				tempGo.name = kvp.Key;
				tempGo.transform.parent = tempTr;
				// The true argument includes inactive children, so hidden parts also get the
				// document.
				foreach (ListRowPartsBase _parts in tempGo.GetComponentsInChildren<ListRowPartsBase>(true))
				{
					// This case never looks up "data", so the value here is always _data.
					_parts.document = data;
					_parts.option = kvp.Value;
				}
				_owner.SetImageButton(kvp.Value, tempGo.GetComponentInChildren<UIImageButton>(), data);
				widgetGos.Add(kvp.Key, tempGo);
				break;
			}
			}
		}
		// Holds every built entry, including those that widgets leaves out.
		return widgetGos;
	}
	
	// このパーツに依存している ArrayDocument や Document が更新されたときの挙動
	public override IEnumerator OnRequireDocumentUpdated(string _transactionId, string _key)
	{
		// "depends" is read as a JSON array of key strings. A key listed twice triggers two
		// rebuilds.
		Document depends = option.doc("depends");
		
		foreach (JSONObject json in depends.json.list)
		{
			string keyName = json.str;
			
			if (keyName == _key)
			{
				RemoveContents();
				UpdateContents();
			}
		}
		
		yield return true;
	}
}
