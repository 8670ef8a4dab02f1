/*
 * Fills one campaign row from its document and runs the receive request. UpdateContents sets the
 * name, the description (with literal "\n" sequences turned into real line breaks), the reward
 * name, the reward count, the icon and the frame. The receive button's state comes from the
 * isReceiveButtonEnabled flag together with the serial number input. OnTextChange recomputes that
 * state and runs after filling and after every server reply. OnClickReceive posts the id and
 * serial number and shows any returned rewards. For types other than
 * "Campaign::TwitterSerialNumber", a status of 0 or 1 stores a PlayerPrefs flag "Campaign"+id,
 * which IsReceived reads back on later fills.
 */
using UnityEngine;
using System;

public class CampaignListRow2 : ListRowBase
{
    public UILabel nameLabel;
    public UILabel messageLabel;
    public UILabel timeLabel;
    public UITexture iconTexture;
    public UIInput inputSerialNumber;
    public UIImageButton buttonReceive;
    public GameObject frameGo;
    public UILabel rewardNameLabel;
    private bool isReceiveButtonEnabled = true;

    public override void UpdateContents()
    {
        nameLabel.text = document.s("name");
        messageLabel.text = document.s("description").Replace("\\n", "\n");
        rewardNameLabel.text = document.s("reward_name");
        // The count is written only when it is 2 or more; for 0 or 1, timeLabel keeps whatever
        // text it already had.
        if (1 < document.i("reward_count"))
        {
            timeLabel.text = string.Format("×{0}", document.i("reward_count"));
        }
        SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(this.SetImageAsset(
            document.s("reward_asset_name"), iconTexture, null));
        // "with_frame" defaults to true, so the frame is hidden only when the key is present and
        // false; nothing here turns it back on.
        if(!document.b("with_frame", true))
        {
            frameGo.SetActive(false);
        }

        // 既に受け取り済みのキャンペーンはボタンを無効にする　ただしPlayerPrefs保存に失敗する可能性もあるので（サーバから報酬受取できませんとレスポンスが返ってくる）、それを考慮してクライアント制限
        if(document.b("check_once") && IsReceived(document.i("id")))
        {
            isReceiveButtonEnabled = false;
        }
        OnTextChange();
    }

    void OnClickReceive()
    {
        string url = Setting.getBaseURL() + "/campaigns/receive";

        var parameters = new System.Collections.Generic.Dictionary<string, string>()
        {
            {"id", document.s("id")},
            {"serial_number",inputSerialNumber.text},
        };

        // Touch is blocked for the whole request and re-enabled first thing in the callback, so a
        // null reply still unblocks input.
        SingletonAppMonoBehaviour<Common>.instance.TouchDisable();
        JSONRequester.SendToServer(url, parameters, (json) =>
        {
            SingletonAppMonoBehaviour<Common>.instance.TouchEnable();
            var doc = new Document(json);
            // The filter runs before the null check, so failed replies also pass through it,
            // without messages.
            SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(json, _silent: true);
            if(json == null)
            {
                return;
            }

            if (0 < doc.docs("rewards").Count)
            {
                SingletonAppMonoBehaviour<Common>.instance.modal.ShowContentsDialog(doc.s("modal_title"), doc.s("modal_body"), doc.docs("rewards"));
            }

            if(document.s("type") != "Campaign::TwitterSerialNumber"/* シリアルナンバーのタイプのみクライアント制限をかける */)
            {
                // 正常レスポンスでなければクライアント制限はかけない
                if (doc.i("status", -1) == 0 || doc.i("status", -1) == 1)
                {
                    PlayerPrefs.SetInt("Campaign" + document.s("id"), 1);
                    // The key format matches IsReceived, so the button stays disabled on the next
                    // UpdateContents when check_once is set.
                    PlayerPrefs.Save();
                    isReceiveButtonEnabled = false;
                }
            }

            OnTextChange();
        }, true);
    }

    // キャンペーン報酬受け取り済み判定
    private bool IsReceived(int id)
    {
        // A missing key means not received; any stored non-zero value counts as received.
        return PlayerPrefs.HasKey("Campaign" + id) && PlayerPrefs.GetInt("Campaign" + id) != 0;
    }

    void Update()
    {
    }
    /// <summary>
    /// Enabled rows need non-empty text only while the serial input is active and enabled; with a
    /// hidden or disabled input the button is always enabled. Disabled rows overwrite the input
    /// text with a localized message and turn the button off.
    /// </summary>
    public void OnTextChange()
    {
        if (this.isReceiveButtonEnabled)
        {
            if (inputSerialNumber.gameObject.activeInHierarchy && inputSerialNumber.enabled)
            {
                if (inputSerialNumber.text == string.Empty)
                {
                    buttonReceive.isEnabled = false;
                }
                else
                {
                    buttonReceive.isEnabled = true;
                }
            }
            else
            {
                buttonReceive.isEnabled = true;
            }
        }
        else
        {
            // UIInputの説明文を変更
            inputSerialNumber.text = Localization.instance.Get("C_CAMPAIGNSLISTROW_STATE_ALREADY_INPUT_SERIAL");
            buttonReceive.isEnabled = false;
        }
    }
}
