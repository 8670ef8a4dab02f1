/*
 * Shows a scrollable list of notices from the cached infos document, plus a detail view for the
 * notice whose row button is clicked. UpdateDisplay sorts the notices newest first, builds one row
 * per notice and stores each notice in _infoList under its row's name. InfoClick later uses that
 * name to look the notice up. ShowHideWindow switches between the list and detail windows by
 * tweening their panels' alpha. ImageButtonDefaultEnabled sets a UIImageButton to a fixed enabled
 * state whenever its object becomes active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImageButtonDefaultEnabled : MonoBehaviour
{
	public bool defaultEnabled = true;
	/// <summary>
	/// Runs on every activation, so any change made to isEnabled while the object is active is
	/// undone the next time it is enabled.
	/// </summary>
	public void OnEnable()
	{
		var button = GetComponent<UIImageButton>();
		if (button != null)
		{
			button.isEnabled = defaultEnabled;
		}
	}
}

public class Infos : PageBase
{
	public UITable table;
	public UILabel bodyLabel;
	public UIRichLabel richBodyLabel;
	public UILabel titleLabel;
	public GameObject rowPrefab;
	public GameObject DetailWindow;
	public GameObject ListWindow;
	public UIDraggablePanel draggablePanel;
	/// <summary>
	/// Maps row names, which are the running row index as a string ("0", "1", ...), to the notice
	/// shown in that row. Each UpdateDisplay rebuilds it.
	/// </summary>
	public Dictionary<string, Document> _infoList;
	public UIImageButton showMoreButton;
	public UITexture eyeCatchImage;
	public UIDraggablePanel detailDraggablePanel;
	/// <summary>
	/// Set on the first stamp-button tap and blocks further requests. Only a response with a
	/// non-empty user_stamp clears it again.
	/// </summary>
	private bool showStampButtonClicked = false;

	public override IEnumerator OnShow()
	{
		UpdateDisplay();
		// enable時にリポジション修正を入れておく
		common.StartPageCoroutine(WaitAndResetPosition());


		var infos = common.cache.Get("infos");
		if (0 < infos.Count)
		{
			// 現在の最新のお知らせを既読に
			var most_recent_info = common.cache.Get("most_recently_info");
			// Stored under info_last_read_id; a notice without an id stores 0.
			PlayerPrefs.SetInt("info_last_read_id", most_recent_info.i("id", 0));
		}

		var eyeCatch = option.doc("eyeCatch").docs("terms");
		// Only the first term whose begin_at/end_at window passes IsValidTime sets the eye-catch
		// texture; the break keeps later matching terms from replacing it.
		foreach (Document _term in eyeCatch)
		{
			if(IsValidTime(_term.i("begin_at", 0), _term.i("end_at", 0)))
			{
				common.StartPageCoroutine(this.SetTexture(_term, eyeCatchImage));
				break;
			}
		}


		if(common.cache.consts.has("hide_infodetail_backbutton"))
		{
			transform.Find("HUD1/InfoDetail/BackButton").position += new Vector3(0f, 1000f, 0f);
		}
		yield break;
	}

	private IEnumerator InitAndUpdateDisplay(float _beforeY)
	{
		foreach (Transform _child in table.transform)
		{
			// Destroy only takes effect at the end of the frame, which is why a frame passes
			// before the rows are rebuilt.
			GameObject.Destroy(_child.gameObject);
		}
	// 1frame待つ
		yield return 0;
		UpdateDisplay();
		// リポジションしてから、移動をしないと、吹っ飛んでしまう
		if (0f < _beforeY)
		{
			// _beforeY restores an earlier scroll offset; 0 or less leaves the panel where the
			// rebuild put it.
			Vector3 _pos = new Vector3(0, _beforeY, 0);
			draggablePanel.MoveAbsolute(_pos);
		}
	}

	private void UpdateDisplay()
	{
		// JSONの取得
		var infos = common.cache.Get ("infos");

		float _positionY = 100f;
		int _count = 0;
		_infoList = new Dictionary<string, Document> ();

		// 降順でソート
		infos.docList.Sort ((_doc1, _doc2) =>
		{
			// DateTime.Parse throws on a missing or malformed created_at, so every notice needs a
			// parseable date. Returning -1 when _date1 is later puts newer notices first.
			var _date1 = System.DateTime.Parse(_doc1.s("created_at", string.Empty));
			var _date2 = System.DateTime.Parse(_doc2.s("created_at", string.Empty));
			if (_date2 < _date1) return -1;
			if (_date1 < _date2) return 1;
			return 0;
		});

		// 行追加
		foreach(Document _doc in infos.docList)
		{
			var row = common.InstantiateByRatio(rowPrefab) as GameObject;
			// The row index doubles as the _infoList key that InfoClick reads back.
			row.name = string.Format("{0}", _count++);			//ボタンID
			row.transform.parent = table.transform;
			// Rows start at y = 100 and step by 50; the table reposition requested at the end lays
			// them out afterwards.
			row.transform.localPosition = new Vector3(0f, _positionY, 0f);
			_positionY += 50.0f;

			// ラベル
			row.transform.Find("InfoDetailButton/TitleLabel").GetComponent<UILabel>().text = _doc.s("title", string.Empty);
			if (3 < row.transform.Find("InfoDetailButton/TitleLabel").GetComponent<UILabel>().relativeSize.y)
			{
				row.transform.Find ("InfoDetailButton/TitleLabel").localScale = new Vector3 (8f, 8f, 1f);
			}

			// 日付
			var _date = System.DateTime.Parse(_doc.s("created_at", string.Empty));
			row.transform.Find("InfoDetailButton/DateLabel").GetComponent<UILabel>().text = _date.ToString(Localization.instance.Get("C_INFOS_FORMAT_DATETIME"));

			// 更新日付があるならそちらを表示
			if (_doc.i("updated_sec", 0) != _doc.i("created_sec", 0))
			{
				row.transform.Find("InfoDetailButton").GetComponent<NiceTimeForUILabel>().prefix = Localization.instance.Get("C_INFOS_INFODETAILBUTTON_NICETIME_PREFIX") + " ";
				row.transform.Find("InfoDetailButton").GetComponent<NiceTimeForUILabel>().time = _doc.i("updated_sec", 0);
			}
			else
			{
				row.transform.Find("InfoDetailButton").GetComponent<NiceTimeForUILabel>().time = _doc.i("created_sec", 0);
			}

			// アクティブ
			row.SetActive(true);

			// ディクショナリ
			_infoList.Add(row.name, _doc);
		}

		// ページが10未満なら、「もっと見る」ボタンを隠す。
		if (10 <= infos.Count)
		{
			showMoreButton.gameObject.SetActive (true);
			if (11 <= infos.Count)
			{
				showMoreButton.isEnabled = false;
			}
			else
			{
				showMoreButton.isEnabled = true;
			}
		}
		else
		{
			showMoreButton.gameObject.SetActive (false);
		}


		// Only raises the table's repositionNow flag; UITable does the layout later, not inside
		// this call.
		RepositionNow();
	}

	private IEnumerator WaitAndResetPosition()
	{
		// 1frame待つ
		yield return 0;
		draggablePanel.ResetPosition();
	}

	public void RepositionNow()
	{
		table.repositionNow = true;
	}

	public void InfoClick(GameObject go)
	{
		// The clicked object's parent is the row, whose name keys _infoList. A click from an
		// object outside such a row throws KeyNotFoundException.
		Document _doc =  _infoList[go.transform.parent.name];
		ShowDetail(_doc);
	}

	private void ShowDetail(Document doc)
	{
		titleLabel.text = doc.s("title", string.Empty);
		var _body = doc.s("body", string.Empty);
		// The body holds literal backslash-n and backslash-r pairs. The first become real line
		// breaks and the second are dropped, so the six characters a\nb\r become a, a line break
		// and b.
		_body = _body.Replace("\\n", "\n");
		_body = _body.Replace("\\r", "");
		bodyLabel.text = _body;

		// SE
		SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-2", 1.0f, 0f, 1.0f);

		// ダイアログの表示非表示
		ShowHideWindow(ListWindow, false);
		ShowHideWindow(DetailWindow, true);

		// リッチテキスト対応
		if (doc.has("rich_body") && doc.s("rich_body") != string.Empty)
		{
			bodyLabel.gameObject.SetActive(false);
			richBodyLabel.gameObject.SetActive(true);
			var _richBody = doc.s("rich_body", string.Empty);
			_richBody = _richBody.Replace("\\n", "\n");
			_richBody = _richBody.Replace("\\r", "");
			richBodyLabel.text = _richBody;
		}
		else
		{
			bodyLabel.gameObject.SetActive(true);
			richBodyLabel.gameObject.SetActive(false);
		}
		// Resets the detail scroll so each opened notice starts from the beginning.
		detailDraggablePanel.ResetPosition();
	}

	public void BackClick()
	{
		ShowHideWindow(DetailWindow, false);
		ShowHideWindow(ListWindow, true);

	}

	private void ShowHideWindow(GameObject go, bool show)
	{
		// Both windows are activated first so that either one can fade, whichever is being shown.
		DetailWindow.SetActive(true);
		ListWindow.SetActive(true);
		var from = show ? 0f : 1f;
		var to = show ? 1f : 0f;
		TweenAlpha tween = null;

		foreach(UIPanel up in go.GetComponentsInChildren<UIPanel>())
		{
			up.alpha = from;
			// Each panel starts at the from alpha and tweens to the opposite end over 0.25
			// seconds; only the last tween is kept in the variable.
			tween = TweenAlpha.Begin(up.gameObject, 0.25f, to);
		}

		if(tween != null && ! show)
		{
			// When hiding, go is deactivated only after the last panel's fade finishes.
			tween.onFinished = (__tween)=>
			{
				go.SetActive(false);
			};
		}
	}

	private void ShowMoreButtonClick()
	{
		var _url = SingletonAppMonoBehaviour<Common>.instance.cache.consts.s("info_more_address", string.Empty);
		Application.OpenURL(_url);
	}

	private void ShowScheduleButtonClick()
	{
		var _url = SingletonAppMonoBehaviour<Common>.instance.cache.consts.s("schedule_address", string.Empty);
		Application.OpenURL(_url);
	}

	private void ShowStampButtonClick()
	{
		if (showStampButtonClicked)
		{
			return;
		}
		showStampButtonClicked = true;

		var _uri = string.Format("/users/stamp");

		// The callback reads user_stamp from the cache after ResponseFilter has handled the reply.
		JSONRequester.GetFromServer(Setting.getBaseURL() + _uri,
		(_json) =>
		{
			SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(_json);
			SingletonAppMonoBehaviour<Common>.instance.OverlayModalCloseButton();
			var _doc = SingletonAppMonoBehaviour<Common>.instance.cache.Get("user_stamp");
			if (0 < _doc.Count)
			{
				// 当日の日付
				PlayerPrefs.SetString("LYYYYMMDD", _doc.s("yyyymmdd", string.Empty));
				// ドロップ表示
				var _popupParts = SingletonAppMonoBehaviour<Common>.instance.ShowDetailPopup(_doc);
				StartCoroutine(_popupParts.WaitForClosed());
				showStampButtonClicked = false;
			}
		});

	}
}
