/*
 * Drives an album list in two modes, "index" and "gallery", taken from the page message or
 * defaulting to "index". On a mode change every row is deselected and its overlay hidden, and only
 * when reloadFlag is set are the buttons, footer text and extra filter of the list's multi filter
 * component updated. Row clicks open a detail page in index mode or the gallery in gallery mode,
 * and always stop the event from reaching later components or the row option's page action.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// アルバムパレット編集シーン用
/// </summary>
public class MonsterAlbumButtonsListComponent : ButtonsListComponentBase
{
    public UIImageButton indexButton;
    public UIImageButton galleryButton;
    private int selectedRowsCount;

    /// <summary>
    /// Starts true so the first OnModeChanged after loading sets up the buttons; the button
    /// handlers set it again to force a refresh.
    /// </summary>
    private bool reloadFlag = true;
    public List<Document> selectedDocuments = new List<Document>();

    private MultiFilterAndSorterButtonListComponent multiFilter_;
    /// <summary>
    /// Searches the list components on first use and keeps the last matching one; if none matches,
    /// the search runs again on every access.
    /// </summary>
    private MultiFilterAndSorterButtonListComponent multiFilter {
        get {
            if (this.multiFilter_ == null) {
                foreach (ListComponentBase component in this.list.components) {
                    if (component is MultiFilterAndSorterButtonListComponent) {
                        multiFilter_ = (MultiFilterAndSorterButtonListComponent)component;
                    }
                }
            }
            return this.multiFilter_;
        }
    }

    void Initialize()
    {
        list.ResetPosition();
        this.selectedDocuments = new List<Document>();
    }
    
    public override void OnLoadOption()
    {
        if (list.page.pageMessage.data.ContainsKey("mode")) {
            mode = list.page.pageMessage.data["mode"];
        } else {
            mode = "index";
        }
        OnModeChanged();
    }
    public override void OnPrepareReshow()
    {
        list.common.header.UpdateLeftLabel(GetHeaderLeftLabelText());
    }

    public override void AfterLoadListRows()
    {
        list.common.header.UpdateLeftLabel(GetHeaderLeftLabelText());
    }
    
    public override void AfterLoadListRow(ListRowBase _row)
    {
        OnModeChangeForRow(_row);
    }

    public override void OnModeChanged()
    {
        foreach (ListRowBase row in list.rows)
        {
            OnModeChangeForRow(row);
        }
        
        if (reloadFlag) {
            UpdateButtonDisplay();
        }
        
        // Cleared after each pass, so row-driven calls such as OnRequireDocumentUpdated only reset
        // rows and leave buttons and filter as they are.
        reloadFlag = false;
    }
    
    private void UpdateButtonDisplay()
    {
        switch (mode)
        {
        case "index":
            SetButtonState(this.indexButton, true, false);
            SetButtonState(this.galleryButton, true, true);
            this.list.common.footer.UpdateDescription(Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_INFO_MONSTER_LIST"));
            this.selectedDocuments = new List<Document>();
            // Index mode drops the extra filter, while gallery mode limits the list to documents
            // whose is_showable is true.
            this.multiFilter.SetAdditionalFilter(string.Empty, string.Empty);
            break;
        case "gallery":
            SetButtonState(this.indexButton, true, true);
            SetButtonState(this.galleryButton, true, false);
            this.list.common.footer.UpdateDescription(Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_INFO_MONSTER_GALLERY"));
            this.multiFilter.SetAdditionalFilter("is_showable", "true");
            this.selectedDocuments = new List<Document>();
            break;
        }
    }

    public void OnModeChangeForRow(ListRowBase _row)
    {
        bool reloadBg;
        switch (mode)
        {
        case "index":
        case "gallery":
            reloadBg = _row.ChangeSelectCondition(false);
            _row.UpdateOverlayCondition(false, "", 1, true);
            break;
        }
    }

    public override void OnRequireDocumentUpdated(string _transactionId, string _key)
    {
        // Document updates are ignored in index mode; in gallery mode they reapply the per-row
        // reset.
        if (this.mode == "index") {
            return;
        }
        OnModeChanged();
    }

    public override bool RowClick(ListRowBase _row)
    {
        switch (mode)
        {
        case "index":
            if (_row.document.has("album_detail_message")) {
                PageMessage sendParam = new PageMessage(_row.document.s("album_detail_message"));
                SingletonAppMonoBehaviour<Common>.instance.ShowPage(sendParam);
                this.list.common.audioManager.PlaySE("sound/S-1");
            }
            break;
        case "gallery":
            GalleryParts.Show(GalleryParts.TargetType.Monster, this.transform, ((AlbumSelectParts)list).filteredDocuments, _row.document);
            break;
        }
        // Returning false stops propagation, so neither later components nor the row option's
        // RowClick action run.
        return false;
    }

    public override bool RowLongPress(ListRowBase _row)
    {
        // Long press does nothing in index mode or on a row with an empty document; otherwise it
        // opens the detail page like an index click, but without the sound.
        if (this.mode == "index") { return false; }
        if (_row.document.Count <= 0) { return false; }
        if (_row.document.has("album_detail_message")) {
            PageMessage sendParam = new PageMessage(_row.document.s("album_detail_message"));
            SingletonAppMonoBehaviour<Common>.instance.ShowPage(sendParam);
        }
        return false;
    }

    private void IndexButton()
    {
        mode = "index";
        reloadFlag = true;
        OnModeChanged();
    }
    
    private void GalleryButton()
    {
        mode = "gallery";
        reloadFlag = true;
        OnModeChanged();
    }

    private string GetHeaderLeftLabelText()
    {
        Document cacheData = list.common.cache.Get(list.option.s("data_key"));
        int partiallyMonstersCount =
            (from doc in cacheData.docList where !doc.b("hide", false) select doc).Count();
        string totalMonstersCount = cacheData.docList.Count.ToString();

        return string.Format(Localization.instance.Get("COMMON_FORMAT_MONSTER_NUM"), partiallyMonstersCount, totalMonstersCount);
    }
}
