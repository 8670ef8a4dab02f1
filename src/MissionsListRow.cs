/*
 * Fills a mission row from its document and handles the receive button. UpdateContents sets the
 * labels, starts the icon and received-mark image loads at once without the base class's on-screen
 * wait, and shows or hides the completed panel, receive button and received mark by mission_flag.
 * ReceiveButtonClick asks for confirmation through the shared modal and hands it the receive
 * request and a result callback, using a flag on the list to block a second request until the
 * first is answered or declined.
 */
using UnityEngine;

/// <summary>
/// ミッションの行
/// </summary>
public class MissionsListRow : ListRowBase
{
    public UILabel nameLabel;
    public UILabel descriptionLabel;
    public UILabel rewardLabel;
    public UITexture iconTexture;
    public UIPanel completedPanel;
    public UITexture receivedTexture;
    public UIImageButton receiveButton;

    public override void UpdateContents()
    {
        nameLabel.text = document.s("name");
        descriptionLabel.text = document.s("description");
        rewardLabel.text = document.s("reward_name");
        SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(
            this.SetTexture(
                Content.IconAssetName(document.s("content_type_name"), document.i("content_id")),
                iconTexture
            )
        );

        SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(
            this.SetTexture(
                document.s("overlay_asset_name"),
                receivedTexture
            )
        );

        // Flag "1" shows the completed panel with the receive button, "2" shows it with the
        // received mark, and "0" or any other value hides all three.
        switch (document.s("mission_flag")) {
            case "0":
                completedPanel.gameObject.SetActive(false);
                receiveButton.gameObject.SetActive(false);
                receivedTexture.gameObject.SetActive(false);
                break;
            case "1":
                completedPanel.gameObject.SetActive(true);
                receiveButton.gameObject.SetActive(true);
                receivedTexture.gameObject.SetActive(false);
                break;
            case "2":
                completedPanel.gameObject.SetActive(true);
                receiveButton.gameObject.SetActive(false);
                receivedTexture.gameObject.SetActive(true);
                break;
            default:
                completedPanel.gameObject.SetActive(false);
                receiveButton.gameObject.SetActive(false);
                receivedTexture.gameObject.SetActive(false);
                break;

        }
    }

    private void ReceiveButtonClick()
    {
        // Only a mission in state "1" can be received, the same value that shows the button in
        // UpdateContents.
        if (document.s("mission_flag") != "1") {
            return;
        }

        // The flag lives on the list, so it blocks a second receive from any of its rows until the
        // modal's yes or no callback clears it.
        if (((MissionListParts)this.list).receiveButtonClicked) {
            return;
        }
        ((MissionListParts)this.list).receiveButtonClicked = true;

        Modal modal = Common.instance.modal;
        modal.Init(Localization.instance.Get("MISSION_CONFIRM_TITLE"));
        modal.SetBody(
            string.Format(Localization.instance.Get("MISSION_CONFIRM_BODY"),
                string.Format(Localization.instance.Get("MISSION_DESCIPTION_MODAL_LABEL_FORMAT"), document.s("name")),
                string.Format(Localization.instance.Get("MISSION_REWARD_MODAL_LABEL_FORMAT"), document.s("reward_name"))
            )
        );

        string url = "/missions/receive?";
        // For a document id of "12" this gives "/missions/receive?mission_id=12".
        url += string.Format("mission_id={0}", document.s("id"));

        // The result dialog is shown only when the response has no "modal" key; the flag is
        // cleared for every response, including a null one.
        modal.SetCallback(url, (JSONObject _json) => {
            ((MissionListParts)this.list).receiveButtonClicked = false;
            if( _json == null ) {
                return;
            }

            Document json = new Document(_json);
            if( !json.has("modal")) {
                Modal modalInner = Common.instance.modal;

                modalInner.Init(Localization.instance.Get("MISSION_RESULT_TITLE"));
                modalInner.SetBody(
                    string.Format(Localization.instance.Get("MISSION_RESULT_BODY"),
                        string.Format(Localization.instance.Get("MISSION_DESCIPTION_MODAL_LABEL_FORMAT"), document.s("name")),
                        string.Format(Localization.instance.Get("MISSION_REWARD_MODAL_LABEL_FORMAT"), document.s("reward_name"))
                    )
                );

                modalInner.ShowOkModal();
            }
        });
        // Declining must also clear the flag, or no row of the list could start a receive again.
        modal.SetNoCallback(() => {
            ((MissionListParts)this.list).receiveButtonClicked = false;
        });
        
        modal.ShowYesNoModal();

    }
}
