/*
 * Builds a modal that previews evolving the unit of the given row. It loads the current and target
 * unit animations and checks the unit's level and required items against the user's data. The
 * execute button is enabled only if every check passes. Executing calls the server, plays an
 * evolution animation and applies the response to the cache when the animation flashes. Hide
 * destroys the loaded models, blanks the textures and restores the shaders that were swapped
 * during loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitEvolutionModal : MonoBehaviour {
	public ListRowBase row;
	public Document document;
	public UILabel label;
	public UIImageButton executeButton;
	public Transform contentsBaseTr;
	public Transform powerupItemsBaseTr;
	public GameObject powerupItemPrefab;

	/// <summary>
	/// Any failed requirement check in Init clears this flag, and the end of Init reads it to set
	/// the execute button's state.
	/// </summary>
	bool evolutable;
	/// <summary>
	/// Holds the shaders of the right-hand unit's materials in TableMaterial order, so Hide can
	/// restore them.
	/// </summary>
	Shader[] originalShaders;
	SSHelper shadowSShelper;

	public void Init(ListRowBase _row) {
		// Reset first because the level and item checks below can only clear it, never set it.
		evolutable = true;
		row = _row;
		document = _row.document;
		executeButton.isEnabled = false;

		this.transform.localScale = Vector3.zero;
		gameObject.SetActive(true);

		// MainBar
		SetLabel("MainBar/Label", document.s("name"));

		StartCoroutine(LoadUnit(document.s("id"), this.transform.Find("LeftBase/Anim"), new Vector3(-10f, 0f, -2f), false));
		SetLabel("LeftBase/L4", document.s("rare_type_name"));
		// When an event evolution is present, it takes precedence over the regular evolution map,
		// both for the target unit loaded here and for the center panel below.
		if(0 < document.doc("event_evolution").Count) {
			StartCoroutine(LoadUnit(document.doc("event_evolution").s("to_id"), this.transform.Find("RightBase/Anim"), new Vector3(-10f, 0f, -2f), true));
		}
		else {
			StartCoroutine(LoadUnit(document.doc("evolution_map").s("id"), this.transform.Find("RightBase/Anim"), new Vector3(-10f, 0f, -2f), true));
		}
		SetLabel("RightBase/L4", document.s("rare_type_name") + "╂");

		// Example: rare_type_id 30 requires level 50, so a level 45 unit shows its level in red
		// and blocks evolution.
		int requireLevel = this.RequireLevel(_row);
		if(requireLevel <= document.i("level")) {
			SetLabel("LeftBase/R2", document.s("level"));
		}
		else {
			evolutable = false;
			// NGUI color markup marks the level that falls short.
			SetLabel("LeftBase/R2", "[ff4848]" + document.s("level") + "[-]");
		}
		SetLabel("LeftBase/R1", requireLevel.ToString());
		SetLabel("LeftBase/R3", document.s("duplicated_count"));

		// Must run before the evolutable check at the end, since the item branch can clear the
		// flag.
		if(0 < document.doc("event_evolution").Count) {
			UpdateCenterDisplayForEventEvolution();
		}
		else {
			UpdateCenterDisplayForItemEvolution();
		}

		StartCoroutine(row.list.page.SetTexture("common_icon/medal", this.transform.Find("RightBase/MedalTexture").GetComponent<UITexture>()));
		SetLabel("RightBase/R1", string.Format(Localization.instance.Get("C_UNITEVOLUTIONMODAL_R1"), this.MedalCount(_row)));

		if(this.evolutable) {
			executeButton.isEnabled = true;
			SetLabel("P1/ExecuteButton/Title", Localization.instance.Get("C_UNITEVOLUTIONMODAL_EVOLUTION"));
		}
		else {
			executeButton.isEnabled = false;
			SetLabel("P1/ExecuteButton/Title", Localization.instance.Get("C_UNITEVOLUTIONMODAL_CANNOT_EVOLUTION"));
		}
	}

	void UpdateCenterDisplayForItemEvolution() {
		this.transform.Find("P1").gameObject.SetActive(true);
		this.transform.Find("P2").gameObject.SetActive(false);

		// Each need maps a powerup item id to a required count, both stored as strings and parsed
		// with int.Parse.
		Dictionary<string, string> needs = this.document.doc("evolution_map").doc("need").docHash();

		bool first = true;
		foreach(KeyValuePair<string, string> need in needs) {
			PowerupItem powerupItem = PowerupItem.Get(int.Parse(need.Key));
			long userItemCount = SingletonAppMonoBehaviour<Common>.instance.user.doc("powerup_items").l(need.Key);
			var texPath = "common_icon/powerup_item_" + need.Key;

			// Entries alternate between the Up and Down slots, so a third entry would write to the
			// Up slot again.
			if(first) {
				SetLabel("P1/CenteBase/U1", string.Format(Localization.instance.Get("C_UNITEVOLUTIONMODAL_C1"), powerupItem.name));
				// Compares the required count with the count of that item id the user owns.
				if(int.Parse(need.Value) <= userItemCount) {
					SetLabel("P1/CenteBase/U2", userItemCount.ToString("N0"));
				}
				else {
					evolutable = false;
					SetLabel("P1/CenteBase/U2", "[ff4848]" + userItemCount.ToString("N0") + "[-]");
				}
				SetLabel("P1/CenteBase/U3", need.Value);
				StartCoroutine(row.list.page.SetTexture(texPath, this.transform.Find("P1/CenteBase/UpTexture").GetComponent<UITexture>()));
			}
			else {
				SetLabel("P1/CenteBase/D1", string.Format(Localization.instance.Get("C_UNITEVOLUTIONMODAL_C1"), powerupItem.name));
				if(int.Parse(need.Value) <= userItemCount) {
					SetLabel("P1/CenteBase/D2", userItemCount.ToString("N0"));
				}
				else {
					evolutable = false;
					SetLabel("P1/CenteBase/D2", "[ff4848]" + userItemCount.ToString("N0") + "[-]");
				}
				SetLabel("P1/CenteBase/D3", need.Value);
				StartCoroutine(row.list.page.SetTexture(texPath, this.transform.Find("P1/CenteBase/DownTexture").GetComponent<UITexture>()));
			}
			first = !first;
		}
	}

	void UpdateCenterDisplayForEventEvolution() {
		this.transform.Find("P1").gameObject.SetActive(false);
		this.transform.Find("P2").gameObject.SetActive(true);

		Document eventEvolutionDoc = this.document.doc("event_evolution");

		SetLabel("P2/CenteBase/L1", eventEvolutionDoc.s("monster_name"));
		SetLabel("P2/CenteBase/L2", eventEvolutionDoc.s("desc"));

		StartCoroutine(row.list.page.SetTexture(eventEvolutionDoc.s("event_asset"), this.transform.Find("P2/CenteBase/T1").GetComponent<UITexture>()));
		StartCoroutine(row.list.page.SetTexture(eventEvolutionDoc.s("monster_asset"), this.transform.Find("P2/CenteBase/T2").GetComponent<UITexture>()));
	}

	private void SetLabel(string path, string text) {
		var label = this.transform.Find(path).GetComponent<UILabel>();
		label.text = text;
	}

	/// <summary>
	/// Requests the unit bundle and the shared shader bundle, then yields one frame at a time until
	/// both are done before instantiating.
	/// </summary>
	IEnumerator LoadUnit(string id, Transform parent, Vector3 pos, bool shouldShadow) {
		var assetName = "unit/unit_" + id;
		var contentName = "unit_" + id;
		SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName(assetName);
		SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName("common/ssshader");
		while(!SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone(assetName)
				|| !SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone("common/ssshader")) {
			yield return null;
		}

		var baseObj = new GameObject();
		baseObj.transform.parent = parent;
		var prefab = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<GameObject>(assetName, contentName);
		var helper = SSHelper.InitAssetBundle(prefab, baseObj.transform);
		baseObj.transform.localPosition = pos;
		baseObj.transform.localScale = new Vector3(0.35f, 0.35f, 1f);
		helper.ChangeAnimation("r");
		// Only the target unit is shaded, and its helper is kept in a single field, so a later
		// shadowed load would replace the saved shaders.
		if(shouldShadow) {
			shadowSShelper = helper;
			originalShaders = new Shader[helper.Root.TableMaterial.Length];
			int i = 0;
			foreach(var mat in helper.Root.TableMaterial) {
				originalShaders[i++] = mat.shader;
				// Each material's original shader is stored at the same index before being swapped
				// for Custom/Black.
				mat.shader = Shader.Find("Custom/Black");
			}
		}
	}

	public void ExecuteButton() {
		// Disabled first so the request can't be sent twice; it is re-enabled only if the response
		// is filtered as an error.
		executeButton.isEnabled = false;
		var url = Setting.getBaseURL() + string.Format("/user_units/evolution?id={0}", document.s("id"));

		JSONRequester.GetFromServer(url, (_json) => {
			// The cache is not updated here; flashCallback applies the response once the animation
			// reaches its flash.
			var is_error = SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(_json, _updateCache: false);
			if(is_error) {
				executeButton.isEnabled = true;
				return;
			}

			var path = "Common/SWF/SWFEvolution";
			var swf = SingletonAppMonoBehaviour<Common>.instance.CreateSWF(path, SingletonAppMonoBehaviour<Common>.instance.transform.Find("HUD0")) as SWFEvolution;

			var _responseDoc = new Document(_json);
			swf.ShowAnimation(document.s("id") , _responseDoc.doc("data").doc("evolved_user_unit").s("id"));
			var swfpos = swf.transform.localPosition;
			swfpos.z = -10;
			swf.transform.localPosition = swfpos;
			swf.flashCallback = () => {
				SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-37", 1.0f, 0.0f, 1.0f);
				SingletonAppMonoBehaviour<Common>.instance.cache.UpdateDataByResponse(_responseDoc);
			};
			swf.onFinish = () => {
				SingletonAppMonoBehaviour<Common>.instance.HideOverlay();
			};
			// Keeps the overlay up beneath the animation, and onFinish hides it.
			Hide(false);
		});
	}

	public void OnCloseClicked() {
		Hide();
	}

	public void Show() {
		Common.instance.TweenZoomIn(this.gameObject, Common.instance.overlayGo);
		this.transform.position = Vector3.zero;
		Vector3 pos = this.transform.position;
		// Resets the world position, then matches the modal's depth to HUD0.
		pos.z = Common.instance.transform.Find("HUD0").position.z;
		this.transform.position = pos;
	}

	public void Hide(bool _hideOverlay = true) {
		// Destroys the unit objects LoadUnit created, so reopening the modal doesn't stack models.
		foreach(Transform child in this.transform.Find("RightBase/Anim")) {
			GameObject.Destroy(child.gameObject);
		}
		foreach(Transform child in this.transform.Find("LeftBase/Anim")) {
			GameObject.Destroy(child.gameObject);
		}

		// Blanks every center texture and event label so a reopened modal shows no stale content.
		this.transform.Find("P1/CenteBase/UpTexture").GetComponent<UITexture>().mainTexture = Common.instance.blankTexture;
		this.transform.Find("P1/CenteBase/DownTexture").GetComponent<UITexture>().mainTexture = Common.instance.blankTexture;
		this.transform.Find("P2/CenteBase/T1").GetComponent<UITexture>().mainTexture = Common.instance.blankTexture;
		this.transform.Find("P2/CenteBase/T2").GetComponent<UITexture>().mainTexture = Common.instance.blankTexture;
		SetLabel("P2/CenteBase/L1", string.Empty);
		SetLabel("P2/CenteBase/L2", string.Empty);

		// Restores shaders by index, relying on TableMaterial keeping the order it had when
		// LoadUnit saved them.
		if(shadowSShelper != null) {
			int i = 0;
			foreach(var mat in shadowSShelper.Root.TableMaterial) {
				mat.shader = originalShaders[i++];
			}
		}

		if(_hideOverlay) {
			Common.instance.TweenZoomOut(this.gameObject, Common.instance.overlayGo);
		}
		else {
			Common.instance.TweenZoomOut(this.gameObject, null);
		}
	}

	/// <summary>
	/// Maps rare_type_id 10 through 50, in steps of 10, onto levels 30 through 70; any other id
	/// falls back to 30.
	/// </summary>
	public int RequireLevel(ListRowBase _row) {
		var requireLevel = 30;
		switch(_row.document.i("rare_type_id")) {
		case 10:
			requireLevel = 30;
			break;
		case 20:
			requireLevel = 40;
			break;
		case 30:
			requireLevel = 50;
			break;
		case 40:
			requireLevel = 60;
			break;
		case 50:
			requireLevel = 70;
			break;
		}
		return requireLevel;
	}

	/// <summary>
	/// Reads duplicated_count from the document field rather than from the row, so Init must
	/// already have set it. Uses integer division: rare 20 with a count of 3 gives 150 / 2 = 75,
	/// and rare 10 or an unknown id gives 0.
	/// </summary>
	public int MedalCount(ListRowBase _row) {
		switch(_row.document.i("rare_type_id")) {
		case 10:
			return 0;
		case 20:
			return (document.i("duplicated_count") * 50) / 2;
		case 30:
			return (document.i("duplicated_count") * 150) / 2;
		case 40:
			return (document.i("duplicated_count") * 300) / 2;
		case 50:
			return (document.i("duplicated_count") * 500) / 2;
		default:
			return 0;
		}
	}

	public bool HasEvolutionSetting(ListRowBase _row) {
		// True when the unit has item requirements or an event evolution.
		return 0 < _row.document.doc("evolution_map").doc("need").Count || 0 < _row.document.doc("event_evolution").Count;
	}

	static int CompareKeyValuePair(KeyValuePair<string, string> x, KeyValuePair<string, string> y) {
		return int.Parse(x.Key) - int.Parse(y.Key);
	}
}
