/*
 * Shows a name-change dialog. It pre-fills the entry and shows any remaining lock time, strips and
 * checks the typed name, then closes itself and hands a yes/no confirmation to the shared Modal.
 * That confirmation requests url plus the escaped name, and callback runs only after Yes.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class ChangeNameModal : MonoBehaviour {
    public UserPage userPage = null;
    public Action callback = null;
    public UIInput input = null;
    public string defaultName = string.Empty;
    public long nameLockReleaseAt = 0;
    public UILabel noticeLabel = null;
    public string url = string.Empty;

    public void OnShow() {
        // テキストボックスをセットする.
        input.text = this.defaultName;
        // 説明文をセットする.
        string description = Localization.instance.Get("COMMON_INFO_CHANGE_NAME");
        // 変更制限が有る場合の処理.
        if (nameLockReleaseAt != 0) {
            // remain is the lock end minus server time, in the same units: 1000 - 400 = 600 is
            // passed to NiceTime, while an expired lock (remain <= 0) adds nothing.
            long remain = nameLockReleaseAt - Common.GetServerTime();
            if (0 < remain) {
                description += string.Format(Localization.instance.Get("COMMON_INFO_CHANGE_NAME_SUFFIX"), Common.NiceTime((int)remain));
            }
        }
        // 説明文を更新する.
        noticeLabel.text = description;
    }

    void SubmitButtonClick() {
        // コモンへの参照を確保.
        Modal m = Common.instance.modal;
        // 特殊文字の除去.
        string boardContent = this.input.text.Trim();
        // Removes every '[' and ']' after trimming, so "[Ab]c" becomes "Abc", and the checks below
        // see the cleaned text.
        var bracketRegex = new Regex(@"\[|\]");
        boardContent = bracketRegex.Replace(boardContent, string.Empty);

        // 未記入チェック.
        if (boardContent == string.Empty) {
            m.Init(Localization.instance.Get("COMMON_TITLE_ERR"), true);
            m.SetBody(Localization.instance.Get("C_CHANGENAMEMODAL_INFO_INPUT_NAME_EMPTY_VERIFY"));
            m.ShowOkModal();
            return;
        }

        // 8文字以上チェック.
        if (8 < boardContent.Length) {
            // Length is counted after cleaning, so 8 characters pass and 9 get this caution.
            m.ShowOkModal(Localization.instance.Get("COMMON_TITLE_CAUTION"), Localization.instance.Get("COMMON_INFO_NAME_INPUT_VERIFY"));
            return;
        }

        m.Init(Localization.instance.Get("C_CHANGENAMEMODAL_TITLE_CHANGE_NAME_CONF"), true);
        m.SetBody(string.Format(Localization.instance.Get("C_CHANGENAMEMODAL_INFO_CHANGE_NAME_CONF"), boardContent));
        string url = this.url + WWW.EscapeURL(boardContent);

        // The Yes answer requests this local url, not the field of the same name; both answers
        // re-enable touch because it is disabled just before the dialog appears.
        m.SetCallback(url, (_json) => {
            Common.instance.TouchEnable();
            if (this.callback != null) {
                callback();
            }
        });
        m.SetNoCallback(() =>{
            Common.instance.TouchEnable();
        });

        CloseButtonClick();
        Common.instance.TouchDisable();
        m.ShowYesNoModal();
        this.input.text = string.Empty;
    }

    void CloseButtonClick() {
        Common c= Common.instance;
        c.TweenZoomOut(this.gameObject, c.overlayGo);
    }
}
