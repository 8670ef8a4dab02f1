/*
 * Builds a modal of filter rows plus a sort selector for a list, and filters and sorts that list's
 * documents. It also saves the chosen sort per page type in PlayerPrefs. OnLoadOption must run
 * first: it restores the saved sort, wires the sort modal callback, creates one
 * FilterButtonListComponent per configured option and sizes the modal to fit. ButtonClick
 * snapshots the current sort, OkClick commits both the filters and the sort, and CloseClick
 * reverts them. FilterAndSort keeps the documents that pass every filter and the optional
 * key/value filter, then orders them by the selected sort. The base_sort keys break ties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using List = System.Collections.Generic.List<Document>;

public class MultiFilterAndSorterButtonListComponent : ListComponentBase
{
    /// <summary>
    /// Root of the modal. It is activated on open and deactivated after the zoom-out tween starts
    /// on close.
    /// </summary>
    public GameObject modalBaseGo;
	public GameObject modalGo;
    public GameObject overlayGo;

    public GameObject rowPrefab;

    public UIGrid grid;

    public UILabel resultLabel;
    public SelectModal sortSelectModal;

    /// <summary>
    /// The "SortOption" document. Its "options" list holds the sort choices, and it also supplies
    /// "default_index", "confirm_text" and the optional "base_sort" tie-break keys.
    /// </summary>
    public Document selectModalOption;

    /// <summary>
    /// The currently selected sort option. The sort modal callback replaces it as soon as a choice
    /// is tapped, before OK, which is why CloseClick restores beforeSortDocument.
    /// </summary>
    public Document validOption;
    /// <summary>
    /// Position in selectModalOption's "options" list, used once at load to pick the starting
    /// validOption.
    /// </summary>
    private int sortCurrentIndex;
    public UIImageButton filterButton;
    public UIImageButton resetButton;
    public UILabel countLabel;
    public UILabel confirmLabel;
    /// <summary>
    /// Replaced with a new list in LoadListRows, holding one filter per created modal row.
    /// </summary>
    public List<FilterButtonListComponent> filters = new List<FilterButtonListComponent>();
    /// <summary>
    /// When non-empty, a row must also have this key's string value among displayValues to be
    /// shown.
    /// </summary>
    private string additionalFilterKey = string.Empty;
    public Transform backgroundTr;
    public Transform closeButtonTr;
    public Transform buttonsTr;

    string[] displayValues;
    /// <summary>
    /// The unsplit value string, kept so SetAdditionalFilter can skip a repeated call with the same
    /// key and values.
    /// </summary>
    string displayValuesOriginal;

    /// <summary>
    /// Snapshot of validOption taken when the modal opens, restored by CloseClick.
    /// </summary>
    private Document beforeSortDocument = new Document();

    public override void OnPrepareReshow() {
        foreach (FilterButtonListComponent fbl in filters) {
            fbl.OnPrepareReshow();
        }
    }
    public override void OnLoadOption() {
		// Resets the modal base to world x and y of 0 while keeping its z.
		Vector3 basePos = modalBaseGo.transform.position;
		basePos.x = 0f;
		basePos.y = 0f;
		modalBaseGo.transform.position = basePos;
        selectModalOption = option.doc("SortOption");
		// One saved sort per page type, so each page remembers its own choice.
		string sortIndexKey = string.Format("sort_index2_{0}", list.page.type);
        sortCurrentIndex = selectModalOption.i("default_index", 0);
		// A saved index wins over default_index. If the options list has since shrunk, the index
		// is clamped and written back; for example, a saved 7 with 4 options becomes 3.
		if (PlayerPrefs.HasKey(sortIndexKey)) {
			sortCurrentIndex = PlayerPrefs.GetInt(sortIndexKey);
			if (selectModalOption.docs("options").Count <= sortCurrentIndex) {
				sortCurrentIndex = selectModalOption.docs("options").Count - 1;
				PlayerPrefs.SetInt(sortIndexKey, sortCurrentIndex);
				PlayerPrefs.Save();
			}
		} else {
			PlayerPrefs.SetInt (sortIndexKey, sortCurrentIndex);
			PlayerPrefs.Save();
		}
        validOption = selectModalOption.docs("options")[sortCurrentIndex];

		// The callback updates the selection and highlight immediately; persisting it is left to
		// OkClick.
		sortSelectModal.Init(selectModalOption, (_doc) => {
			validOption = _doc;
			UpdateSortListColor();
		});

		UpdateSortListColor();

        // Rows must exist before the loop below, because LoadListRows is what fills filters.
        LoadListRows ();

        foreach (FilterButtonListComponent fbl in filters) {
            fbl.OnLoadOption();
        }
        // Runs after the filters have loaded their options, since it reads each filter's IsDefault
        // and validOption.
        UpdateButtons();

		string cautionDoc = selectModalOption.s("confirm_text", string.Empty);
		// With confirm text present, the count label sits 18 units below the confirm label instead
		// of 5, leaving room for the text.
		if (cautionDoc != string.Empty) {
			confirmLabel.text = cautionDoc;
			countLabel.gameObject.transform.localPosition = confirmLabel.gameObject.transform.localPosition + new Vector3(0f, -18.0f, 0f);
		} else {
			confirmLabel.text = string.Empty;
			countLabel.gameObject.transform.localPosition = confirmLabel.gameObject.transform.localPosition + new Vector3(0f, -5.0f, 0f);
		}
    }

    /// <summary>
    /// Tints the sort row whose "index" field matches validOption's "index" pale yellow and every
    /// other row white. Rows are matched by position, so sortSelectModal.rows must follow the order
    /// of "options".
    /// </summary>
    void UpdateSortListColor() {
        int index = 0;
        foreach (Document opDoc in selectModalOption.docs("options")) {
            if (opDoc.i("index", 0) == validOption.i("index", 0)) {
                sortSelectModal.rows[index].transform.Find("SortImageSprite").GetComponent<UISlicedSprite>().color = new Color(0.996f, 0.996f, 0.631f, 1f);
            } else {
                sortSelectModal.rows[index].transform.Find("SortImageSprite").GetComponent<UISlicedSprite>().color = new Color(1f, 1f, 1f, 1f);
            }
            index++;
        }
    }

    private void LoadListRows() {
        // The layout is designed for 5 rows, and hightMinus is how many fewer there are (0 for 5
        // or more). With 3 options it is 2: background height 402.5, grid y 37.5, close button y
        // 97.5, buttons y -67.5.
        int hightMinus = 5 - option.docs("options").Count;
        if (option.docs("options").Count > 5) hightMinus = 0;
        backgroundTr.localScale = new Vector3(backgroundTr.localScale.x, 522.5f - hightMinus*30f*2f, backgroundTr.localScale.z);
        grid.transform.localPosition = new Vector3(grid.transform.localPosition.x, (67.5f - hightMinus*15f), grid.transform.localPosition.z);
        closeButtonTr.localPosition = new Vector3(closeButtonTr.localPosition.x, 127.5f - hightMinus * 15f, closeButtonTr.localPosition.z);
        buttonsTr.localPosition = new Vector3(buttonsTr.localPosition.x, -97.5f + hightMinus * 15f, buttonsTr.localPosition.z);
        filters = new List<FilterButtonListComponent>();
        int count = 0;

        // The loop variable shadows the option field, so inside the loop option is the per-row
        // document.
        foreach (Document option in option.docs("options")) {
            GameObject rowGo = Common.instance.InstantiateByRatio (rowPrefab);
            rowGo.transform.parent = grid.transform;
            rowGo.transform.localScale = Vector3.one;
            rowGo.transform.localPosition = Vector3.zero;
            // Rows are named 0, 1, 2… in creation order.
            rowGo.name = (count++).ToString();
            rowGo.SetActive (true);

            UILabel titleLbl = rowGo.transform.FindChild("Title").GetComponent<UILabel>();
            titleLbl.text = option.s("title", string.Empty);

            // Takes the first FilterButtonListComponent under the row, including inactive ones.
            FilterButtonListComponent filter = rowGo.GetComponentsInChildren<FilterButtonListComponent> (true) [0];
            filter.option = option;
            filter.list = list;
			filter.loadImmediate = false;
            filter.filterAndSorter = this;
            // Each click on a filter recounts matches live, before anything is committed.
            filter.OnClickCallback = () => UpdateCountLabel();

            filters.Add (filter);
        }

        grid.repositionNow = true;
    }

	/// <summary>
	/// Loads the full document list and runs the current, uncommitted filter and sort state over
	/// it, then shows the matched count against the total.
	/// </summary>
	private void UpdateCountLabel() {
		List docs = list.LoadListDocs();
		int count = FilterAndSort(docs).Count;
		countLabel.text = string.Format(Localization.instance.Get("C_MULTIFILTERBUTTONLISTCOMPONENT_COUNT_LABEL_DISP"), count, docs.Count);
	}

    public void ButtonClick() {
        modalBaseGo.SetActive(true);
        list.common.TweenZoomIn (modalGo, overlayGo, null);
		// Snapshot for CloseClick, taken before the user can change the sort.
		beforeSortDocument = validOption;
		UpdateSortListColor ();
        UpdateCountLabel();
    }

    /// <summary>
    /// Builds the summary label from the filters that are not at their default, preferring
    /// short_title over title and joining names with the localized delimiter. The filter button is
    /// shown when every filter is default, and the reset button otherwise.
    /// </summary>
    private void UpdateButtons() {
        bool isAllDefault = true;
        string resultLabelText = Localization.instance.Get("C_MULTIFILTERBUTTONLISTCOMPONENT_LABEL_DISP");
        foreach (FilterButtonListComponent filter in filters) {
            if (filter.IsDefault() == false) {
                // The delimiter goes before each name after the first, never before the first.
                if(isAllDefault == false) resultLabelText += Localization.instance.Get("COMMON_WORD_DELIMITER");
                isAllDefault = false;
                resultLabelText += (filter.validOption.has("short_title") == false) ? filter.validOption.s("title", string.Empty) : filter.validOption.s("short_title", string.Empty);
            }
        }
        if (isAllDefault) {
            filterButton.gameObject.SetActive(true);
            resetButton.gameObject.SetActive(false);
        }
        else {
            filterButton.gameObject.SetActive(false);
            resetButton.gameObject.SetActive(true);
        }
        // Text longer than 12 characters keeps its first 12 and gains "...", so a 15-character
        // summary shows 12 plus the ellipsis.
        if (resultLabelText.Length > 12) resultLabelText = resultLabelText.Substring(0, 12) + "...";
        resultLabel.text = resultLabelText;
        UpdateCountLabel();
    }

    void CloseModal() {
        list.common.TweenZoomOut (modalGo, overlayGo, null);
        modalBaseGo.SetActive (false);
    }

    /// <summary>
    /// Commits the selection: saves the sort, fixes each filter's index, reloads the list, closes
    /// the modal and refreshes the summary.
    /// </summary>
    public void OkClick() {
		string sortIndexKey = string.Format("sort_index2_{0}", list.page.type);
		PlayerPrefs.SetInt(sortIndexKey, validOption.i("index", 0));

        foreach (FilterButtonListComponent filter in filters) {
            filter.FixIndex();
        }
        UpdateRows ();
        CloseModal();
        UpdateButtons();
    }

    public void CloseClick() {
        foreach (FilterButtonListComponent filter in filters) {
            filter.RevertIndex();
        }

		// Filters are reverted above; this restores the sort chosen before the modal opened.
		validOption = beforeSortDocument;
        CloseModal();
    }

    /// <summary>
    /// Selects the first option in every filter without committing or reloading; the change takes
    /// effect on OK.
    /// </summary>
    public void ResetClick() {
        foreach (FilterButtonListComponent filter in filters) {
            filter.SelectOptionByIndex(0);
        }
        UpdateCountLabel();
    }

    /// <summary>
    /// Unlike ResetClick, passes true to each filter, then refreshes the summary and reloads the
    /// list at once.
    /// </summary>
    public void ResetAndUpdateRows() {
        foreach (FilterButtonListComponent filter in filters) {
            filter.SelectOptionByIndex(0, true);
        }
        UpdateButtons();
        UpdateRows();
    }

    /// <summary>
    /// Reloads and fades in the list rows, then repositions the grid a frame later.
    /// </summary>
    public void UpdateRows() {
        list.LoadListRows ();
        list.ChangeRowsFadeInPanels (1.0f, true);
        StartCoroutine ("WaitAndResetPosition");
    }

    private IEnumerator WaitAndResetPosition(){
        // Waits one frame so the grid repositions after the new rows exist.
        yield return 0;
        list.GridRepositionNow ();
        if(list.draggablePanel != null)list.draggablePanel.ResetPosition ();
    }

    /// <summary>
    /// A row is shown only if every filter accepts it; the first refusal returns false. With no
    /// list passed, this component's own filters are used. For example, with additional values
    /// "a,b", a row whose key holds "c" is hidden.
    /// </summary>
    public bool ShouldShow(Document _row, List<FilterButtonListComponent> _filters = null) {
        if (_filters == null) {
            _filters = filters;
        }

        foreach (FilterButtonListComponent filter in _filters) {
            var rowShown = filter.ShouldShow(_row);
            if (!rowShown) return rowShown;
        }
        if (!String.IsNullOrEmpty(additionalFilterKey)) {
            return Array.IndexOf(displayValues, _row.s(additionalFilterKey, string.Empty)) >= 0;
        }
        return true;
    }

    public void SetAdditionalFilter(string _key = "", string _values = "") {
        // An identical key and value pair leaves everything unchanged and skips the reload. An
        // empty key turns the additional filter off.
        if (additionalFilterKey == _key && displayValuesOriginal == _values) {
            return;
        }
        
        additionalFilterKey = _key;

        displayValuesOriginal = _values;
        displayValues = _values.Split(',');

        UpdateRows();
    }

    /// <summary>
    /// Returns a new list of the accepted documents, sorted in place by SortList.
    /// </summary>
    public List FilterAndSort(List _documents, List<FilterButtonListComponent> _filters = null) {

        List filteredDocs = new List();
        foreach (var doc in _documents) {
            if (ShouldShow(doc, _filters)) {
                filteredDocs.Add(doc);
            }
        }

        var sortedDocs = SortList(filteredDocs);

        return sortedDocs;
    }

    /// <summary>
    /// Compares by validOption's key and order first, then by each base_sort entry in its listed
    /// order, moving on to the next key until one of them differs.
    /// </summary>
    List SortList(List docs) {
        string sortKey = validOption.s("key", string.Empty);
        string sortOrder = validOption.s("order", string.Empty);
		List sortBaseDocs = new List();
		if (selectModalOption.has("base_sort")) {
			sortBaseDocs = selectModalOption.docs("base_sort");
		}
        docs.Sort((_doc1, _doc2) => {
            var rlt = SortBy(sortKey, sortOrder, _doc1, _doc2);
            if (rlt != 0) {
                return rlt;
            }
            foreach (var doc in sortBaseDocs) {
                rlt = SortBy(doc.s("key", string.Empty), doc.s("order", string.Empty), _doc1, _doc2);
                if (rlt != 0) {
                    return rlt;
                }
            }
            // Full ties return 0; the sort is not stable, so rows that compare equal on every key
            // have no fixed order.
            return 0;
        });
        return docs;
    }

    /// <summary>
    /// Returns -1, 0 or 1 by the given order. Missing values read as 0, empty or false, and an
    /// unknown order string returns 0, so that key does not affect ordering.
    /// </summary>
    int SortBy(string _sortKey, string _order, Document _doc1, Document _doc2) {
        switch (_order) {
            case "asc":
                {
                    var value1 = _doc1.f(_sortKey, 0);
                    var value2 = _doc2.f(_sortKey, 0);
                    if (value1 < value2) {
                        return -1;
                    }
                    if (value1 > value2) {
                        return 1;
                    }
                }
                break;
            case "desc":
                {
                    var value1 = _doc1.f(_sortKey, 0);
                    var value2 = _doc2.f(_sortKey, 0);
                    // In descending order a value of -1 goes before all others instead of last;
                    // for example, 5, -1, 3 sorts to -1, 5, 3.
                    if (value1 == -1 || value2 == -1) {
                        if (value1 == value2) return 0;
                        if (value1 == -1) return -1;
                        if (value2 == -1) return 1;
                    }

                    if (value1 < value2) {
                        return 1;
                    }
                    if (value1 > value2) {
                        return -1;
                    }
                }
                break;
            case "int_asc":
                {
                    // Same as "asc", but values are read through l instead of f.
                    var value1 = _doc1.l(_sortKey, 0);
                    var value2 = _doc2.l(_sortKey, 0);
                    if (value1 < value2) {
                        return -1;
                    }
                    if (value1 > value2) {
                        return 1;
                    }
                }
                break;
            case "int_desc":
                {
                    var value1 = _doc1.l(_sortKey, 0);;
                    var value2 = _doc2.l(_sortKey, 0);
                    if (value1 == -1 || value2 == -1) {
                        if (value1 == value2) return 0;
                        if (value1 == -1) return -1;
                        if (value2 == -1) return 1;
                    }

                    if (value1 < value2) {
                        return 1;
                    }
                    if (value1 > value2) {
                        return -1;
                    }
                }
                break;
            case "string_asc":
                {
                    var value1 = _doc1.s(_sortKey, string.Empty);
                    var value2 = _doc2.s(_sortKey, string.Empty);
                    // Compares with the ja-JP culture and IgnoreKanaType, so hiragana and katakana
                    // spellings of the same text compare equal.
                    return string.Compare(value1, value2, new System.Globalization.CultureInfo("ja-JP"), System.Globalization.CompareOptions.IgnoreKanaType);
                }
            case "string_desc":
                {
                    var value1 = _doc1.s(_sortKey, string.Empty);
                    var value2 = _doc2.s(_sortKey, string.Empty);
                    return string.Compare(value1, value2, new System.Globalization.CultureInfo("ja-JP"), System.Globalization.CompareOptions.IgnoreKanaType) * (-1);
                }
            case "true":
                {
                    // Rows whose value is true go first; "false" below does the reverse.
                    var value1 = _doc1.b(_sortKey, false);
                    var value2 = _doc2.b(_sortKey, false);
                    if(value1 && value2 == false) {
                        return -1;
                    }
                    if(value1 == false && value2) {
                        return 1;
                    }
                }
                break;
            case "false":
                {
                    var value1 = _doc1.b(_sortKey, false);
                    var value2 = _doc2.b(_sortKey, false);
                    if(value1 == false && value2) {
                        return -1;
                    }
                    if(value1 && value2 == false) {
                        return 1;
                    }
                }
                break;
        }
        return 0;
    }
}
