/*
 * Builds and runs a scrollable list on a page from the part's option document. It creates optional
 * list components from prefabs, then turns the cached document named by the data key into row
 * objects under an NGUI grid. Loading a list runs these steps in order: each component's
 * BeforeLoadListRows hook, sorting, reversing and filtering in LoadListRowsCore, the components'
 * AfterLoadListRows hooks, a coroutine that fills row contents in batches, a grid reposition
 * request, and finally marking the rows loadable. Components are shared hooks that can reshape the
 * data and react to each loaded row. Each frame, rows far from the visible area are deactivated,
 * and rows coming back into range fade in.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class ListParts : PagePartsBase
{
    /// <summary>
    /// Optional collider object. On first show it is enabled and sized from the "collider" option,
    /// and it is hidden when that option is absent.
    /// </summary>
    public GameObject colliderGo;

    /// <summary>
    /// Cache key of the source document. When empty it is filled lazily from the "data_key" option,
    /// and the value "-" means the list has no data.
    /// </summary>
    public string dataKey;
    /// <summary>
    /// Rows currently built. RemoveListRows destroys them and replaces this with a new list instead
    /// of clearing it.
    /// </summary>
    public List<ListRowBase> rows = new List<ListRowBase>();
    public List<ListComponentBase> components = new List<ListComponentBase>();
    /// <summary>
    /// Panels of the current rows, rebuilt together with rows and merged into FadeInPanels.
    /// </summary>
    public List<UIPanel> rowsFadeInPanels = new List<UIPanel>();
    public List<UIPanel> componentsFadeInPanels = new List<UIPanel>();

    public BoxCollider maskedCollider;

    public UIGrid grid;
    public UIDraggablePanel draggablePanel;
    public UIScrollBar verticalScrollBar;
    public UIScrollBar horizonScrollBar;

    /// <summary>
    /// Filled from the "no_record_modal" option in OnLoadOption and shown by ShowNoRecordModal.
    /// </summary>
    public string noRecordModalTitle = string.Empty;
    public string noRecordModalBody = string.Empty;

    /// <summary>
    /// Option keys read for the row prefab path and the grid cell size. They are protected, so a
    /// subclass can change which keys are read.
    /// </summary>
    protected string rowPrefabNameKey = "row_prefab_name";
    protected string cellHeightKey = "cell_height";
    protected string cellWidthKey = "cell_width";

    public bool waitingForRelease = false;

    /// <summary>
    /// When true, UpdateContentsDelay calls ResetPosition after each row it processes.
    /// </summary>
    protected virtual bool resetPositionWhenLoad { get { return false; } }

    /// <summary>
    /// Returns a new list each call: the part's own panels, then the row panels, then the component
    /// panels.
    /// </summary>
    public override List<UIPanel> FadeInPanels()
    {
        var _panels = new List<UIPanel>();
        _panels.AddRange(fadeInPanels);
        _panels.AddRange(rowsFadeInPanels);
        _panels.AddRange(componentsFadeInPanels);
        return _panels;
    }

    /// <summary>
    /// On first show, sets up the scroll panel, no-record text, collider and components, then loads
    /// rows unless "manual_load" is true. On later shows it only fades rows back in and tells
    /// button components the mode changed.
    /// </summary>
    public override void OnLoadOption()
    {
        if (!firstTimeShow)
        {
            ChangeRowsFadeInPanels(1.0f, true);
            foreach (var _component in components)
            {
                if (_component is ButtonsListComponentBase)
                {
                    (_component as ButtonsListComponentBase).OnModeChanged();
                }
            }
            return;
        }

        // draggable panel
        if (draggablePanel != null)
        {
            InitDraggablePanel();
        }

        // no record modal
        if (option.has("no_record_modal"))
        {
            var _option = option.doc("no_record_modal");
            noRecordModalTitle = _option.s("title", string.Empty);
            // Option text stores line breaks as a backslash followed by n. They are turned into
            // real newlines here.
            noRecordModalBody = _option.s ("body", string.Empty).Replace ("\\n", "\n");
        }
        else if (noRecordModalBody == string.Empty)
        {
            // The localized default applies only when the field has no body already set.
            noRecordModalBody = Localization.instance.Get("C_LISTPARTS_STATE_LIST_NO_DATA");
        }

        // collider
        if (colliderGo != null)
        {
            if (option.has("collider"))
            {
                colliderGo.SetActive(true);
                this.UpdateWidgetTransform(option.doc("collider"), colliderGo.GetComponent<BoxCollider>());
                var _p = colliderGo.transform.localPosition;
                // Collider depth comes from the option's "z" value and defaults to 1.
                _p.z = option.doc("collider").f("z", 1.0f);
                colliderGo.transform.localPosition = _p;
            }
            else
            {
                colliderGo.SetActive(false);
            }
        }

        // Components must exist before rows load, because row loading runs their hooks and looks
        // among them for filter components.
        AddListComponents();

        if (!option.b("manual_load", false))
        {
            LoadListRows();
        }

        ChangeRowsFadeInPanels(1.0f, true);
    }

    /// <summary>
    /// Creates one component for each entry of the "components" option and names it after the entry
    /// key. Entries whose prefab path does not load are skipped without notice.
    /// componentsFadeInPanels is reset here, but components is appended to.
    /// </summary>
    public void AddListComponents()
    {
        componentsFadeInPanels = new List<UIPanel>();
        if (option.has("components"))
        {
            foreach (var _keyValue in option.docHash("components"))
            {
                if (_keyValue.Value.has("data_key"))
                {
                    var _doc = common.cache.Get(_keyValue.Value.s("data_key", string.Empty));
                    // The entry is skipped when the flag named by show_key is false or missing in
                    // that cached document. If show_key is absent, data_key alone does not skip
                    // anything.
                    if (_keyValue.Value.has("show_key") && (!_doc.b(_keyValue.Value.s("show_key", string.Empty), false)))
                    {
                        continue;
                    }
                }

                var _prefab = _keyValue.Value.s("prefab", string.Empty);
                var _loadedPrefab = (GameObject)Resources.Load(_prefab);
                if (_loadedPrefab)
                {
                    var _componentGo = (GameObject)common.InstantiateByRatio(_loadedPrefab);
                    _componentGo.name = _keyValue.Key;
                    var _componentInstance = _componentGo.GetComponent<ListComponentBase>();
                    _componentInstance.list = this;
                    _componentInstance.SetOption(_keyValue.Value);
                    components.Add(_componentInstance);
                    componentsFadeInPanels.AddRange(_componentInstance.fadeInPanels);
                }
            }
        }
    }

    /// <summary>
    /// Hides rows at once without animation and lets each component prepare before the page is
    /// shown again. It completes in a single step.
    /// </summary>
    public override IEnumerator OnPrepareReshow()
    {
        ChangeRowsFadeInPanels(0.0f, false);
        foreach (var _component in components)
        {
            _component.OnPrepareReshow();
        }

        yield break;
    }

    /// <summary>
    /// Fades rows out with animation, then waits 0.1 seconds before disposal continues.
    /// </summary>
    public override IEnumerator OnDispose()
    {
        ChangeRowsFadeInPanels(0.0f, true);
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Reacts to an updated cached document. Keys listed in "ignore_updated" are always ignored.
    /// Keys listed in "backgrond_updated" are ignored while the current page has this page's name.
    /// Otherwise components are notified, rows are rebuilt unless "manual_load" is set, and rows
    /// fade in if this page is current.
    /// </summary>
    public override IEnumerator OnRequireDocumentUpdated(string _transactionId, string _key)
    {
        foreach (var _ignoreKey in option.strs("ignore_updated"))
        {
            if (_ignoreKey == _key)
            {
                yield break;
            }
        }

        foreach (var _ignoreKey in option.strs("backgrond_updated"))
        {
            if (_ignoreKey == _key && page.name == Common.instance.currentPage.name)
            {
                yield break;
            }
        }

        foreach (var _component in components)
        {
            _component.OnRequireDocumentUpdated(_transactionId, _key);
        }

        if (!option.b("manual_load", false))
        {
            LoadListRows();
        }

        if (common.currentPage == page)
        {
            ChangeRowsFadeInPanels(1.0f, true);
        }

        yield break;
    }

    public virtual void RemoveListRows()
    {
        foreach (var _row in rows)
        {
            // DestroyImmediate removes each row at once, so when LoadListRows repositions the grid
            // in the same frame, only the new rows are its children.
            Object.DestroyImmediate(_row.gameObject);
        }
        rows = new List<ListRowBase>();
        rowsFadeInPanels = new List<UIPanel>();
    }

    /// <summary>
    /// Returns the cached document's children as they are, without component hooks, sorting or
    /// filtering. Returns an empty list when there is no usable data key.
    /// </summary>
    public List<Document> AllRows()
    {
        if (dataKey == string.Empty)
        {
            dataKey = option.s("data_key", string.Empty);
        }

        if (dataKey == string.Empty || dataKey == "-")
        {
            return new List<Document>();
        }

        return common.cache.Get(dataKey).docs();
    }

    /// <summary>
    /// Returns the documents after the components' BeforeLoadListRows hooks but before sorting,
    /// reversing and filtering. No rows are built.
    /// </summary>
    public virtual List<Document> LoadListDocs()
    {
        if (dataKey == string.Empty)
        {
            dataKey = option.s("data_key", string.Empty);
        }

        if (dataKey == string.Empty || dataKey == "-")
        {
            return new List<Document>();
        }

        var _document = common.cache.Get(dataKey);

        _document = BeforeLoadListRows(_document);

        return _document.docList;
    }

    public virtual void LoadListRows()
    {
        // Old rows are removed first, even when the key turns out to be empty or "-", so such a
        // list ends up with no rows.
        RemoveListRows();

        if (dataKey == string.Empty)
        {
            dataKey = option.s("data_key", string.Empty);
        }

        if (dataKey == string.Empty || dataKey == "-")
        {
            return;
        }

        var _document = common.cache.Get(dataKey);
        var _rowOption = option.doc("row_config");

        _document = BeforeLoadListRows(_document);

        LoadListRowsCore(_document, _rowOption);

        AfterLoadListRows();

        // Row contents are filled over several frames by this coroutine. The reposition below is
        // only a request, which the grid carries out on its own update.
        this.page.common.StartPageCoroutine(UpdateContentsDelay());

        GridRepositionNow();

        AfterGridReposition();
    }

    /// <summary>
    /// Runs the same steps as the parameterless overload on a caller-supplied document. The row
    /// option defaults to "row_config", and dataKey is neither read nor changed.
    /// </summary>
    public virtual void LoadListRows(Document _document, Document _rowOption = null)
    {
        RemoveListRows();

        if (_rowOption == null)
        {
            _rowOption = option.doc("row_config");
        }

        _document = BeforeLoadListRows(_document);

        LoadListRowsCore(_document, _rowOption);

        AfterLoadListRows();

        this.page.common.StartPageCoroutine(UpdateContentsDelay());

        GridRepositionNow();

        AfterGridReposition();
    }

    /// <summary>
    /// Subclass hook: returning true hides that document's row. The base class keeps every
    /// document.
    /// </summary>
    protected virtual bool FilterByList(Document _doc)
    {
        return false;
    }

    /// <summary>
    /// The empty check runs twice, once on the input and once on the built rows, so a list whose
    /// documents were all filtered out still gets no-record handling. If ShowNoRecordLabelGo
    /// returns true, it stops without a modal. Otherwise the modal appears only on the page's first
    /// show.
    /// </summary>
    public virtual void LoadListRowsCore(Document _document, Document _rowOption)
    {
        // Loaded once per call from the path stored under the key in rowPrefabNameKey.
        var _rowPrefab = (GameObject)Resources.Load(option.s(rowPrefabNameKey, string.Empty));
        if (_document.Count <= 0)
        {
            if (ShowNoRecordLabelGo())
            {
                return;
            }
            else if (page.firstTimeShow)
            {
                ShowNoRecordModal();
                return;
            }
        }

        // get FilterAndSorter
        var _fs = (MultiFilterAndSorterButtonListComponent)null;
        // If several components of the same kind exist, the last one in the list is used.
        var _ft = (FilterButtonListComponent)null;
        foreach (var _component in components)
        {
            if (_component is FilterButtonListComponent)
            {
                _ft = (FilterButtonListComponent)_component;
            }
            if (_component is MultiFilterAndSorterButtonListComponent)
            {
                _fs = (MultiFilterAndSorterButtonListComponent)_component;
            }
        }

        // NOTE: shouldSortが指定されたListはdocument(輪食料)のソートを必要とします。
        if (option.has("shouldSort"))
        {
            // Sorts ascending by the numeric field named in "shouldSort", and missing values count
            // as 0. For example, values 3, missing and 1 end up ordered as missing, 1, 3.
            _document.docList.Sort((_doc1, _doc2) =>
            {
                var _f1 = _doc1.f(option.s("shouldSort", string.Empty), 0.0f);
                var _f2 = _doc2.f(option.s("shouldSort", string.Empty), 0.0f);
                if (_f1 < _f2)
                {
                    return -1;
                }
                if (_f2 < _f1)
                {
                    return 1;
                }
                return 0;
            });
        }

        var _number = 0;
        // Reversal runs after the sort, so combining "reverse" with "shouldSort" gives descending
        // order.
        if (option.b("reverse", false))
        {
            _document.docList.Reverse();
        }

        var _afterFilterAndSortDocs = _document.docList;

        if (_fs != null)
        {
            // The multi filter-and-sorter runs first, then each component's
            // AfterFilterAndSortListRows hook runs on its result.
            _afterFilterAndSortDocs = _fs.FilterAndSort(_afterFilterAndSortDocs, null);
        }

        _afterFilterAndSortDocs = AfterFilterAndSortListRows(_afterFilterAndSortDocs);

        // Three independent checks skip a document: the filter component, a flag on the document
        // itself, and the subclass hook.
        foreach (var _doc in _afterFilterAndSortDocs)
        {
            if (_ft != null && !_ft.ShouldShow(_doc))
            {
                continue;
            }

            if (_doc.b("filtered_by_button_component", false))
            {
                continue;
            }

            if (FilterByList(_doc))
            {
                continue;
            }

            var _rowGo = (GameObject)common.InstantiateByRatio(_rowPrefab);
            // Names are zero-padded counters such as 0000 and 0001, so the sorted grid keeps rows
            // in load order. Skipped documents do not use up a number.
            _rowGo.name = string.Format ("{0:D4}", _number++);
            _rowGo.transform.parent = grid.transform;
            var _p = _rowGo.transform.localPosition;
            // Depth is set to 0 after reparenting under the grid.
            _p.z = 0.0f;
            _rowGo.transform.localPosition = _p;

            var _commercialCol = _rowGo.GetComponent<BoxCollider>();
            // The row prefab must have a BoxCollider. Options can override its x and y size, while
            // z keeps the prefab's value.
            _commercialCol.size = new Vector3(
                option.f("collider_size_x", _commercialCol.size.x),
                option.f("collider_size_y", _commercialCol.size.y),
                _commercialCol.size.z);

            var _row = _rowGo.GetComponent<ListRowBase>();
            _row.document = _doc;
            _row.list = this;
            _row.SetOption(_rowOption);
            this.rows.Add(_row);
            // The row object must also have a UIPanel for fading.
            rowsFadeInPanels.Add(_row.GetComponent<UIPanel>());
        }

        if (rows.Count <= 0)
        {
            if (ShowNoRecordLabelGo())
            {
                return;
            }
            else if (page.firstTimeShow)
            {
                ShowNoRecordModal();
                return;
            }
        }
    }

    /// <summary>
    /// Returns true, meaning the caller stops without a modal, when there is no option or no
    /// "no_record_modal" entry. An override that returns false lets the modal path run.
    /// </summary>
    protected virtual bool ShowNoRecordLabelGo()
    {
        if (option == null || !option.has("no_record_modal"))
        {
            return true;
        }
        return false;
    }

    public void ShowNoRecordModal()
    {
        // When OK is pressed, the current page is closed and the app goes back.
        common.modal.Init(noRecordModalTitle, true);
        common.modal.SetBody(noRecordModalBody);
        common.modal.SetCallback(() => { common.CurrentPageCloseAndBack(); });
        common.modal.ShowOkModal();
    }

    /// <summary>
    /// Fills each row and runs every component's AfterLoadListRow on it. It loops over a snapshot
    /// of rows, so changes to rows between frames do not affect the loop, and destroyed rows are
    /// skipped.
    /// </summary>
    protected virtual IEnumerator UpdateContentsDelay()
    {
        var _number = 0;
        foreach (var _row in rows.ToArray())
        {
            if (_row != null)
            {
                _row.UpdateContents();

                foreach (var _component in components)
                {
                    _component.AfterLoadListRow(_row);
                }
            }

            // The counter is 0 for the first row, so it yields after rows 1, 31, 61 and so on.
            if(_number++ % 30 == 0)
            {
                yield return 0;
            }

            // Checked after each yield, so a destroyed part stops touching rows and panels.
            if (this.hasBeenDestroyed)
            {
                yield break;
            }

            this.draggablePanel.UpdateScrollbars(true);

            if (resetPositionWhenLoad)
                ResetPosition();
        }

        // Keeps the coroutine alive and idle, one frame at a time, until the part is destroyed.
        while (!this.hasBeenDestroyed)
        {
            yield return 0;
        }
    }

    public void ResetPosition()
    {
    }

    /// <summary>
    /// Shows or hides rows each frame based on their distance from this part along the scroll axis,
    /// fading returning rows in over 0.12 seconds. Setting "check_inside_rows_active" to false
    /// turns this off.
    /// </summary>
    void Update()
    {
        if (option != null)
        {
            if (!option.b("check_inside_rows_active", true))
            {
                return;
            }
        }

        if (this.rows == null || this.rows.Count == 0)
        {
            return;
        }

        var _range = draggablePanel.panel.clipRange;
        // Any arrangement other than "vertical" uses the x axis and the clip width.
        var _IsVertical = option.s("arrangement", string.Empty) == "vertical";
        float _min;
        float _max;

        if (_IsVertical)
		{
            _min = -_range.w * 2.0f;
            _max =  _range.w * 2.0f;
		}
		else
		{
            _min = -_range.z * 2.0f;
            _max =  _range.z * 2.0f;
        }

        var _basePosition = _IsVertical ? this.transform.position.y : this.transform.position.x;
        float _rowPosition;
        // For example, with a vertical clip height of 400 and this part at y 100, a row stays
        // active for y from -700 to 900.
        System.Func<float, bool> _inside = (float position) => { return _min <= position - _basePosition && position - _basePosition <= _max; };
        foreach (var _row in this.rows)
        {
            _rowPosition = _IsVertical ? _row.panel.transform.position.y : _row.panel.transform.position.x;
            if (_row.gameObject.activeSelf != _inside(_rowPosition))
            {
                if (_row.gameObject.activeSelf)
                {
                    _row.gameObject.SetActive(false);
                }
                else
                {
                    _row.gameObject.SetActive(true);
                    if (_row.panel != null)
                    {
                        // Alpha is set to zero first so the tween starts from transparent.
                        _row.panel.alpha = 0.0f;
                        TweenAlpha.Begin(_row.gameObject, 0.12f, 1.0f);
                    }
                }
            }
        }

        // The rows at the lowest and highest positions are forced active every frame, whatever
        // their distance.
        this.rows.OrderBy(_r => _IsVertical ? _r.panel.transform.position.y : _r.panel.transform.position.x).First().gameObject.SetActive(true);
        this.rows.OrderBy(_r => _IsVertical ? _r.panel.transform.position.y : _r.panel.transform.position.x).Last().gameObject.SetActive(true);
        return;
    }

    private bool IsScrolled()
    {
        if (option.s("arrangement", string.Empty) == "vertical")
        {
            return 0.0f < draggablePanel.transform.localPosition.y;
        }

        return 0.0f < draggablePanel.transform.localPosition.x;
    }

    /// <summary>
    /// Passes the document through each component in list order, and each one receives the previous
    /// result.
    /// </summary>
    public virtual Document BeforeLoadListRows(Document _document)
    {
        foreach (var _component in components)
        {
            _document = _component.BeforeLoadListRows(_document);
        }
        return _document;
    }

    /// <summary>
    /// Chains the filtered list through each component in list order, in the same way.
    /// </summary>
    public virtual List<Document> AfterFilterAndSortListRows(List<Document> _docs)
    {
        foreach (var _component in components)
        {
            _docs = _component.AfterFilterAndSortListRows(_docs);
        }
        return _docs;
    }

    public void AfterLoadListRows()
    {
        foreach (var _component in components)
        {
            _component.AfterLoadListRows();
        }
    }

    /// <summary>
    /// Marks every current row as loadable after the grid reposition has been requested.
    /// </summary>
    public void AfterGridReposition()
    {
        foreach (var _element in rows)
        {
            _element.isLoadable = true;
        }
    }

    public void InitDraggablePanel()
    {
        // Each position and clip value defaults to 0 when its option is missing.
        var _x = option.f("x", 0.0f);
        var _y = option.f("y", 0.0f);
        var _clip_x = option.f("clip_range_x", 0.0f);
        var _clip_y = option.f("clip_range_y", 0.0f);
        var _clip_size_x = option.f("clip_range_size_x", 0.0f);
        var _clip_size_y = option.f("clip_range_size_y", 0.0f);
        ResizeDraggablePanel(_x, _y, _clip_x, _clip_y, _clip_size_x, _clip_size_y);
    }

    /// <summary>
    /// Maps the arrangement option to the case numbers in ResizeDraggablePanel. A new dictionary is
    /// built on each access.
    /// </summary>
    private static Dictionary<string, int> _ExistsArrangements
    {
        get
        {
            return new Dictionary<string, int>(2)
            {
                { "vertical", 0 },
                { "horizon", 1 },
            };
        }
	}

    /// <param name="_x">basePosition</param>
    /// <param name="_y">basePosition</param>
    /// <param name="_clipX">maskSizeOffset</param>
    /// <param name="_clipY">maskSizeOffset</param>
    /// <param name="_clipSizeX">sizeScale for mask</param>
    /// <param name="_clipSizeY">sizeScale for mask</param>
    public void ResizeDraggablePanel(float _x, float _y, float _clipX, float _clipY, float _clipSizeX, float _clipSizeY)
    {
        // Resets the scroll offset and spring first, then moves the part and sets the clip
        // rectangle, plus a matching mask collider if one is present. Arrangement values other
        // than "vertical" and "horizon" leave the grid layout unchanged.
        draggablePanel.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        draggablePanel.DisableSpring();
        this.transform.localPosition = new Vector3(_x, _y, 0.0f);
        var _p = Vector3.zero;
        var _panel = draggablePanel.GetComponent<UIPanel>();
        _panel.clipRange = new Vector4(_clipX, _clipY, _clipSizeX, _clipSizeY);
        if (maskedCollider != null)
        {
            maskedCollider.center = new Vector3(_clipX, _clipY, 0.0f);
            maskedCollider.size = new Vector3(_clipSizeX, _clipSizeY, 0.0f);
        }
        var _arrangement = option.s("arrangement", string.Empty);
        if (_arrangement != null)
        {
            int _type;
            if (_ExistsArrangements.TryGetValue(_arrangement, out _type))
            {
                switch (_type)
                {
                    case 0: // vertical
                        // A scale of zero on x restricts dragging to the y axis.
                        draggablePanel.scale = new Vector3(0.0f, 2.0f, 0.0f);
                        this.grid.arrangement = UIGrid.Arrangement.Vertical;
                        this.grid.cellHeight = option.f(cellHeightKey, 0.0f);
                        _p = grid.transform.localPosition;
                        // Centres the first cell so its top edge meets the top of the clip. For
                        // example, a clip height of 400 and a cell height of 100 give y 150, so
                        // the cell's top is at 200.
                        _p.y = ((_clipSizeY - this.grid.cellHeight) / 2.0f);
                        grid.transform.localPosition = _p;
                        if (verticalScrollBar != null)
                        {
                            verticalScrollBar.gameObject.SetActive(true);
                            _p = verticalScrollBar.transform.localPosition;
                            _p.y = this.grid.transform.localPosition.y + this.grid.cellHeight / 2 - 3;
                            _p.x = _clipSizeX / 2.0f + 5;
                            verticalScrollBar.transform.localPosition = _p;
                            _p = verticalScrollBar.background.transform.localScale;
                            _p.y = _clipSizeY * 2.0f - 12;
                            verticalScrollBar.background.transform.localScale = _p;
                        }
                        if (horizonScrollBar != null)
                        {
                            horizonScrollBar.gameObject.SetActive(false);
                        }
                        break;
                    case 1: // horizon
                        draggablePanel.scale = new Vector3(2.0f, 0.0f, 0.0f);
                        this.grid.arrangement = UIGrid.Arrangement.Horizontal;
                        this.grid.cellWidth = option.f(cellWidthKey, 0.0f);
                        _p = grid.transform.localPosition;
                        // For example, a cell width of 100 and a clip width of 600 give x -250, so
                        // the first cell's left edge is at -300, the clip's left edge.
                        _p.x = (this.grid.cellWidth - _clipSizeX) / 2.0f;
                        grid.transform.localPosition = _p;
                        if (horizonScrollBar != null)
                        {
                            horizonScrollBar.gameObject.SetActive(true);
                            _p = horizonScrollBar.transform.localPosition;
                            _p.x = this.grid.transform.localPosition.x - this.grid.cellWidth / 2;
                            _p.y = -_clipSizeY / 2 - 5;
                            horizonScrollBar.transform.localPosition = _p;
                            _p = horizonScrollBar.background.transform.localScale;
                            _p.x = _clipSizeX * 2.0f;
                            horizonScrollBar.background.transform.localScale = _p;
                        }
                        if (verticalScrollBar != null)
                        {
                            verticalScrollBar.gameObject.SetActive(false);
                        }
                        break;
                }
            }
        }
        GridRepositionNow();
    }

    /// <summary>
    /// Requests a sorted reposition. NGUI's UIGrid carries it out on its next update and orders
    /// children by name.
    /// </summary>
    public void GridRepositionNow()
    {
        grid.sorted = true;
        grid.repositionNow = true;
    }

    /// <summary>
    /// _to is the fade target passed to each row: 1 to show and 0 to hide, as used in this class.
    /// </summary>
    public void ChangeRowsFadeInPanels(float _to, bool _withAnimation = false)
    {
        foreach (var _row in rows)
        {
            _row.ChangeFadeInPanels(_to, _withAnimation);
        }
    }

    /// <summary>
    /// Returns the first row whose document has string _val under _keyName, or null. A missing key
    /// reads as an empty string, so searching for an empty value matches rows without that key.
    /// </summary>
    public ListRowBase FindByKey(string _keyName, string _val)
    {
        foreach (var _row in rows)
        {
            if (_row.document.s(_keyName, string.Empty) == _val)
            {
                return _row;
            }
        }

        return null;
    }
}
