/*
 * A ListParts variant that fills its rows from a cached document chosen by dataKey. LoadListRows
 * hides the empty-state object, clears the rows and reads dataKey from the option's "data_key"
 * when it is empty. It stops on an empty or "-" key; otherwise it builds the rows, schedules
 * UpdateContentsDelay and repositions the grid. ShowNoRecordLabelGo reveals noRecordGo.
 */
using UnityEngine;

public class SkillListParts : ListParts {

    public int totalCount = 0;

    private ButtonsListComponentBase _component;
    public GameObject noRecordGo;

    protected override bool ShowNoRecordLabelGo() {
        noRecordGo.SetActive(true);
        return true;
    }

    protected override bool FilterByList(Document _doc) {
        return false;
    }

    public override void LoadListRows() {
        noRecordGo.SetActive(false);
        if (draggablePanel.transform.localPosition == Vector3.zero) {
            draggablePanel.transform.localPosition = new Vector3(0f, 0f, 0f);
        }

        draggablePanel.DisableSpring();
        RemoveListRows();

        if (this.dataKey == string.Empty) {
            this.dataKey = this.option.s("data_key", string.Empty);
        }

        if (this.dataKey == string.Empty || this.dataKey == "-") return;

        var _document = common.cache.Get(this.dataKey);
        // Counted before BeforeLoadListRows, so it is the unfiltered total.
        totalCount = _document.Count;
        var _rowOption = this.option.doc("row_config");
        _document = this.BeforeLoadListRows(_document);
        this.LoadListRowsCore(_document, _rowOption);
        this.AfterLoadListRows();
        page.common.StartPageCoroutine(UpdateContentsDelay());

        GridRepositionNow();
        AfterGridReposition();
    }
}
