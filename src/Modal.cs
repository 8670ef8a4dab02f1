/*
 * Drives one reusable dialog that shows either an OK panel or a yes/no panel, filled with a title
 * and body text or with an instantiated custom prefab. Callers reset it with Init or InitCustom,
 * then set the body and per-button actions, then call a Show variant; the convenience ShowOkModal
 * and ShowYesNoModal overloads chain those steps in that order. Each button click goes through
 * ClickedFunction, which opens a page by message, sends a server request to a relative URL, or
 * just hides and runs a plain callback. currentIndex counts initialisations so a late response
 * only hides the dialog it belongs to, and isYesTransactionExecuting blocks a second request while
 * one is pending.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Modal : MonoBehaviour
{
    /// <summary>
    /// Parent for custom prefab content; Init and InitCustom destroy all of its children, so
    /// anything placed here lasts only until the next initialisation.
    /// </summary>
    public Transform temporaryTr;

    /// <summary>
    /// Set by Show and cleared by Hide, and read through IsShow; Hide clears it as soon as the
    /// zoom-out tween starts.
    /// </summary>
    bool show = false;

    public Common common;
    /// <summary>
    /// Incremented by every Init and InitCustom; ClickedFunction reads it before a request and
    /// compares it afterwards, so a response that arrives after the dialog was reused for another
    /// message does not hide the new one.
    /// </summary>
    public int currentIndex;

    public string title;
    public string body;
    /// <summary>
    /// Yes-button route: a non-empty page message wins over url, and url wins over a plain callback
    /// (see ClickedFunction).
    /// </summary>
    public string pageMessageString;
    public string url;
    public Action callback;
    public Action<JSONObject> callbackRequest;

    /// <summary>
    /// No-button counterparts of the yes-button route fields, used by NoClicked.
    /// </summary>
    public string noPageMessageString;
    public string noUrl;
    public Action noCallback;
    public Action<JSONObject> noCallbackRequest;

    /// <summary>
    /// OK-button counterparts, used by OkClicked; SetCallback writes the yes and OK callbacks
    /// together, so one call serves whichever panel is shown.
    /// </summary>
    public string okPageMessageString;
    public string okUrl;
    public Action okCallback;
    public Action<JSONObject> okCallbackRequest;

    /// <summary>
    /// Run by OnCloseClicked after hiding; both initialisers reset it to null.
    /// </summary>
    public Action closeCallback;

    public GameObject customGo;

    public GameObject panelGo;
    public GameObject yesNoPanelGo;
    public GameObject okPanelGo;

    public UILabel titleLabel;
    public GameObject titleBackgroundGo;
    public UILabel bodyLabel;

    public UITexture overlay;

    public UIImageButton yesButton;
    public UIImageButton noButton;
    public UIImageButton okButton;
    public UIImageButton closeButton;

    /// <summary>
    /// True while a URL request started by a click is pending; the response handler or
    /// WatchLoadingTimeout clears it.
    /// </summary>
    bool isYesTransactionExecuting = false;

    public bool IsShow()
    {
        return show;
    }

    /// <summary>
    /// The title background shows for any title other than the empty string; the prefab overloads
    /// default the title to empty, so they show no title background unless one is passed.
    /// </summary>
    bool titleBackgroundEnable()
    {
        return title != string.Empty;
    }

    /// <summary>
    /// Called at the start of every click so no other button can fire while the action runs;
    /// closeButton is optional and only touched when assigned.
    /// </summary>
    public void DisableButton()
    {
        yesButton.isEnabled = false;
        noButton.isEnabled = false;
        okButton.isEnabled = false;
        if (closeButton != null)
        {
            closeButton.isEnabled = false;
        }
    }

    /// <summary>
    /// ClickedFunction never calls this, so buttons disabled by a click come back only through the
    /// next Init or InitCustom.
    /// </summary>
    public void EnableButton()
    {
        yesButton.isEnabled = true;
        noButton.isEnabled = true;
        okButton.isEnabled = true;
        if (closeButton != null)
        {
            closeButton.isEnabled = true;
        }
    }

    void Awake()
    {
        // Caches the shared Common singleton; Show, Hide and ClickedFunction go through this
        // field.
        common = SingletonAppMonoBehaviour<Common>.instance;
    }

    /// <summary>
    /// Call after Init: Init destroys every child of temporaryTr. The instance sits one unit in
    /// front (z = -1) and gets the prefab's local scale after reparenting.
    /// </summary>
    public void SetPrefab(GameObject _prefab)
    {
        customGo = SingletonAppMonoBehaviour<Common>.instance.InstantiateByRatio(_prefab);
        customGo.transform.parent = temporaryTr;
        customGo.transform.localPosition = new Vector3(0, 0, -1);
        customGo.transform.localScale = _prefab.transform.localScale;
        customGo.SetActive(true);
    }

    /// <summary>
    /// Each convenience overload uses the same order: Init first, because it wipes all content and
    /// routes, then content, then callbacks, then the Show call that copies title and body into the
    /// labels.
    /// </summary>
    public void ShowOkModal(GameObject _prefab, Action _callback = null)
    {
        Init();
        SetPrefab(_prefab);
        SetCallback(_callback);
        ShowOkModal();
    }

    public void ShowOkModal(string _title, string _body, Action _callback = null)
    {
        Init(_title);
        SetBody(_body);
        SetCallback(_callback);
        ShowOkModal();
    }

    /// <summary>
    /// With a URL, yes sends a request and hands the response to _yesCallback; no only hides and
    /// runs _noCallback, because Init left noUrl and noPageMessageString null.
    /// </summary>
    public void ShowYesNoModal(string _title, string _body, string _url, Action<JSONObject> _yesCallback = null, Action _noCallback = null)
    {
        Init(_title);
        SetBody(_body);
        SetCallback(_url, _yesCallback);
        SetNoCallback(_noCallback);
        ShowYesNoModal();
    }

    /// <summary>
    /// Prefab variant: Init leaves the no button with no route or callback, so pressing it only
    /// hides the dialog.
    /// </summary>
    public void ShowYesNoModal(GameObject _prefab, string _url, Action<JSONObject> _callback = null ,string title = "")
    {
        Init(title);
        SetPrefab(_prefab);
        SetCallback(_url, _callback);
        ShowYesNoModal();
    }

    public void ShowYesNoModal(string _title, string _body, Action _yesCallback = null, Action _noCallback = null)
    {
        Init(_title);
        SetBody(_body);
        SetCallback(_yesCallback);
        SetNoCallback(_noCallback);
        ShowYesNoModal();
    }

    public void ShowYesNoModal(GameObject _prefab, Action _callback = null, string title = "")
    {
        Init(title);
        SetPrefab(_prefab);
        SetCallback(_callback);
        ShowYesNoModal();
    }

    /// <summary>
    /// Init : Initializes the modal
    /// </summary>
    /// <param name="_title">Title.</param>
    /// <param name="showOverlay">呼出し元が背後のボタンロックを呼んだ後、OK ボタンで close する場合、overlay を表示させないとボタンがロックしたままになるので、表示させる</param>
    public void Init(string _title = "", bool showOverlay = true)
    {
        title = _title;
        body = string.Empty;

        // Every route is nulled so nothing set for the previous dialog can fire from the new one's
        // buttons.
        url = null;
        pageMessageString = null;
        callbackRequest = null;
        callback = null;

        noUrl = null;
        noPageMessageString = null;
        noCallbackRequest = null;
        noCallback = null;

        okUrl = null;
        okPageMessageString = null;
        okCallbackRequest = null;
        okCallback = null;

        customGo = null;

        // The close button starts hidden; ShowCloseButton or InitCustom's show_close_btn makes it
        // visible.
        if (closeButton != null)
        {
            closeButton.gameObject.SetActive(false);
        }
        closeCallback = null;

        overlay.gameObject.SetActive(showOverlay);
        // Starts a new dialog generation; see currentIndex.
        ++currentIndex;
        EnableButton();

        // Destroy is deferred to the end of the frame; a prefab added by SetPrefab right after
        // Init is not affected because it is parented after this loop has run.
        foreach (Transform _transform in temporaryTr)
        {
            Destroy(_transform.gameObject);
        }

        // Restores the default labels, styles, sizes and sounds, because InitCustom may have
        // changed them on these shared buttons.
        okButton.transform.Find("Label").GetComponent<UILabel>().text = "OK";
        yesButton.transform.Find("Label").GetComponent<UILabel>().text = Localization.instance.Get("COMMON_BTN_YES");
        noButton.transform.Find("Label").GetComponent<UILabel>().text = Localization.instance.Get("COMMON_BTN_NO");

        SetButtonStyle(okButton, "green");
        SetButtonStyle(yesButton, "green");
        SetButtonStyle(noButton, "red");

        SetButtonImageScale(okButton, 156, 76);
        SetButtonImageScale(yesButton, 156, 76);
        SetButtonImageScale(noButton, 156, 76);

        okButton.transform.GetComponent<UIButtonSound>().audioClip = SingletonAppMonoBehaviour<Common>.instance.audioManager.clips["sound/S-2"];
        yesButton.transform.GetComponent<UIButtonSound>().audioClip = SingletonAppMonoBehaviour<Common>.instance.audioManager.clips["sound/S-2"];
        noButton.transform.GetComponent<UIButtonSound>().audioClip = SingletonAppMonoBehaviour<Common>.instance.audioManager.clips["sound/S-4"];
    }

    /// <summary>
    /// InitCustom : Initializes the modal
    /// optional value must be default
    /// </summary>
    public void InitCustom(Document _document)
    {
        // Same reset as Init but read from a Document, with each key falling back to Init's value;
        // routes default to the empty string rather than null, which ClickedFunction treats the
        // same. Literal backslash-n pairs in the body become real line breaks.
        title = _document.s("title", string.Empty);
        body = _document.s("body", string.Empty).Replace("\\n", "\n");

        // Document sides map to buttons: right is yes, left is no, center is OK.
        url = _document.s("right_url", string.Empty);
        pageMessageString = _document.s("right_page_message", string.Empty);
        callbackRequest = null;
        callback = null;

        noUrl = _document.s("left_url", string.Empty);
        noPageMessageString = _document.s("left_page_message", string.Empty);
        noCallbackRequest = null;
        noCallback = null;

        okUrl = _document.s("center_url", string.Empty);
        okPageMessageString = _document.s("center_page_message", string.Empty);
        okCallbackRequest = null;
        okCallback = null;

        customGo = null;

        if (closeButton != null)
        {
            // Visible only when show_close_btn is true; absent means hidden.
            closeButton.gameObject.SetActive(_document.b("show_close_btn", false));
        }
        closeCallback = null;

        overlay.gameObject.SetActive(true);
        ++currentIndex;
        EnableButton();

        foreach (Transform _transform in temporaryTr)
        {
            Destroy(_transform.gameObject);
        }

        okButton.transform.Find("Label").GetComponent<UILabel>().text = _document.s("center_label", "OK");
        yesButton.transform.Find("Label").GetComponent<UILabel>().text = _document.s("right_label", Localization.instance.Get("COMMON_BTN_YES"));
        noButton.transform.Find("Label").GetComponent<UILabel>().text = _document.s("left_label", Localization.instance.Get("COMMON_BTN_NO"));

        SetButtonStyle(okButton, _document.s("center_style", "green"));
        SetButtonStyle(yesButton, _document.s("right_style", "green"));
        SetButtonStyle(noButton, _document.s("left_style", "red"));

        // Sizes default to 156 by 76, the same as Init.
        SetButtonImageScale(okButton, _document.i("center_scale_x", 156), _document.i("center_scale_y", 76));
        SetButtonImageScale(yesButton, _document.i("right_scale_x", 156), _document.i("right_scale_y", 76));
        SetButtonImageScale(noButton, _document.i("left_scale_x", 156), _document.i("left_scale_y", 76));

        okButton.transform.GetComponent<UIButtonSound>().audioClip = SingletonAppMonoBehaviour<Common>.instance.audioManager.clips[_document.s("center_se", "sound/S-2")];
        yesButton.transform.GetComponent<UIButtonSound>().audioClip = SingletonAppMonoBehaviour<Common>.instance.audioManager.clips[_document.s("right_se", "sound/S-2")];
        noButton.transform.GetComponent<UIButtonSound>().audioClip = SingletonAppMonoBehaviour<Common>.instance.audioManager.clips[_document.s("left_se", "sound/S-4")];
    }

    public void SetBody(string _text)
    {
        body = _text;
    }

    /// <summary>
    /// Gives the yes and OK buttons the same page message; the no button is left unchanged.
    /// </summary>
    public void SetCallbackPageMessage(string _message)
    {
        pageMessageString = _message;
        okPageMessageString = _message;
    }

    /// <summary>
    /// Sets only the yes URL; yes and OK callbacks are cleared, and okUrl is not written.
    /// </summary>
    public void SetCallback(string _url)
    {
        url = _url;
        callback = null;
        callbackRequest = null;
        okCallback = null;
        okCallbackRequest = null;
    }

    /// <summary>
    /// Sets the yes URL and uses one response handler for both yes and OK; okUrl is not written
    /// here.
    /// </summary>
    public void SetCallback(string _url, Action<JSONObject> _callback)
    {
        url = _url;
        callbackRequest = _callback;
        okCallbackRequest = _callback;
    }

    /// <summary>
    /// Clearing url sends the yes button down the plain hide-then-callback path unless a page
    /// message is set.
    /// </summary>
    public void SetCallback(Action _callback)
    {
        url = null;
        callback = _callback;
        okCallback = _callback;
    }

    public void SetNoCallback(Action _noCallback)
    {
        noCallback = _noCallback;
    }

    public void SetCloseCallback(Action _closeCallback)
    {
        closeCallback = _closeCallback;
    }

    /// <summary>
    /// Assigns all four sprite names, then calls the button's OnEnable so the new sprites are
    /// applied while it is already active.
    /// </summary>
    public void SetButtonStyle(UIImageButton _button, string _normal, string _hover, string _pressed, string _disabled)
    {
        _button.normalSprite = _normal;
        _button.hoverSprite = _hover;
        _button.pressedSprite = _pressed;
        _button.disabledSprite = _disabled;
        _button.OnEnable();
    }

    /// <summary>
    /// A colour with no matching case leaves the sprites unchanged; every colour uses its normal
    /// sprite for hover and shares one disabled sprite.
    /// </summary>
    public void SetButtonStyle(UIImageButton _button, string _color)
    {
        switch (_color)
        {
        case "default":
            SetButtonStyle(_button, "9s_btnDefault-basic", "9s_btnDefault-basic", "9s_btnDefault-basic_pushed", "9s_btnDefault-disable");
            break;
        case "green":
            SetButtonStyle(_button, "9s_btnDefault-green", "9s_btnDefault-green", "9s_btnDefault-green_pushed", "9s_btnDefault-disable");
            break;
        case "red":
            SetButtonStyle(_button, "9s_btnDefault-red", "9s_btnDefault-red", "9s_btnDefault-red_pushed", "9s_btnDefault-disable");
            break;
        case "yellow":
            SetButtonStyle(_button, "9s_btnDefault-yellow", "9s_btnDefault-yellow", "9s_btnDefault-yellow_pushed", "9s_btnDefault-disable");
            break;
        }
    }

    /// <summary>
    /// Scales the visual target and resizes the BoxCollider to the same x and y, so the clickable
    /// area matches the drawn one; each z is kept from the existing transforms.
    /// </summary>
    public void SetButtonImageScale(UIImageButton _button, int _scaleX, int _scaleY)
    {
        _button.target.transform.localScale = new Vector3(_scaleX, _scaleY, _button.target.transform.localScale.z);
        _button.GetComponent<BoxCollider>().size = new Vector3(_scaleX, _scaleY, _button.collider.transform.localScale.z);
    }

    /// <summary>
    /// Performs the same steps as ShowOkModal, and ShowTwoModal matches ShowYesNoModal.
    /// </summary>
    public void ShowOneModal()
    {
        titleLabel.text = title;
        bodyLabel.text = body;
        okPanelGo.SetActive(true);
        yesNoPanelGo.SetActive(false);
        if (titleBackgroundGo != null)
        {
            titleBackgroundGo.SetActive(titleBackgroundEnable());
        }
        Show();
    }

    public void ShowTwoModal()
    {
        titleLabel.text = title;
        bodyLabel.text = body;
        okPanelGo.SetActive(false);
        yesNoPanelGo.SetActive(true);
        if (titleBackgroundGo != null)
        {
            titleBackgroundGo.SetActive(titleBackgroundEnable());
        }
        Show();
    }

    /// <summary>
    /// The labels are filled only here, so a SetBody call made after showing changes nothing on
    /// screen until the next Show variant.
    /// </summary>
    public void ShowYesNoModal()
    {
        titleLabel.text = title;
        bodyLabel.text = body;
        okPanelGo.SetActive(false);
        yesNoPanelGo.SetActive(true);
        if (titleBackgroundGo != null)
        {
            titleBackgroundGo.SetActive(titleBackgroundEnable());
        }
        Show();
    }

    public void ShowOkModal()
    {
        titleLabel.text = title;
        bodyLabel.text = body;
        okPanelGo.SetActive(true);
        yesNoPanelGo.SetActive(false);
        if (titleBackgroundGo != null)
        {
            titleBackgroundGo.SetActive(titleBackgroundEnable());
        }
        Show();
    }

    /// <summary>
    /// Call after Init, because Init hides the close button again.
    /// </summary>
    public void ShowCloseButton()
    {
        if (closeButton != null)
        {
            closeButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// activeInHierarchy is false while the whole modal object is inactive, so after a Hide with no
    /// overlay both checks return false.
    /// </summary>
    public bool IsYesNoModal()
    {
        return yesNoPanelGo.activeInHierarchy;
    }

    public bool IsOkModal()
    {
        return okPanelGo.activeInHierarchy;
    }

    /// <summary>
    /// With an overlay, Common's zoom-in tween animates panelGo together with the overlay; without
    /// one, the dialog simply appears.
    /// </summary>
    public void Show()
    {
        show = true;
        gameObject.SetActive(true);
        if (overlay != null)
        {
            common.TweenZoomIn(panelGo, overlay.gameObject, null);
        }
    }

    /// <summary>
    /// Without an overlay the whole object is deactivated at once; otherwise Common's zoom-out
    /// tween runs on the panel and overlay.
    /// </summary>
    public void Hide()
    {
        show = false;
        if (overlay == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            common.TweenZoomOut(panelGo, overlay.gameObject, null);
        }
    }

    public void OkClicked()
    {
        this.ClickedFunction(okPageMessageString, okUrl, okCallback, okCallbackRequest);
    }

    public void NoClicked()
    {
        this.ClickedFunction(noPageMessageString, noUrl, noCallback, noCallbackRequest);
    }

    public void YesClicked()
    {
        this.ClickedFunction(pageMessageString, url, callback, callbackRequest);
    }

    /// <summary>
    /// Picks one route per click: a non-empty page message, else a non-empty URL, else the plain
    /// callback. For example, with a null message and url "/x", the request goes to
    /// Setting.getBaseURL() + "/x".
    /// </summary>
    public void ClickedFunction(string _pageMessage, string _url, Action _callback, Action<JSONObject> _callbackRequest)
    {
        int _beforeIndex = currentIndex;

        DisableButton();

        // The response lambda captures these copies and _beforeIndex, so it runs the actions of
        // this click even if a later Init replaces the fields.
        Action __callback = _callback;
        Action<JSONObject> __callbackRequest = _callbackRequest;
        if (_pageMessage != null && _pageMessage != string.Empty)
        {
            // Page route: opens the page, hides any loading tips, runs the callback and then
            // hides; no request is sent.
            common.ShowPage(_pageMessage, null);
            if (SingletonAppMonoBehaviour<Common>.instance.loading.loadingShown)
            {
                SingletonAppMonoBehaviour<Common>.instance.loading.TipsHide();
            }
            if (__callback != null)
            {
                __callback();
            }
            Hide();
        }
        else if (_url != null && _url != string.Empty)
        {
            // A repeated click while a request is pending stops here; the buttons were already
            // disabled above.
            if (isYesTransactionExecuting)
            {
                return;
            }
            isYesTransactionExecuting = true;
            // Started by name so the response handler can stop it by the same name.
            StartCoroutine("WatchLoadingTimeout");
            JSONRequester.GetFromServer(Setting.getBaseURL() + _url, new Action<JSONObject>(_json =>
            {
                StopCoroutine("WatchLoadingTimeout");
                bool _failed = common.ResponseFilter(_json, false, true);
                // Hides only when ResponseFilter returns false and no Init has run since the
                // click; both callbacks run either way.
                if (!_failed && _beforeIndex == currentIndex)
                {
                    Hide();
                }
                if (__callbackRequest != null)
                {
                    __callbackRequest(_json);
                }
                if (__callback != null)
                {
                    __callback();
                }
                isYesTransactionExecuting = false;
            }));
        }
        else
        {
            // Hides before the callback, so a callback that opens a new dialog on this component
            // is not hidden straight away.
            Hide();
            if (__callback != null)
            {
                __callback();
            }
        }
    }

    /// <summary>
    /// Hides first, then runs closeCallback if one is set.
    /// </summary>
    public void OnCloseClicked()
    {
        Hide();
        if (closeCallback != null)
        {
            closeCallback();
        }
    }

    /// <summary>
    /// Checks once a second against a limit of 20 seconds, or loading_timeout_sec from the cached
    /// consts. For example, a start at t = 100 with a 20-second limit fires at the first check
    /// after t = 120. It then clears the pending flag and shows the page-failed dialog, whose OK
    /// sends the app back to the top.
    /// </summary>
    IEnumerator WatchLoadingTimeout()
    {
        float _limit = Time.time + 20f;
        if (SingletonAppMonoBehaviour<Common>.instance.cache.consts != null)
        {
            _limit = Time.time + SingletonAppMonoBehaviour<Common>.instance.cache.consts.i("loading_timeout_sec", 20);
        }
        while (true)
        {
            yield return new WaitForSeconds(1f);
            if (_limit < Time.time)
            {
                isYesTransactionExecuting = false;
                ShowPageFailedModal(() =>
                {
                    SingletonAppMonoBehaviour<Common>.instance.InitAndGotoTop();
                });
                yield break;
            }
        }
    }

    /// <summary>
    /// None shows nothing and never calls _callback; Unknown and any unlisted value both show the
    /// page-failed dialog.
    /// </summary>
    public void ShowErrorModal(JSONRequester.ErrorType _errorType, Action _callback = null)
    {
        switch (_errorType)
        {
            case JSONRequester.ErrorType.None:
                break;
            case JSONRequester.ErrorType.Timeout:
                NetworkFailedModal(_callback);
                break;
            case JSONRequester.ErrorType.Error:
                ServerErrorModal(_callback);
                break;
            case JSONRequester.ErrorType.Unknown:
                ShowPageFailedModal(_callback);
                break;
            default:
                ShowPageFailedModal(_callback);
                break;
        }
    }

    /// <summary>
    /// Each error dialog goes through ShowOkModal, so it reinitialises the modal and replaces
    /// whatever it was showing.
    /// </summary>
    public void ShowPageFailedModal(Action _callback = null)
    {
        Debug.Log("ShowPageFailedModal");
        ShowOkModal(Localization.instance.Get("COMMON_TITLE_ERR"), Localization.instance.Get("C_MODAL_INFO_SHOW_PAGE_FAILED"), _callback);
    }

    public void NetworkFailedModal(Action _callback = null)
    {
        Debug.Log("NetworkFailedModal");
        ShowOkModal(Localization.instance.Get("COMMON_TITLE_COMMUNICATION_ERR"), Localization.instance.Get("C_MODAL_INFO_NETWORK_FAILED"), _callback);
    }

    public void ServerErrorModal(Action _callback = null)
    {
        Debug.Log("ServerErrorModal");
        ShowOkModal(Localization.instance.Get("COMMON_TITLE_COMMUNICATION_ERR"), Localization.instance.Get("C_MODAL_INFO_NETWORK_FAILED"), _callback);
    }

    public void AssetDownloadErrorModal(Action _callback = null)
    {
        Debug.Log("AssetDownloadErrorModal");
        ShowOkModal(Localization.instance.Get("COMMON_TITLE_COMMUNICATION_ERR"),
                    Localization.instance.Get("C_MODAL_INFO_ASSET_DOWNLOAD_ERROR"),
                    _callback);
    }

    #region Special Modals

    /// <summary>
    /// Works on Common's modal instance rather than this one. It loads the List prefab, moves it to
    /// y = 11 inside the dialog, and adds one row per reward with its icon, message and rarity.
    /// </summary>
    public void ShowContentsDialog(string _title, string _body, List<Document> _rewards, UIWidget.Pivot _pivot = UIWidget.Pivot.Right)
    {
        var go = (GameObject)Resources.Load("Common/ModalContents/List");

        SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(go);
        var modal = SingletonAppMonoBehaviour<Common>.instance.modal.customGo.GetComponent<ListModalContents>();
        var lp = modal.transform.localPosition;
        lp.y = 11;
        modal.transform.localPosition = lp;
        modal.SetTitle(_title);
        modal.pivot = _pivot;
        foreach (Document _reward in _rewards)
        {
            modal.AddRow(
                Content.IconAssetName(_reward.s("type"), _reward.i("id")),
                _reward.s("message"),
                _reward.i("rare_type_id"));
        }
    }

    #endregion
}
