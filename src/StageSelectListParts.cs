/*
 * A stage list with three tabs (normal stages, hard-mode stages and events), each read from a
 * cached document. Setting activeTabId to a new value moves the selection marker and reloads the
 * list. The ClickButton handlers set it, allowing tab 1 only when the "hard_mode_released"
 * constant is true and showing a modal otherwise. BeforeLoadListRows picks and filters the active
 * document, and LoadListRowsCore chooses the row prefab key for it.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Collections;

public class StageSelectListParts : ListParts {
    public GameObject selectedGo;
    public GameObject menuGo;
    List<Document> documents;    

    int _activeTabId = 0;
    public int activeTabId {
        get {
            return _activeTabId;
        }
        set {
            // Setting the current tab again does nothing, so repeated clicks don't reload.
            if(_activeTabId != value) {
                _activeTabId = value;
                UpdateButtonDisplay();
                UpdateContents();
            }
        }
    }

    void ClickButton1() {
        activeTabId = 0;
    }

    void ClickButton2() {
        if (SingletonAppMonoBehaviour<Common>.instance.cache.consts.b("hard_mode_released")) {
            activeTabId = 1;
        } else {
            SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(Localization.instance.Get("COMMON_TITLE_SORRY"), Localization.instance.Get("COMMON_FUNCTION_WILL_RELEASE"));
        }
    }

    void ClickButton3() {
        activeTabId = 2;
    }

    public override IEnumerator OnPrepare() {
        // Writes the backing field directly, returning to tab 0 without the property's reload.
        _activeTabId = 0;
        yield break;
    }

    public override Document BeforeLoadListRows(Document _document) {
        this.documents = new List<Document> {
            common.cache.Get("stages"),
            common.cache.Get("hard_mode_stages"),
            common.cache.Get("events")
        };
        menuGo.SetActive(true);
        UpdateButtonDisplay();
        // The list order must match the tab ids 0, 1 and 2.
        return FilterDocuments(documents[activeTabId]);
    }

    private Document FilterDocuments(Document _document) {
        switch (activeTabId) {
        case 0:
            return ListFilterComponent.BeforeLoadListRows(_document, "id", "user", "stage_id");
        case 1:
            return ListFilterComponent.BeforeLoadListRows(_document, "id", "user", "hard_mode_stage_id");
        case 2:
            // Event documents are not filtered.
            return _document;
        default:
            return _document;
        }
    }

    protected override bool resetPositionWhenLoad {
        get {
            return true;
        }
    }

    public override void LoadListRowsCore(Document _document, Document _rowOption) {
        if (activeTabId != 2) {
            this.rowPrefabNameKey = "row_prefab_name";
            this.InitDraggablePanel();
            base.LoadListRowsCore(_document, _rowOption);
        } else {
            this.rowPrefabNameKey = "event_row_prefab_name";
            this.InitDraggablePanel();
            // Event rows get an empty row option instead of the given one.
            base.LoadListRowsCore(_document, new Document());
        }
    }

    public void UpdateContents() {
        LoadListRows();
        // Reloads the rows of the active tab and fades them in with 1f.
        ChangeRowsFadeInPanels(1f);
    }

    public void UpdateButtonDisplay() {
        float delay = 0.05f;
        selectedGo.SetActive(true);
        colliderGo.SetActive(true);
        // The marker is tweened over 0.05 seconds to x = -95, -30 or 36 for tabs 0 to 2. Any other
        // id leaves it where it is.
        switch(activeTabId) {
            case 0:
                TweenPosition.Begin(selectedGo, delay, new Vector3(-95f, 29f, -1f));
                break;
            case 1:
                TweenPosition.Begin(selectedGo, delay, new Vector3(-30f, 29f, -1f));
                break;
            case 2:
                TweenPosition.Begin(selectedGo, delay, new Vector3(36f, 29f, -1f));
                break;
        }
    }
}
