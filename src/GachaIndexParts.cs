/*
 * Drives a four-tab gacha page. OnShow sorts the cached gacha list into tabs keyed "1" to "4", and
 * every assignment to activeTabId redraws the tab strip and the selected gacha's name, prices and
 * buttons. An execute click may first pass through a warning confirm, then a priced confirm modal
 * that calls the execute endpoint and either plays the unit animation or reloads user data. Tab
 * "1" holds the time-limited gacha, and a coroutine that runs once a second opens and closes that
 * tab as its window starts and ends. gachaDocuments must be filled before activeTabId is first
 * set, because the setter reads it at once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GachaIndexParts : PagePartsBase
{
    public GameObject selectedGo;
    /// <summary>
    /// Maps a tab id ("1" to "4") to the gacha shown on that tab. It is built once in OnShow and
    /// holds at most one gacha per tab, because Dictionary.Add throws on a repeated key.
    /// </summary>
    public Dictionary<string, Document> gachaDocuments;
    /// <summary>
    /// The active tab's gacha, reassigned by UpdateContents. Execute requests and button-option
    /// lookups read its id.
    /// </summary>
    public Document gacha;
    /// <summary>
    /// Cache document keyed by gacha id. An entry whose flag is false makes execution ask for
    /// confirmation first.
    /// </summary>
    private Document gachaWarningsDocument;
    private string _activeTabId;
    public UIImageButton pageButton_1;
    public UIImageButton pageButton_2;
    public UIImageButton pageButton_3;
    public UIImageButton pageButton_4;
    public UIImageButton singleExecuteButton;
    public UIImageButton multiExecuteButton;
    public UIImageButton detailButton;
    public UIImageButton specialButton;
    public UIImageButton unitListButton;
    public string singleExecuteStr;
    public string multiExecuteStr;
    /// <summary>
    /// Draw count sent by MultiExecute. It starts as max_executable_count and can drop to what the
    /// user's points afford.
    /// </summary>
    public int multiExecuteCount;
    public UILabel singlePriceLabel;
    public UILabel multiButtonLabel;
    public UILabel multiPriceLabel;
    public UILabel multiProfitLabel;
    public UILabel nameLabel;
    public UILabel descriptionLabel;
    public UISprite nameSprite;

    /// <summary>
    /// Setting a tab redraws both the tab strip and the contents immediately, so the setter throws
    /// if gachaDocuments has no entry for the new id.
    /// </summary>
    public string activeTabId
    {
        get
        {
            return _activeTabId;
        }
        set
        {
            _activeTabId = value;
            UpdateButtonDisplay();
            UpdateContents();
        }
    }

    void ClickPageButton1()
    {
        activeTabId = "1";
    }

    void ClickPageButton2()
    {
        activeTabId = "2";
    }

    void ClickPageButton3()
    {
        activeTabId = "3";
    }

    void ClickPageButton4()
    {
        activeTabId = "4";
    }

    void ClickSingleExecute()
    {
        ExecuteGacha(true);
    }

    void ClickMultiExecute()
    {
        ExecuteGacha(false);
    }

    void ExecuteGacha(bool _single)
    {
        string gachaId = gacha.s("id");
        // b("flag", true) treats a missing flag as true, so only an explicit false shows the
        // warning.
        if (gachaWarningsDocument.has(gachaId) && gachaWarningsDocument.doc(gachaId).b("flag", true) == false) {
            var warning = gachaWarningsDocument.doc(gachaId);
            // Yes runs the chosen execute flow, which then shows its own priced confirm. No opens
            // the page named in campaign_page instead of drawing.
            SingletonAppMonoBehaviour<Common>.instance.modal.ShowYesNoModal(Localization.instance.Get("COMMON_TITLE_CONFIRM"), warning.s("body"), () => {
                if(_single)
                    SingleExecute();
                else
                    MultiExecute();
            }, () => {
                var message = new PageMessage(warning.s("campaign_page"));
                SingletonAppMonoBehaviour<Common>.instance.ShowPage(message, (Document)null);
            });
        } else {
            if (_single)
                SingleExecute();
            else
                MultiExecute();
        }
    }

    void SingleExecute()
    {
        // Earlier draw results are expired before the request, so anything reading these keys
        // afterwards sees only this draw.
        SingletonAppMonoBehaviour<Common>.instance.cache.Expire("temp_gacha_result");
        SingletonAppMonoBehaviour<Common>.instance.cache.Expire("temp_gacha_reward");
        string url = "/gachas/execute?id=" + gacha.i("id") + "&count=1";
        // This overload sends the url when the user confirms and hands the response JSON to the
        // callback. The message fills in the gacha name and the price text built by
        // UpdateContents.
        this.common.modal.ShowYesNoModal(
            Localization.instance.Get("COMMON_TITLE_CONFIRM"),
            string.Format(Localization.instance.Get("C_GACHAINDEXPARTS_INFO_GACHA_CONF"), nameLabel.text, singleExecuteStr),
            url,
            (JSONObject _json) => {
                // When ResponseFilter returns true, the unit animation is skipped and user data is
                // reloaded instead. Otherwise the response drives the unit-get animation.
                if (SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(_json, false, true))
                    ReloadData();
                else
                    SingletonAppMonoBehaviour<Common>.instance.ShowUnitGetAnimation(_json);
            },
            null
        );
    }

    void MultiExecute()
    {
        SingletonAppMonoBehaviour<Common>.instance.cache.Expire("temp_gacha_result");
        SingletonAppMonoBehaviour<Common>.instance.cache.Expire("temp_gacha_reward");
        // A multiExecuteCount of 10 yields count=10. In the point-price path the count may be
        // lower, as computed in UpdateContents.
        string url = "/gachas/execute?id=" + gacha.s("id") + "&count=" + multiExecuteCount;
        this.common.modal.ShowYesNoModal(
            Localization.instance.Get("COMMON_TITLE_CONFIRM"),
            string.Format(Localization.instance.Get("C_GACHAINDEXPARTS_INFO_GACHA_CONF"), nameLabel.text, multiExecuteStr),
            url,
            (JSONObject _json) => {
                if (SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(_json, false, true))
                    ReloadData();
                else
                    SingletonAppMonoBehaviour<Common>.instance.ShowUnitGetAnimation(_json);
            },
            null
        );
    }

    void ReloadData()
    {
        // Asks the server to resend user data for the gacha-execute context. The response goes
        // through ResponseFilter with the same flags the execute callbacks use.
        string url = Setting.getBaseURL() + "/users/reload_data?on=gachas_execute";
        JSONRequester.GetFromServer(url, (JSONObject _json) => {
            common.ResponseFilter(_json, false, true);
        });
    }

    void ClickUnitList()
    {
        // Stacks the available-units page and passes this gacha's available_list_option as its
        // document.
        var pageMessage = new PageMessage("name=GachaAvailableList&method=Stack");
        common.ShowPage(pageMessage, gacha.doc("available_list_option"));
    }

    public override IEnumerator OnRequireDocumentUpdated(string _transactionId, string _key)
    {
        // Re-reads the warnings from cache and redraws on every required-document update, whatever
        // the key.
        gachaWarningsDocument = common.cache.Get("gacha_warnings");
        UpdateButtonDisplay();
        UpdateContents();
        yield break;
    }

    public override IEnumerator OnShow()
    {
        // Tab setup runs only on the first show. Later shows keep the existing tabs and the active
        // tab.
        if (!firstTimeShow)
            yield break;

        gachaDocuments = new Dictionary<string, Document>();
        var gachas = common.cache.Get("gachas");
        foreach (var _doc in gachas.docList)
        {
            var _tabId = _doc.i("list_type_id");
            // list_type_id values 0 to 3 map to tabs "1" to "4", and any larger id goes to tab
            // "1"; for example, id 2 goes to tab "3".
            if (_tabId < 4)
                gachaDocuments.Add((_tabId + 1).ToString(), _doc);
            else
                gachaDocuments.Add("1", _doc);
        }

        gachaWarningsDocument = common.cache.Get("gacha_warnings");
        // Tab "2" is the default and must exist in gachaDocuments, since the setter redraws
        // immediately. Tab "1" starts disabled with the grey sprite unless its time window is
        // found open.
        activeTabId = "2";
        pageButton_1.isEnabled = false;
        pageButton_1.disabledSprite = "icon-tab_limited_disable";
        if (gachaDocuments.ContainsKey("1"))
        {
            if (gachaDocuments["1"].has("began_at") &&
                PageBase.IsValidTime(gachaDocuments["1"].i("began_at"), gachaDocuments["1"].i("ended_at"))
            ) {
                activeTabId = "1";
                pageButton_1.disabledSprite = "icon-tab_limited";
            }
            // The checker starts whenever the limited gacha has a start time, even when its window
            // is not open yet, so the tab can appear once the window opens.
            if (gachaDocuments["1"].has("began_at"))
                StartCoroutine("GachaLimitChecker");
                
        }

        yield break;
    }

    /// <summary>
    /// Loops forever at one-second intervals. The tab's current sprite name records whether tab "1"
    /// is shown as open, so each switch happens only once per window change.
    /// </summary>
    protected IEnumerator GachaLimitChecker()
    {
        while(true)
        {
            bool isActived = false;
			if (gachaDocuments.ContainsKey("1") &&
			    gachaDocuments["1"].has("began_at") &&
			    PageBase.IsValidTime(gachaDocuments["1"].i("began_at"), gachaDocuments["1"].i("ended_at"))
			) {
                // Acts only on the closed-to-open transition: it swaps the sprites and enables the
                // tab. If the tab already shows as open, nothing changes.
                if(pageButton_1.target.spriteName == "icon-tab_limited_disable"){
                    pageButton_1.disabledSprite = "icon-tab_limited";
                    pageButton_1.isEnabled = true;
                    pageButton_1.target.spriteName = "icon-tab_limited";
                }
                isActived = true;
            }

            // update button display
            if(!isActived && pageButton_1.target.spriteName == "icon-tab_limited"){
                // On the open-to-closed transition, a user on tab "1" is moved to tab "2". Any
                // open modal is dismissed as if No were pressed, so a confirm for the expired
                // gacha cannot go ahead.
                if(activeTabId == "1") {
                    activeTabId = "2";
                    // close modal
                    if (SingletonAppMonoBehaviour<Common>.instance.modal.IsShow())
						SingletonAppMonoBehaviour<Common>.instance.modal.gameObject.SendMessage("NoClicked");
                }
                // Restores the grey disabled look, so the next opening is again detected by sprite
                // name.
                pageButton_1.disabledSprite = "icon-tab_limited_disable";
                pageButton_1.isEnabled = false;
                pageButton_1.target.spriteName = "icon-tab_limited_disable";
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    public void UpdateContents()
    {
        // Throws KeyNotFoundException if the active tab has no gacha.
        gacha = gachaDocuments[activeTabId];
        nameLabel.text = gacha.s("name");
        // Turns literal backslash-n sequences in the server text into real line breaks.
        descriptionLabel.text = gacha.s("description").Replace("\\n", "\n");
        var userGachaPoint = common.cache.Get("user").i("gacha_point");
        var userCoin = common.cache.Get("user_coin").i("amount");
        var pointPrice = gacha.i("point");
        var coinPrice = gacha.i("price");
        var maxExecuteBonus = gacha.i("max_execute_bonus");
        var maxExecutableCount = gacha.i("max_executable_count");
        // maxExecuteCount is the displayed draw total including bonus draws, while only
        // maxExecutableCount draws are paid; for example, 10 paid plus 1 bonus shows 11.
        var maxExecuteCount = maxExecuteBonus + maxExecutableCount;
        multiExecuteCount = maxExecutableCount;

        // Resets to the default layout first, so options from the previously shown gacha do not
        // linger.
        singleExecuteStr = "";
        multiExecuteStr = "";

        singleExecuteButton.gameObject.SetActive(true);
        multiExecuteButton.gameObject.SetActive(true);
        singlePriceLabel.gameObject.SetActive(true);
        multiPriceLabel.gameObject.SetActive(true);
        detailButton.gameObject.SetActive(false);
        specialButton.gameObject.SetActive(false);
        unitListButton.gameObject.SetActive(true);
        descriptionLabel.lineWidth = 200;
        nameSprite.gameObject.transform.localPosition = new Vector3(-62.0f, nameSprite.gameObject.transform.localPosition.y, nameSprite.gameObject.transform.localPosition.z);
        nameLabel.gameObject.transform.localPosition = new Vector3(-62.0f, nameLabel.gameObject.transform.localPosition.y, nameLabel.gameObject.transform.localPosition.z);
        nameSprite.gameObject.transform.localScale = new Vector3(308.0f, nameSprite.gameObject.transform.localScale.y, nameSprite.gameObject.transform.localScale.z);

        Document gachaButtonOptions = common.cache.Get("gacha_button_options");
        bool isSingleExecute = true;
        int nameLabelLength = 12;
        // A detail option adds the detail button and narrows the description. A special option
        // replaces both execute buttons with one special button labelled from special_label.
        // unit_list_invisible hides the list button and widens the name area, which then allows 17
        // characters.
        if(gachaButtonOptions.has(gacha.s("id")) == true){
            
            if(gachaButtonOptions.doc(gacha.s("id")).has("detail_onclick_option")){
                detailButton.gameObject.SetActive(true);
                descriptionLabel.lineWidth = 150;
            }

            if(gachaButtonOptions.doc(gacha.s("id")).has("special_onclick_option")){
                // Setting this to false makes the price branches below fall through to the final
                // else.
                isSingleExecute = false;
                singleExecuteButton.gameObject.SetActive(false);
                multiExecuteButton.gameObject.SetActive(false);
                singlePriceLabel.gameObject.SetActive(false);
                multiPriceLabel.gameObject.SetActive(false);
                specialButton.gameObject.SetActive(true);
                specialButton.gameObject.GetComponentInChildren<UILabel>().text = gachaButtonOptions.doc(gacha.s("id")).s("special_label");
            }

            if(gachaButtonOptions.doc(gacha.s("id")).b("unit_list_invisible") == true){
                unitListButton.gameObject.SetActive(false);
                nameSprite.gameObject.transform.localPosition = new Vector3(-6.0f, nameSprite.gameObject.transform.localPosition.y, nameSprite.gameObject.transform.localPosition.z);
                nameLabel.gameObject.transform.localPosition = new Vector3(-6.0f, nameLabel.gameObject.transform.localPosition.y, nameLabel.gameObject.transform.localPosition.z);
                nameSprite.gameObject.transform.localScale = new Vector3(420.0f, nameSprite.gameObject.transform.localScale.y, nameSprite.gameObject.transform.localScale.z);
                nameLabelLength = 17;
            }
        }

        // Names longer than the allowed length shrink horizontally: 16 characters against a limit
        // of 12 give an x-scale of 12 / 16 × 19 = 14.25. Shorter names keep a scale of 19.
        int length = nameLabel.text.Length;
        if(nameLabelLength < length)
            nameLabel.gameObject.transform.localScale = new Vector3(float.Parse(nameLabelLength.ToString()) / length * 19, 19, 1);
        else
            nameLabel.gameObject.transform.localScale = new Vector3(19, 19, 1);

        // Coin price takes precedence, so the point branch runs only when coinPrice is 0 or less.
        if(coinPrice > 0 && isSingleExecute != false) {
            // update singleExecuteButton
            if(coinPrice <= userCoin){
                singleExecuteButton.isEnabled = true;
            }else{
                singleExecuteButton.isEnabled = false;
            }

            // update multiExecuteButton
            if(maxExecutableCount > 1){
                multiExecuteButton.gameObject.SetActive(true);
                multiButtonLabel.text = string.Format(Localization.instance.Get("C_GACHAINDEXPARTS_LABEL_GACHA_COUNT"), maxExecuteCount);
                // The multi button is enabled only if every paid draw is affordable; for example,
                // price 50 × 10 = 500 needs at least 500 coins. Its label shows the count
                // including bonus draws.
                multiExecuteButton.isEnabled = ((coinPrice * maxExecutableCount) <= userCoin);
            }else{
                multiExecuteButton.gameObject.SetActive(false);
            }

            // prices
            singleExecuteStr = coinPrice.ToString("N0") + Localization.instance.Get("C_GACHAINDEXPARTS_CONST_DIAMOND");
            multiExecuteStr = (coinPrice * multiExecuteCount).ToString("N0") + Localization.instance.Get("C_GACHAINDEXPARTS_CONST_DIAMOND");
            singlePriceLabel.text = string.Format(Localization.instance.Get("C_GACHAINDEXPARTS_LABEL_SINGLE_D_GACHA_PRICE"), coinPrice.ToString("N0"));
            multiPriceLabel.text = string.Format(Localization.instance.Get("C_GACHAINDEXPARTS_LABEL_MULTI_D_GACHA_PRICE"), (coinPrice * multiExecuteCount).ToString("N0"));
            if(maxExecuteBonus > 0){
                multiProfitLabel.gameObject.SetActive(true);
                // Profit is the value of the bonus draws at the single price; for example, 50 × 1
                // = 50.
                multiProfitLabel.text = string.Format(Localization.instance.Get("C_GACHAINDEXPARTS_LABEL_D_GACHA_PROFIT"), (coinPrice * maxExecuteBonus).ToString("N0"));
            }else{
                multiProfitLabel.gameObject.SetActive(false);
            }
        } else if(pointPrice > 0 && isSingleExecute != false) {
            // update singleExecuteButton
            if(pointPrice <= userGachaPoint){
                singleExecuteButton.isEnabled = true;
            }else{
                singleExecuteButton.isEnabled = false;
            }

            // update multiExecuteButton
            if(maxExecutableCount > 1){
                multiExecuteButton.gameObject.SetActive(true);
                multiButtonLabel.text = string.Format(Localization.instance.Get("C_GACHAINDEXPARTS_LABEL_GACHA_COUNT"), maxExecuteCount.ToString("N0"));
                // When the full paid batch is unaffordable but at least two draws are affordable,
                // the batch shrinks to what the points cover. With price 300, 10 paid plus 1 bonus
                // and 1000 points: 3000 > 1000 and 600 <= 1000, so count = 1000 / 300 = 3, capped
                // at 11, and the label shows 3. With fewer than two affordable draws, the button
                // is hidden.
                if((pointPrice * maxExecutableCount) <= userGachaPoint){
                    multiExecuteButton.isEnabled = true;
                } else if((pointPrice * 2) <= userGachaPoint) {
                    multiExecuteCount = userGachaPoint/pointPrice;
                    multiExecuteCount = Mathf.Min(multiExecuteCount, maxExecuteCount);
                    multiButtonLabel.text = string.Format(Localization.instance.Get("C_GACHAINDEXPARTS_LABEL_GACHA_COUNT"), multiExecuteCount.ToString("N0"));
                    multiExecuteButton.isEnabled = true;
                }else{
                    multiExecuteButton.gameObject.SetActive(false);
                }
            }else{
                multiExecuteButton.gameObject.SetActive(false);
            }

            singleExecuteStr = pointPrice.ToString("N0") + Localization.instance.Get("COMMON_LABEL_GOLD");
            // Uses multiExecuteCount, so a reduced batch also lowers the price that is shown and
            // confirmed.
            multiExecuteStr = (pointPrice * multiExecuteCount).ToString("N0") + Localization.instance.Get("COMMON_LABEL_GOLD");
            singlePriceLabel.text = string.Format(Localization.instance.Get("C_GACHAINDEXPARTS_LABEL_SINGLE_G_GACHA_PRICE"), pointPrice.ToString("N0"));
            multiPriceLabel.text = string.Format(Localization.instance.Get("C_GACHAINDEXPARTS_LABEL_MULTI_G_GACHA_PRICE"), (pointPrice * multiExecuteCount).ToString("N0"));
            if(maxExecuteBonus > 0){
                multiProfitLabel.gameObject.SetActive(true);
                multiProfitLabel.text = string.Format(Localization.instance.Get("C_GACHAINDEXPARTS_LABEL_G_GACHA_PROFIT"), (pointPrice * maxExecuteBonus).ToString("N0"));
            }else{
                multiProfitLabel.gameObject.SetActive(false);
            }
        } else {
            // Free gachas and gachas with a special option both land here. In the special case
            // both buttons are already hidden.
            singleExecuteButton.isEnabled = false;
            multiExecuteButton.isEnabled = false;
        }
    }

    public override IEnumerator OnDispose()
    {
        // Hides the selection marker when the page is disposed; UpdateButtonDisplay shows it
        // again.
        selectedGo.SetActive(false);
        yield break;
    }

    public void UpdateButtonDisplay()
    {
        // Tab "1" is enabled only while the limited gacha's window is open. The active tab is then
        // disabled so it cannot be clicked again, drawn at depth 5 above the others, and the
        // marker slides over it in 0.05 seconds. An id outside "1" to "4" leaves every open tab
        // enabled and the marker unmoved.
        var tweenTime = 0.05f;
        selectedGo.SetActive(true);
        pageButton_1.isEnabled = false;
        if(gachaDocuments.ContainsKey("1")
            && gachaDocuments["1"].has("began_at")
            && PageBase.IsValidTime(gachaDocuments["1"].i("began_at"), gachaDocuments["1"].i("ended_at")) ){
            pageButton_1.isEnabled = true;
        }
        pageButton_2.isEnabled = true;
        pageButton_3.isEnabled = true;
        pageButton_4.isEnabled = true;
        pageButton_1.target.depth = 1;
        pageButton_2.target.depth = 2;
        pageButton_3.target.depth = 3;
        pageButton_4.target.depth = 4;
        switch (activeTabId) {
        case "1":
            TweenPosition.Begin(selectedGo, tweenTime, new Vector3(-116.5f, 117.0f, -2.0f));
            pageButton_1.isEnabled = false;
            pageButton_1.target.depth = 5;
            break;
        case "2":
            TweenPosition.Begin(selectedGo, tweenTime, new Vector3(-61.0f, 117.0f, -2.0f));
            pageButton_2.isEnabled = false;
            pageButton_2.target.depth = 5;
            break;
        case "3":
            TweenPosition.Begin(selectedGo, tweenTime, new Vector3(-6.0f, 117.0f, -2.0f));
            pageButton_3.isEnabled = false;
            pageButton_3.target.depth = 5;
            break;
        case "4":
            TweenPosition.Begin(selectedGo, tweenTime, new Vector3(50.0f, 117.0f, -2.0f));
            pageButton_4.isEnabled = false;
            pageButton_4.target.depth = 5;
            break;
        }
    }

    /// <summary>
    /// Opens the page described by this gacha's detail_onclick_option, and does nothing when there
    /// is none.
    /// </summary>
    public void OnDetailClick(){
        var _option = OnclickPageMessage("detail_onclick_option");
        if(_option != null){
            this.CreateMessageAndShowPage(_option, SingletonAppMonoBehaviour<Common>.instance, null, this);
        }
    }

    public void OnSpecialClick(){
        var _option = OnclickPageMessage("special_onclick_option");
        if(_option != null){
            this.CreateMessageAndShowPage(_option, SingletonAppMonoBehaviour<Common>.instance, null, this);
        }
    }

    /// <summary>
    /// Returns the option document under _key for the current gacha. It returns null when the gacha
    /// has no button options or lacks that key.
    /// </summary>
    private Document OnclickPageMessage(string _key){
        Document _page = null;
        var gachaButtonOptions = common.cache.Get("gacha_button_options");
        if(gachaButtonOptions.has(gacha.s("id")) == true){
            if(gachaButtonOptions.doc(gacha.s("id")).has(_key)){
                _page = gachaButtonOptions.doc(gacha.s("id")).doc(_key);
            }
        }
        return _page;
    }
}
