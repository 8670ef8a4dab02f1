/*
 * Builds a tab strip from a cached configuration document and swaps the page body whenever a tab
 * is chosen. OnPrepare waits for the required data and loads the config named by the page option
 * "tab_config". InitTabs then lays out one icon per entry in "icons" and opens the default tab.
 * ChangeTabId either passes a tab's callback document to the shared response filter, or tears down
 * the current body, switches tabId (which also reloads tabDocument), moves the selection marker
 * and shows the configured body before InitBody applies labels, buttons, inactive objects and the
 * tab's SendMessage callback. Table bodies are filled row by row from "rows", and row buttons call
 * back into this page's click handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TabList : PageBase
{
    private Document document;
    public GameObject selectedGo;

    private Document tabDocument;
    private Transform bodyBaseTr;
    private Transform bodyTr;

    /// <summary>
    /// One marker x position per tab, appended in icon order by InitTabs; UpdateSelectedGo indexes
    /// it with tabId, so tab ids must stay below the icon count.
    /// </summary>
    private List<float> selectedXArr = new List<float>();
    private float selectedY;

    /// <summary>
    /// Holds the last transaction whose tab config update was handled, so later notifications for
    /// that same transaction are ignored.
    /// </summary>
    private string lastTransactionId;

    /// <summary>
    /// Stays -1 until the first switch; UpdateTabTable compares it with tabId to decide whether the
    /// scroll position must be reset.
    /// </summary>
    private int beforeTabId = -1;
    private int _tabId = -1;
    private int tabId
    {
        get
        {
            return _tabId;
        }
        // Records the previous id, then reloads tabDocument from "tab_<id>" of the current
        // document. Assigning the same value therefore refreshes tabDocument after document is
        // replaced, and also makes beforeTabId equal tabId.
        set
        {
            beforeTabId = _tabId;
            _tabId = value;
            tabDocument = document.doc("tab_" + tabId);
        }
    }

    public override IEnumerator OnPrepare()
    {
        // Yields one frame at a time until requireDataLoaded is true, so the config is in the
        // cache before it is read.
        while (!requireDataLoaded)
        {
            yield return 0;
        }

        document = SingletonAppMonoBehaviour<Common>.instance.cache.Get(option.s("tab_config"));

        bodyBaseTr = transform.Find("Body/BodyBase");

        InitTabs();
    }

    private void InitTabs()
    {
        var u = document.doc("tab");

        var tabTr = transform.Find("Tab");
        tabTr.localPosition = new Vector3(u.f("x"), u.f("y"), u.f("z"));

        var w = u.f("width");
        // Background width comes from "width"; height defaults to 34.
        tabTr.Find("Bg").localScale = new Vector3(w, u.f("height", 34.0f), 1.0f);
        // The edge pieces sit just outside half the width plus 5; for example, width 300 puts them
        // at -152.5 and 152.5.
        tabTr.Find("Left").localPosition = new Vector3(-1.0f * (w + 5.0f) / 2.0f, 0.0f, -1.0f);
        tabTr.Find("Right").localPosition = new Vector3((w + 5.0f) / 2.0f, 0.0f, -1.0f);

        // This y is the line height (default 39), shared by the edge pieces and the separator
        // lines.
        var y = u.f("lineHeight", 39.0f);
        tabTr.Find("Left").localScale = new Vector3(12.0f, y, 1.0f);
        tabTr.Find("Right").localScale = new Vector3(12.0f, y, 1.0f);

        var selectedTr = tabTr.Find("selected");
        var selectedDoc = u.doc("selected");
        tabTr.Find("selected").localScale = new Vector3(
            selectedDoc.f("scale_x", 1.0f), selectedDoc.f("scale_y", 1.0f), 1.0f
            );
        selectedY = selectedDoc.f("y", 23.5f);

        GameObject iconSpriteGo = tabTr.Find("IconSprite").gameObject;
        GameObject iconTextureGo = tabTr.Find("IconTexture").gameObject;
        GameObject lineGo = tabTr.Find("Line").gameObject;

        // The template sprite's atlas decides, for each icon, whether the name is an atlas sprite
        // or must be loaded as a texture.
        UIAtlas atlas = iconSpriteGo.GetComponent<UISprite>().atlas;

        GameObject go;
        var tabCount = u.strs("icons").Count;

        float unitW = w / tabCount;

        // Icons have a base size of 53x47, capped at the slot width and scaled in proportion. For
        // example, unitW 40 gives scaleX 40, ratio about 0.755 and scaleY about 35.5, while unitW
        // 60 keeps 53x47.
        float scaleX = Mathf.Min(53.0f, unitW);
        float scaleRatio = scaleX / 53.0f;
        float scaleY = scaleRatio * 47.0f;

        // Starts at the centre of the first slot so the icons are centred on 0; 4 tabs with unitW
        // 75 give x = -112.5, -37.5, 37.5, 112.5.
        float x = (-1.0f * (unitW / 2.0f) * (tabCount - 1));
        float iconY = u.f("icon_y", 3.0f);

        int idx = 0;
        UISprite sprite;
        UITexture texture;
        foreach (var icon in u.strs("icons"))
        {
            // Icons found in the atlas use the sprite template; any other name uses the texture
            // template and is loaded by name through SetTexture on the shared page coroutine
            // runner.
            if (atlas.GetSprite(icon) != null)
            {
                go = (GameObject)Instantiate(iconSpriteGo);
            }
            else
            {
                go = (GameObject)Instantiate(iconTextureGo);
            }

            // The object name is the tab index; ClickTab parses it back to find the chosen tab.
            go.name = idx.ToString();

            go.transform.parent = tabTr;
            go.transform.localScale = new Vector3(scaleX, scaleY, 1.0f);
            go.transform.localPosition = new Vector3(x, iconY, -1.0f);

            if (atlas.GetSprite(icon) != null)
            {
                sprite = go.GetComponent<UISprite>();
                sprite.spriteName = icon;
            }
            else
            {
                texture = go.GetComponent<UITexture>();
                SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(
                    this.SetTexture(icon, texture)
                    );
            }

            go.SetActive(true);

            // The marker x is the icon x, shifted left by 29.5 times the icon ratio and the
            // marker's scale_x, plus offset_x; with x -112.5, ratio 1, scale 1 and offset 0 it is
            // -142.
            selectedXArr.Add(x - 29.5f * scaleRatio * selectedDoc.f("scale_x", 1.0f) + selectedDoc.f("offset_x", 0.0f));

            // A separator sits on each boundary between neighbouring slots at x + unitW/2, with
            // none after the last slot.
            if (idx != tabCount - 1)
            {
                go = (GameObject)Instantiate(lineGo);
                go.transform.parent = tabTr;
                go.transform.localScale = new Vector3(2.5f, y, 1.0f);
                go.transform.localPosition = new Vector3(x + unitW / 2.0f, 0.0f, -1.0f);
                go.SetActive(true);
            }

            idx++;

            x += unitW;
        }

        // The default tab comes from "default_index"; a page message "defaultTab" overrides it and
        // is read with int.Parse, which throws on non-numeric text.
        var defaultTabIndex = u.i("default_index");
        if (pageMessage.data.ContainsKey("defaultTab"))
        {
            defaultTabIndex = int.Parse(pageMessage.data["defaultTab"]);
        }

        StartCoroutine(ChangeTabId(defaultTabIndex));
    }

    private void ClickTab(GameObject clickedTab)
    {
        int _id = int.Parse(clickedTab.name);
        // Clicking the tab that is already open does nothing.
        if (tabId != _id)
        {
            StartCoroutine(ChangeTabId(_id));
        }
    }

    private IEnumerator ChangeTabId(int _val)
    {
        // A tab with a non-empty "callback" document never opens a body: the document goes to the
        // response filter, and tabId and the current body stay unchanged.
        Document newTabCallback = document.doc("tab_" + _val).doc("callback");
        if (0 < newTabCallback.Count)
        {
            SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(newTabCallback);
            yield break;
        }

        // TerminateBody works on the old tabDocument, so it must finish before tabId is assigned.
        yield return StartCoroutine("TerminateBody");

        tabId = _val;
        StartCoroutine("UpdateSelectedGo");

        // The body child is chosen by "body_base", defaulting to "BodyDefault"; every sibling is
        // hidden first and then only this one is shown.
        bodyTr = bodyBaseTr.Find(tabDocument.s("body_base", "BodyDefault"));

        foreach (Transform obj in bodyBaseTr)
        {
            obj.gameObject.SetActive(false);
        }
        bodyTr.gameObject.SetActive(true);

        yield return StartCoroutine("InitBody");
    }

    private IEnumerator TerminateBody()
    {
        // On the first switch there is no previous tab, so there is nothing to tear down.
        if (tabDocument == null)
        {
            yield break;
        }

        // Waits for the panels' 0.1 s fade-out before clearing labels, buttons and actives.
        yield return StartCoroutine(UpdatePanels(false));

        UpdateLabels(false);
        UpdateButtons(false);
        UpdateActives(false);

        // Calls the method named by the tab's "callback" (such as UpdateForTable or
        // UpdateForLottery) with false; with DontRequireReceiver an unknown name is ignored.
        SendMessage(tabDocument.s("callback"), false, SendMessageOptions.DontRequireReceiver);
    }

    private IEnumerator InitBody()
    {
        // The fade-in is started but not waited for, so the content setup runs right away.
        StartCoroutine(UpdatePanels(true));

        UpdateLabels(true);
        UpdateButtons(true);
        UpdateActives(true);
        SendMessage(tabDocument.s("callback"), true, SendMessageOptions.DontRequireReceiver);

        yield break;
    }

    private IEnumerator UpdatePanels(bool onShow)
    {
        float focusPanelColor = (onShow) ? (1.0f) : (0.0f);

        UIPanel[] panels = bodyTr.GetComponentsInChildren<UIPanel>();
        foreach (var panel in panels)
        {
            TweenAlpha.Begin(panel.gameObject, 0.1f, focusPanelColor);
        }

        yield return new WaitForSeconds(0.1f);
    }

    private void UpdateLabels(bool onShow)
    {
        if (tabDocument.has("labels"))
        {
            Transform t;
            UILabel l;

            foreach (var kvp in tabDocument.doc("labels").docHash())
            {
                t = bodyTr.Find(kvp.Key);
                if (t == null)
                {
                    continue;
                }

                l = t.GetComponent<UILabel>();
                if (l == null)
                {
                    continue;
                }

                if (onShow)
                {
                    // Literal backslash-n sequences in the config become real line breaks; hiding
                    // clears each listed label.
                    l.text = kvp.Value.Replace("\\n", "\n");
                }
                else
                {
                    l.text = string.Empty;
                }
            }
        }
    }

    private void UpdateButtons(bool onShow)
    {
        // While a tab is shown, buttons named in "disabled" are turned off; on hide, every button
        // is re-enabled so the next tab starts from a clean state.
        List<string> disables = tabDocument.strs("disabled");
        foreach (var button in bodyTr.GetComponentsInChildren<UIImageButton>())
        {
            if (onShow)
            {
                button.isEnabled = (!disables.Contains(button.name));
            }
            else
            {
                button.isEnabled = true;
            }
        }
    }

    private void UpdateActives(bool onShow)
    {
        Transform t;

        foreach (var goName in tabDocument.strs("inactives"))
        {
            t = bodyTr.Find(goName);
            if (t != null)
            {
                // Objects listed in "inactives" are hidden while the tab is shown and reactivated
                // when it is hidden.
                t.gameObject.SetActive(!onShow);
            }
        }
    }

    private IEnumerator UpdateSelectedGo()
    {
        Vector3 pos = new Vector3(selectedXArr[tabId], selectedY, -1.0f);
        // A visible marker slides to its new position over 0.05 s; a hidden one is placed directly
        // and revealed after 0.1 s, so it does not slide on its first appearance.
        if (selectedGo.activeInHierarchy)
        {
            TweenPosition.Begin(selectedGo, 0.05f, pos);
        }
        else
        {
            selectedGo.transform.localPosition = pos;
            yield return new WaitForSeconds(0.1f);
            selectedGo.SetActive(true);
        }
    }

    /// <summary>
    /// Reached only by name through the tab's SendMessage callback; hiding swaps in the blank
    /// texture, and showing loads the tab's "image".
    /// </summary>
    private void UpdateForLottery(bool onShow)
    {
        if (onShow == false)
        {
            bodyTr.Find("Image/Texture").GetComponent<UITexture>().mainTexture = SingletonAppMonoBehaviour<Common>.instance.blankTexture;
            return;
        }

        SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(
            this.SetTexture(tabDocument.s("image"),  bodyTr.Find("Image/Texture").GetComponent<UITexture>()
            ));
    }

    private void UpdateForTable(bool onShow)
    {
        if (onShow == false)
        {
            // Hiding stops any fill still in progress and destroys the existing rows; showing
            // starts a new fill.
            StopCoroutine("UpdateTabTable");
            foreach (Transform t in bodyTr.Find("Base/Table"))
            {
                Destroy(t.gameObject);
            }

            return;
        }

        StartCoroutine("UpdateTabTable");
    }

    private IEnumerator UpdateTabTable()
    {
        var draggablePanel = bodyTr.Find("Base").GetComponent<UIDraggablePanel>();
        // The scroll resets to the top only when the tab actually changed; a refresh of the same
        // tab keeps the current scroll position.
        if (draggablePanel.gameObject.activeInHierarchy && beforeTabId != tabId)
        {
            draggablePanel.DisableSpring();
            draggablePanel.MoveRelative(new Vector3(0.0f, -1.0f * draggablePanel.transform.localPosition.y, 0.0f));
            draggablePanel.UpdateScrollbars(true);
        }

        UITable table = bodyTr.Find("Base/Table").GetComponent<UITable>();
        // Column count comes from "col", defaulting to 3, and the same value picks the row prefab
        // variant.
        table.columns = tabDocument.i("col", 3);

        // Rows are numbered from 1 and named with four zero-padded digits (such as 0001), so
        // alphabetical order matches insertion order.
        int i = 1;

        GameObject go;

        foreach (var doc in tabDocument.docs("rows"))
        {
            // The row prefab is chosen by prefab name and column count, e.g. "Body/Item_3"; Find
            // returns null if that child is absent.
            var prefabTr = transform.Find("Body/" + doc.s("prefab") + "_" + tabDocument.s("col", "3"));
            var prefab = (prefabTr != null) ? prefabTr.gameObject : null;
            go = null;

            // Prefab types other than Unit and Item produce no row and are skipped.
            switch (doc.s("prefab"))
            {
                case "Unit":
                    go = AddUnitRow(prefab, doc, table, i++);
                    break;

                case "Item":
                    go = AddItemRow(prefab, doc, table, i++);
                    break;
            }

            if (go == null)
            {
                continue;
            }

            foreach (var kvp in doc.doc("labels").docHash())
            {
                go.transform.Find(kvp.Key).GetComponent<UILabel>().text = kvp.Value.Replace("\\n", "\n");
            }

            // Repositions the table and waits a frame after each row, so the rows lay out one at a
            // time with the scrollbars kept up to date.
            table.repositionNow = true;
            yield return 0;

            draggablePanel.UpdateScrollbars(true);
        }

        // After every row is added, each BoxCollider under the panel is linked to it, so dragging
        // on a row scrolls the list.
        AttachDragPanelContents(draggablePanel);
    }

    private GameObject AddUnitRow(GameObject prefab, Document doc, UITable table, int i)
    {
        if (prefab == null)
        {
            return null;
        }

        var go = (GameObject)Instantiate(prefab);
        go.name = string.Format("{0:D4}", i);

        go.transform.parent = table.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        UnitListRow unitListRow = go.GetComponent<UnitListRow>();

        // The row component receives the whole row document, and its "content" subdocument as its
        // main document.
        unitListRow.medalItemDocument = doc;
        unitListRow.document = unitListRow.medalItemDocument.doc("content");
        unitListRow.UpdateContents();

        SetRowButtonMessage(doc, unitListRow.button1.gameObject);

        go.SetActive(true);

        return go;
    }

    private GameObject AddItemRow(GameObject prefab, Document doc, UITable table, int i)
    {
        if (prefab == null)
        {
            return null;
        }

        var go = (GameObject)Instantiate(prefab);
        go.name = string.Format("{0:D4}", i);

        go.transform.parent = table.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        ListRowBase listRow = go.GetOrAddComponent<ListRowBase>();

        listRow.document = doc;

        var texture = go.transform.Find("MainTexture").gameObject;
        SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(listRow.SetTextureLazy(doc.s("icon_asset_name"), texture.GetComponent<UITexture>()));

        // Only rows with "popup_asset_name" get a clickable icon: a unit-size collider plus a
        // message that calls ShowPopup on this page.
        if (doc.has("popup_asset_name"))
        {
            var boxCollider = texture.AddComponent<BoxCollider>();
            boxCollider.size = Vector3.one;

            var funcMsg = texture.AddComponent<UIButtonMessage>();
            funcMsg.target = this.gameObject;
            funcMsg.functionName = "ShowPopup";
        }

        SetRowButtonMessage(doc, go.transform.Find("Button").gameObject);

        // The row is marked loadable only after its document, texture request and button are set
        // up.
        listRow.isLoadable = true;
        go.SetActive(true);

        return go;
    }

    /// <summary>
    /// Gives three outcomes: a false "button_enable" shows the button disabled; an empty
    /// "button_callback" hides it; otherwise it calls that method name on this page.
    /// </summary>
    private void SetRowButtonMessage(Document rowDocument, GameObject buttonGo)
    {
        var bm = buttonGo.GetComponent<UIButtonMessage>();
        if (rowDocument.b("button_enable", true) == false)
        {
            bm.gameObject.SetActive(true);
            bm.GetComponent<UIImageButton>().isEnabled = false;
            return;
        }

        if ((rowDocument.s("button_callback")) == string.Empty)
        {
            bm.gameObject.SetActive(false);
            return;
        }

        bm.gameObject.SetActive(true);
        bm.functionName = rowDocument.s("button_callback");
        bm.target = this.gameObject;
    }

    private void AttachDragPanelContents(UIDraggablePanel panel)
    {
        UIDragPanelContents contents;
        foreach (var bc in panel.gameObject.GetComponentsInChildren<BoxCollider>())
        {
            contents = bc.gameObject.GetOrAddComponent<UIDragPanelContents>();
            contents.draggablePanel = panel;
        }
    }

    private void ExchangeClick(GameObject go)
    {
        // Row handlers receive the clicked button, whose parent holds the row component.
        go.transform.parent.GetComponent<UnitListRow>().ExchangeClick();
    }

    private void ShowPopup(GameObject go)
    {
        SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-2", 1.0f, 0.0f, 1.0f);
        go.transform.parent.GetComponent<ListRowBase>().ShowPopup();
    }

    private void RowButtonClick(GameObject go)
    {
        // Looks up the row's "id" in the cached document named by the "button_callbacks" option;
        // an empty result does nothing.
        string id = go.transform.parent.GetComponent<ListRowBase>().document.s("id");
        Document doc = SingletonAppMonoBehaviour<Common>.instance.cache.Get(option.s("button_callbacks")).doc(id);

        if (doc.Count <= 0)
        {
            return;
        }

        SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(doc);
    }

    private void LotteryButtonClick(GameObject go)
    {
        // Tab callbacks are keyed by the clicked object's name. "rate_modal" opens the rate modal
        // in front of the page at z -100; any other non-empty entry goes to the response filter.
        Document doc = tabDocument.doc("callbacks").doc(go.name);

        if (doc.Count <= 0)
        {
            return;
        }

        if (doc.has("rate_modal"))
        {
            GameObject resource = (GameObject)Resources.Load("Common/PageParts/LotteryRateModal");
            GameObject popup = (GameObject)SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(resource);
            popup.transform.parent = this.transform;
            popup.transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);

            LotteryRateModal lottery = popup.GetComponent<LotteryRateModal>();
            lottery.Show(doc.doc("rate_modal"));
        }
        else
        {
            SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(doc);
        }
    }

    public override void OnRequireDocumentUpdated(string _transactionId, string _key)
    {
        // The same transaction can report several updated keys; the tab config key is handled
        // once per transaction.
        if (_key != option.s("tab_config") || lastTransactionId == _transactionId)
        {
            return;
        }
        lastTransactionId = _transactionId;

        if (_key == option.s("tab_config"))
        {
            document = SingletonAppMonoBehaviour<Common>.instance.cache.Get(option.s("tab_config"));
            // The self-assignment reloads tabDocument from the new document and makes beforeTabId
            // equal tabId, so the rebuilt table keeps its scroll position.
            tabId = tabId;
            StartCoroutine(ChangeTabId(tabId));
        }
    }
}
