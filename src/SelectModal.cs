/*
 * Shows a modal list of options described by a Document. Init stores the options and callbacks
 * and, when a grid is set, rebuilds one SelectModalRow per option while skipping excluded indices.
 * Show zooms the modal in over an overlay and lays out the grid a frame later. Rows report clicks
 * through RowClick, which records the selection and calls selectedCallback. Hide and OkClick zoom
 * the modal out and pass selectedOption to the cancel callback or the OK callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SelectModal : MonoBehaviour {
	public UIGrid grid;
	public GameObject rowPrefab;
	public GameObject buttonRowPrefab;
	public GameObject closeBtnGo;
	public UILabel titleLabel;
	public Document option;
	public Action<Document> selectedCallback;
	public Document selectedOption;
	Action<Document> onCallback = null;
	Action<Document> cancelCloseCallback = null;
	public Vector3 originalPanelPos;
	UIPanel gridPanel;
	public List<SelectModalRow> rows;
	public List<int> invalidOptionIndexList;
	GameObject overlayGo;
	string optionsFormat;

	/// <summary>
	/// Every overload funnels into the five-argument Init; this one supplies an empty Document as
	/// the option set.
	/// </summary>
	public void Init(Action<Document> _selectedCallback) {
		Init(new Document(), null, _selectedCallback, null, null);
	}

	public void Init(Document _option, Action<Document> _selectedCallback) {
		Init(_option, null, _selectedCallback, null, null);
	}

	public void Init(Document _option, Action<Document> _selectedCallback, Action<Document> _okCallback, Action<Document> _cancelCloseCallback) {
		Init(_option, null, _selectedCallback, _okCallback,_cancelCloseCallback);
	}

	public void Init(Document _option, List<int> _invalidOptionIndexList, Action<Document> _selectedCallback, Action<Document> _okCallback = null, Action<Document> _cancelCloseCallback = null) {
		invalidOptionIndexList = _invalidOptionIndexList;
		option = _option;
		selectedCallback = _selectedCallback;
		optionsFormat = option.s("options_format", string.Empty);
		// With builtIn set, the rows already exist as children named by each option's name field,
		// so they are configured in place rather than instantiated.
		if (option.b("builtIn", false)) {
			foreach (Document _row in option.docs("options")) {
				var go = transform.Find(_row.s("name", string.Empty)).gameObject;
				var row = go.GetComponent<SelectModalRow>();
				row.SetOption(_row, optionsFormat);
				row.modal = this;
			}
		}

		//設定が必要なもの
		if (grid != null) {
			LoadListByOption();
			// The panel and its starting position are cached on the first Init only. Every Init
			// then moves the panel back there and zeroes the clip offset, returning the list to
			// its starting scroll position.
			if (gridPanel == null) {
				gridPanel = grid.transform.parent.GetComponent<UIPanel>();
				originalPanelPos = gridPanel.transform.localPosition;
			}
			gridPanel.transform.localPosition = originalPanelPos;
			var r = gridPanel.clipRange;
			r.x = 0; r.y = 0;
			gridPanel.clipRange = r;
		}
		if (titleLabel != null) titleLabel.text = option.s("title", string.Empty);
		if (closeBtnGo != null) closeBtnGo.SetActive(option.b("closable", true));

		//セットがあったら設定する
		if (_okCallback != null)          onCallback = _okCallback;
		if (_cancelCloseCallback != null) cancelCloseCallback = _cancelCloseCallback;
	}

	//外で実行される
	public void RowClick(Document _option, SelectModalRow _selectedRow) {
		// An option with page_message only opens that page; it does not become selectedOption or
		// reach selectedCallback.
		if (_option.has("page_message")) {
			Common.instance.ShowPage(_option.s("page_message", string.Empty), null);
			return;
		}
		//クリック時の処理
		selectedOption = _option;
		// selectedCallback is called without a null check, so Init must have supplied one before
		// any row is clicked.
		selectedCallback(_option);

		//色付け
		if (option.has("selected_rgba")) {
			foreach (SelectModalRow row in rows) {
				row.Colored("1,1,1,1");
			}
			_selectedRow.Colored(option.s("selected_rgba", string.Empty));
		}
	}

	public void Show(GameObject _overlayGo = null) {
		overlayGo = _overlayGo ?? Common.instance.overlayGo;
		overlayGo.SetActive(true);
		Common.instance.TweenZoomIn(gameObject, overlayGo);
		StartCoroutine("GridReposition");
	}

	public void Hide() {
		if (cancelCloseCallback != null) cancelCloseCallback(selectedOption);
		Common.instance.TweenZoomOut(gameObject, overlayGo);
	}
	//close以外で潰すボタンの場合
	void OkClick() {
		if (onCallback != null) onCallback(selectedOption);
		Common.instance.TweenZoomOut(gameObject, overlayGo);
	}

	/// <summary>
	/// Filters by each option's position in the full options list: with three options and an
	/// invalid list of [1], it returns options 0 and 2. A null list returns the full list.
	/// </summary>
	public List<Document> Options(Document _option, List<int> _invalidOptionIndexList) {
		var options = _option.docs("options");
		if (_invalidOptionIndexList == null) return options;
		var ret = new List<Document>();
		for (int i = 0; i < options.Count; i++) {
			if (!_invalidOptionIndexList.Contains(i)) ret.Add(options[i]);
		}
		return ret;
	}

	List<Document> Options() {
		return Options(option, invalidOptionIndexList);
	}

	public void LoadListByOption() {
		foreach (Transform trans in grid.transform) Destroy(trans.gameObject);
		rows = new List<SelectModalRow>();
		int i = 0;
		foreach (Document o in Options()) {
			GameObject row;
			if (o.s("prefab", "") == "yellow_button") {
				row = (GameObject)Instantiate(buttonRowPrefab);
			} else {
				row = (GameObject)Instantiate(rowPrefab);
			}
			row.SetActive(true);
			row.transform.parent = grid.transform;
			Vector3 position = row.transform.localPosition;
			position.z = 0;
			row.transform.localPosition = position;
			row.transform.localScale = new Vector3(0.5f, 0.5f, 1);
			// index is the position in the filtered list, not the original one, and it is written
			// onto the option Document itself.
			o.AddField("index", i++);
			var selectedRow = row.GetComponent<SelectModalRow>();
			selectedRow.SetOption(o, optionsFormat);
			selectedRow.modal = this;
			rows.Add(selectedRow);
		}
	}

	public IEnumerator GridReposition() {
		// Waiting one frame lets the rows destroyed in LoadListByOption leave the grid before
		// Reposition lays out its children.
		yield return 0;
		if (grid != null) {
			grid.Reposition();
			UIDraggablePanel _draggablePanel = grid.transform.parent.GetComponent<UIDraggablePanel>();
			if (_draggablePanel != null) _draggablePanel.ResetPosition();
		}
	}

	//全てdefaultなOptionを組んで返す
	public Document GetDefaultDocument(Document _option, List<int> _invalidOptionIndexList) {
		// default_index counts positions after filtering, and an index outside the filtered list
		// throws.
		var index = _option.i("default_index", 0);
		return Options(_option, _invalidOptionIndexList)[index];
	}
}
