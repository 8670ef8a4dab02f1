/*
 * Controls the loading indicator and the tips screen shown during loads. Show and Hide toggle the
 * loading text. TipsShow also shows a background, creates a navigator character from resources,
 * and has ShowNavi display a random tip with that character's expression. While tips are up, Hide
 * only makes them dismissable and reveals the touch prompt, so loadingShown stays true until a tap
 * runs TipsHide; WaitForTips waits on that. The text reveal and the bobbing next icon run as
 * coroutines started by name so they can be stopped.
 */
using System;
using System.Collections;
using UnityEngine;

public class Loading : MonoBehaviour
{
	public GameObject stringGo;

	public GameObject tipsGo;

	public GameObject tipsBgGo;

	public UITexture tipsBgImage;

	public Texture black100;

	public GameObject touchGo;

	public GameObject iconNextGo;

	public Vector3 iconNextOriginalPos;

	public UILabel text;

	public Navi navi;

	public bool tips;

	public bool hideable;

	public bool loadingShown;

	/// <summary>
	/// -1 means no tip shown yet; ShowNavi avoids picking the same index twice in a row.
	/// </summary>
	public int tipsIndex = -1;

	private string _currentBgAssetName;

	/// <summary>
	/// Stops a second ShowNavi from starting while one is loading its asset bundle.
	/// </summary>
	private bool changing;

	private Document currentTips;

	public string currentEmotion = string.Empty;

	public string currentText;

	public int currentTextLength;

	/// <summary>
	/// Characters revealed so far by ShowText; ShowAllText jumps it to the full length.
	/// </summary>
	public int currentTextLengthloadingShown;

	public bool IsTipsShown()
	{
		return tips;
	}

	private void Awake()
	{
		// The rest position, which iconNextMove bobs around.
		iconNextOriginalPos = iconNextGo.transform.localPosition;
	}

	public void TipsShow()
	{
		Show();
		tips = true;
		hideable = false;
		tipsBgGo.SetActive(true);
		touchGo.SetActive(false);
		StartCoroutine("SetBackground");
		CreateNavi();
		StartCoroutine(ShowNavi(true));
	}

	public string currentBgAssetName
	{
		get
		{
			return _currentBgAssetName;
		}
	}

	private IEnumerator SetBackground()
	{
		// Uses the default background unless the user document has a bg_id; the name is recorded
		// only after loading finishes.
		string _assetName = "common/bg-home_fs_128";
		string _bgCustomId = SingletonAppMonoBehaviour<Common>.instance.user.s("bg_id", string.Empty);
		if (_bgCustomId != string.Empty)
		{
			_assetName = "storybackground/storybackground" + _bgCustomId;
		}
		yield return StartCoroutine(((IPageComponent)null).SetImageAsset(_assetName, tipsBgImage));
		_currentBgAssetName = _assetName;
	}

	public void Show()
	{
		loadingShown = true;
		stringGo.SetActive(true);
	}

	public void Hide()
	{
		// While tips are up, loading finishing only allows dismissal; loadingShown stays true.
		if (tips)
		{
			hideable = true;
			touchGo.SetActive(true);
		}
		else
		{
			loadingShown = false;
		}
		stringGo.SetActive(false);
	}

	private void TipsClicked()
	{
		// A tap after loading ends closes the tips; a tap before that shows another tip.
		if (hideable)
		{
			TipsHide();
		}
		else
		{
			StartCoroutine(ShowNavi(false));
		}
	}

	public void TipsHide()
	{
		loadingShown = false;
		tips = false;
		hideable = false;
		tipsGo.SetActive(false);
		tipsBgGo.SetActive(false);
		if (navi != null)
		{
			UnityEngine.Object.Destroy(navi.gameObject);
			navi = null;
		}
		if (tipsBgImage != null)
		{
			_currentBgAssetName = string.Empty;
		}
		// A fresh unlit material with the black100 texture replaces the old background.
		if (tipsBgImage != null && tipsBgImage.material != null)
		{
			tipsBgImage.material = new Material(Shader.Find("Unlit/Transparent Colored"));
			tipsBgImage.mainTexture = black100;
		}
	}

	public void HideImmediately()
	{
		Hide();
		TipsHide();
	}

	public IEnumerator WaitForTips()
	{
		// Yields every frame while loadingShown; during tips that lasts until TipsHide.
		while (loadingShown)
		{
			yield return 0;
		}
	}

	private void CreateNavi()
	{
		// Created once per tips session; TipsHide destroys it and sets it back to null.
		if (navi == null)
		{
			string path = "Story/Actress/NaviActressPanel";
			GameObject original = (GameObject)Resources.Load(path);
			GameObject gameObject = (GameObject)SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(original);
			gameObject.transform.parent = tipsGo.transform;
			navi = gameObject.GetComponent<Navi>();
			navi.SetPositionForTips();
			Document document = new Document();
			// Fixed offsets for the navigator's body, face and emotion.
			document.Parse(new JSONObject("{\"xy\":{\"x\":0,\"y\":0},\"face_xy\":{\"x\":125,\"y\":70},\"emotion_xy\":{\"x\":0,\"y\":20}}"));
			navi.SetXY(document);
			StartCoroutine("iconNextMove");
		}
	}

	private IEnumerator ShowNavi(bool firsttime)
	{
		if (changing)
		{
			yield break;
		}
		changing = true;
		if (SingletonAppMonoBehaviour<Common>.instance.tips.docList.Count > 0)
		{
			int id = tipsIndex;
			// Draws random indices until one differs from the last tip; with a single tip it
			// breaks at once rather than loop forever.
			while (tipsIndex == id)
			{
				id = UnityEngine.Random.Range(0, SingletonAppMonoBehaviour<Common>.instance.tips.docList.Count);
				if (SingletonAppMonoBehaviour<Common>.instance.tips.docList.Count == 1)
				{
					break;
				}
			}
			currentTips = SingletonAppMonoBehaviour<Common>.instance.tips.docList[id];
			tipsIndex = id;
			string value = currentTips.s("expression", string.Empty);
			string value2 = currentTips.s("emotion", string.Empty);
			ActressDocument _ad = new ActressDocument();
			// The tip's expression and emotion go into the actress JSON for the fixed navigator id
			// 10002.
			_ad.Parse(new JSONObject("{\"id\":10002,\"key\":\"\",\"display_name\":\"\",\"expression\":\"" + value + "\",\"emotion\":\"" + value2 + "\",\"active\":true,\"appearance\":\"\",\"type\":\"navi\"}"));
			string bundleName = "storyactress/storyactress10002";
			yield return StartCoroutine(SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByNameCoroutine(bundleName));
			UnityEngine.Texture contents = SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<UnityEngine.Texture>(bundleName, "10002");
			// Display errors are only logged, and the finally block clears changing either way.
			try
			{
				navi.Show(_ad, contents, string.Empty, ActressBase.Type.Navi, null);
				Vector3 localPosition = navi.transform.localPosition;
				localPosition.z = -1f;
				navi.transform.localPosition = localPosition;
				if (firsttime)
				{
					tipsGo.SetActive(true);
				}
				currentText = currentTips.s("text", string.Empty);
				// Literal "\n" sequences become newlines; the length counts only visible
				// characters, with NGUI symbols stripped.
				currentText = currentText.Replace("\\n", "\n");
				currentTextLength = NGUITools.StripSymbols(currentText).Length;
				UpdateTextLabel(currentTextLength);
			}
			catch (Exception ex)
			{
				Debug.LogWarning(ex.Message);
			}
			finally
			{
				changing = false;
			}
		}
	}

	/// <summary>
	/// Only preloads the navigator bundle that ShowNavi uses.
	/// </summary>
	public void SetPageName(string _pageName)
	{
		string assetName = "storyactress/storyactress10002";
		StartCoroutine(SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByNameCoroutine(assetName));
	}

	public IEnumerator ShowText()
	{
		iconNextGo.SetActive(false);
		// Reveals one character every 0.03 s, so 30 visible characters take about 0.9 s, then
		// starts the next icon.
		while (currentTextLengthloadingShown < currentTextLength)
		{
			yield return new WaitForSeconds(0.03f);
			currentTextLengthloadingShown++;
			UpdateTextLabel(currentTextLengthloadingShown);
		}
		StartCoroutine("iconNextMove");
	}

	private void UpdateTextLabel(int _length = -1)
	{
		string text = SingletonAppMonoBehaviour<Common>.instance.TextByLength(currentText, _length);
		// Any trailing backslashes are removed before display.
		text = text.TrimEnd('\\');
		this.text.text = text;
	}

	private bool ShowAllText()
	{
		// Returns whether the reveal was still running, and always completes it.
		bool result = false;
		if (currentTextLengthloadingShown < currentTextLength)
		{
			result = true;
		}
		currentTextLengthloadingShown = currentTextLength;
		return result;
	}

	private void StopIconNextMove()
	{
		StopCoroutine("iconNextMove");
		iconNextGo.SetActive(false);
	}

	private IEnumerator iconNextMove()
	{
		// The icon shifts +2 then −2 on y every 0.3 s around its rest position, and stops once it
		// becomes inactive.
		int _upPos = 2;
		Vector3 _pos = iconNextOriginalPos;
		iconNextGo.SetActive(true);
		while (iconNextGo.activeInHierarchy)
		{
			_pos.y += _upPos;
			iconNextGo.transform.localPosition = _pos;
			_upPos *= -1;
			yield return new WaitForSeconds(0.3f);
		}
	}
}
