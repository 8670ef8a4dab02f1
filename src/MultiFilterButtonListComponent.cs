/*
 * Filter-only version of the filter modal: it builds one FilterButtonListComponent per configured
 * option, sizes the modal to the row count, and filters documents through every row plus an
 * optional key/value filter. OnLoadOption must run before use, because it creates the filters and
 * sets the result label. OkClick commits the filter choices and reloads the list, while CloseClick
 * reverts them. There is no sorting and no live count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using List = System.Collections.Generic.List<Document>;

public class MultiFilterButtonListComponent : ListComponentBase
{
    public GameObject modalBaseGo;
	public GameObject modalGo;
    public GameObject overlayGo;
    public GameObject rowPrefab;

    public UIGrid grid;

    public UILabel resultLabel;
    public Transform backgroundTr;
    public Transform closeButtonTr;
    public Transform buttonsTr;
    public Transform titleTr;

    /// <summary>
    /// Rebuilt by LoadListRows, with one entry per modal row.
    /// </summary>
    private List<FilterButtonListComponent> filters = new List<FilterButtonListComponent>();
    private string additionalFilterKey = string.Empty;

    string[] displayValues;

    public override void OnPrepareReshow() {
        foreach (FilterButtonListComponent fbl in filters) {
            fbl.OnPrepareReshow();
        }
    }
    public override void OnLoadOption() {
		Vector3 basePos = modalBaseGo.transform.position;
		basePos.x = 0f;
		basePos.y = 0f;
		modalBaseGo.transform.position = basePos;

        LoadListRows ();

        foreach (FilterButtonListComponent fbl in filters) {
            fbl.OnLoadOption();
        }
        SetResultLabel();
    }

    private void LoadListRows() {
        // Not clamped here, so more than 5 options gives a negative value that enlarges the modal:
        // 7 options make it -2 and the background height 642.5. With 3 options the title y becomes
        // 75.
        int hightMinus = 5 - option.docs("options").Count;
        backgroundTr.localScale = new Vector3(backgroundTr.localScale.x, 522.5f - hightMinus*30f*2f, backgroundTr.localScale.z);
        grid.transform.localPosition = new Vector3(grid.transform.localPosition.x, (67.5f - hightMinus*15f), grid.transform.localPosition.z);
        closeButtonTr.localPosition = new Vector3(closeButtonTr.localPosition.x, 127.5f - hightMinus * 15f, closeButtonTr.localPosition.z);
        buttonsTr.localPosition = new Vector3(buttonsTr.localPosition.x, -97.5f + hightMinus * 15f, buttonsTr.localPosition.z);
        titleTr.localPosition = new Vector3(titleTr.localPosition.x, 105.0f - hightMinus * 15f, titleTr.localPosition.z);
        filters = new List<FilterButtonListComponent>();
        int count = 0;

        foreach (Document option in option.docs("options")) {
            GameObject rowGo = Common.instance.InstantiateByRatio (rowPrefab);
            rowGo.transform.parent = grid.transform;
            rowGo.transform.localScale = Vector3.one;
            rowGo.transform.localPosition = Vector3.zero;
            rowGo.name = (count++).ToString();
            rowGo.SetActive (true);

            UILabel titleLbl = rowGo.transform.FindChild("Title").GetComponent<UILabel>();
            titleLbl.text = option.s("title", string.Empty);

            FilterButtonListComponent filter = rowGo.GetComponentsInChildren<FilterButtonListComponent> (true) [0];
            filter.option = option;
            filter.list = list;
			// Unlike the sorting variant, rows get no back-reference or click callback, so nothing
			// updates while the user is choosing.
			filter.loadImmediate = false;

            filters.Add (filter);
        }

        grid.repositionNow = true;
    }

    public void ButtonClick() {
        modalBaseGo.SetActive(true);
        list.common.TweenZoomIn (modalGo, overlayGo, null);
    }

    void CloseModal() {
        list.common.TweenZoomOut (modalGo, overlayGo, null);
        modalBaseGo.SetActive (false);
    }

    public void OkClick() {
        foreach (FilterButtonListComponent filter in filters) {
            filter.FixIndex();
        }
        // The label is refreshed after the indices are fixed, so it shows the committed choice.
        SetResultLabel();
        UpdateRows ();
        CloseModal();
    }

    public void CloseClick() {
        foreach (FilterButtonListComponent filter in filters) {
            filter.RevertIndex();
        }
        CloseModal();
    }

    /// <summary>
    /// Selects the first option in each filter, passing true; the list is not reloaded until OK.
    /// </summary>
    public void ResetClick() {
        foreach (FilterButtonListComponent filter in filters) {
            filter.SelectOptionByIndex(0, true);
        }
    }

    public void UpdateRows() {
        list.LoadListRows ();
        list.ChangeRowsFadeInPanels (1.0f, true);
        StartCoroutine ("WaitAndResetPosition");
    }

    private IEnumerator WaitAndResetPosition(){
        // Waits one frame so the grid repositions after the reloaded rows exist.
        yield return 0;
        list.GridRepositionNow ();

    }

    /// <summary>
    /// Passes a row only if every filter accepts it and, when a key is set, its value for that key
    /// is among displayValues.
    /// </summary>
    public bool ShouldShow(Document _row) {
        foreach (FilterButtonListComponent filter in filters) {
            var rowShown = filter.ShouldShow(_row);
            if (!rowShown) return rowShown;
        }
        if (!String.IsNullOrEmpty(additionalFilterKey)) {
            return Array.IndexOf(displayValues, _row.s(additionalFilterKey, string.Empty)) >= 0;
        }
        return true;
    }

    /// <summary>
    /// There is no check for unchanged input, so every call reloads the list. An empty key turns
    /// the additional filter off.
    /// </summary>
    public void SetAdditionalFilter(string _key = "", string _values = "") {
        additionalFilterKey = _key;

        displayValues = _values.Split(',');

        UpdateRows();

    }

    /// <summary>
    /// Lists the current option of every filter that lacks hide_short_title, using short_title if
    /// present, otherwise title. Each name is followed by "・", and the trailing one is cut, so
    /// names A and B give the prefix plus "A・B".
    /// </summary>
    private void SetResultLabel() {
        bool isAnyResult = false;
        string resultLabelText = Localization.instance.Get("C_MULTIFILTERBUTTONLISTCOMPONENT_LABEL_DISP");
        foreach (FilterButtonListComponent filter in filters) {
            var option = filter.validOption;
            if (option.b("hide_short_title", false) == false) {
                resultLabelText += (option.has("short_title") == false) ? option.s("title", string.Empty) : option.s("short_title", string.Empty);
                resultLabelText += "・";
                isAnyResult = true;
            }
        }
        if (isAnyResult) resultLabelText = resultLabelText.Substring(0, resultLabelText.Length - 1);
        resultLabel.text = resultLabelText;
    }

    /// <summary>
    /// Returns a new list, leaving the input list unchanged.
    /// </summary>
    public List FilterListDocuments(List _documents) {

        List filteredDocs = new List();
        foreach (var doc in _documents) {
            if (ShouldShow(doc)) {
                filteredDocs.Add(doc);
            }
        }

        return filteredDocs;
    }
}
