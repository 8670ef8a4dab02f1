/*
 * Builds the guild landing page shown to a player who has not joined a guild. It loads four
 * description textures and gates guild creation on the cached user's level. It also drives a
 * countdown for temporary equipment, switching the status text and label color when the end time
 * passes. Each button handler pushes another guild page onto the page stack through
 * common.ShowPage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildTopNotJoined : PageBase {
    public UIImageButton createButton;
    public UIImageButton recommendButton;
    public UIImageButton searchButton;
    public UILabel createButtonLabel;
    public Document userDocument;
    public UITexture image1;
    public UITexture image2;
    public UITexture image3;
    public UITexture image4;
    public UILabel temporaryEquipmentStatus;
    public CountDownLabel temporaryEquipmentCountDownLabel;
    public GuildExplanationListParts explanationPanel;

    /// <summary>
    /// Caches the user document for OnShow, then starts the four texture loads as separate
    /// coroutines and returns at once. Preparation does not wait for the images to finish.
    /// </summary>
    public override IEnumerator OnPrepare () {
        userDocument = Common.instance.cache.Get("user");
        string [] _names = new string[4] { "common/guild_description01",
            "common/guild_description02",
            "common/guild_description03",
            "common/guild_description04" };
        StartCoroutine(this.SetTexture(_names[0], image1));
        StartCoroutine(this.SetTexture(_names[1], image2));
        StartCoroutine(this.SetTexture(_names[2], image3));
        StartCoroutine(this.SetTexture(_names[3], image4));
        yield break;
    }

    public override IEnumerator OnShow()
    {
        // A missing level reads as 0, so such a user also falls under the limit below.
        var _level = userDocument.i("level", 0);
        // The threshold 20 is also passed into the label text, so the shown requirement and the
        // check use the same number.
        if (_level < 20)
        {
            createButton.isEnabled = false;
            createButtonLabel.text = string.Format(Localization.instance.Get("C_GUILDTOPNOTJOINED_INFO_CREATE_GUILD_LIMIT"), 20);
        }
        // A placeholder clock with three "--" parts is handed to SetTime below as the label's
        // initial or fallback text.
        var _temporaryEquipmentLabel = string.Format(Localization.instance.Get("C_CLOCK_FORMAT"), "--", "--", "--");
        var _temporaryEquipmentEndedAt = Common.instance.user.l("te_ended_at");
        // The status starts as "using" with te_level filled in, whatever the end time. Only the
        // callback below replaces it with the "unused" wording.
        temporaryEquipmentStatus.text = string.Format(Localization.instance.Get("GUILDTOPNOTJOIND_BTN_TEMPORARY_REST"),
            string.Format(Localization.instance.Get("GUILDTOPNOTJOIND_BTN_TEMPORARY_USING"), Common.instance.user.s("te_level")));

        // The callback receives the remaining time difference. Once it reaches zero or below, the
        // status switches to unused and the countdown text turns black.
        temporaryEquipmentCountDownLabel.callback = _timeDiff =>
        {
            if (_timeDiff <= 0)
            {
                temporaryEquipmentStatus.text = string.Format(Localization.instance.Get("GUILDTOPNOTJOIND_BTN_TEMPORARY_REST"),
                    Localization.instance.Get("GUILDTOPNOTJOIND_BTN_TEMPORARY_UNUSED"));
                temporaryEquipmentCountDownLabel.label.color = new Color(0, 0, 0);
            }
        };

        temporaryEquipmentCountDownLabel.SetTime(_temporaryEquipmentEndedAt, _temporaryEquipmentLabel, "24hours");

        // The end time is still in the future, so the countdown is shown in red. An already-ended
        // time keeps the label's existing color until the callback recolors it.
        if (Common.GetServerTime() < _temporaryEquipmentEndedAt)
        {
            temporaryEquipmentCountDownLabel.label.color = new Color(1, 0.28f, 0.28f);
        }

        // The explanation panel's own show routine runs as a separate coroutine, so this method
        // does not wait for it.
        StartCoroutine(explanationPanel.OnShow());
        yield break;
    }

    /// <summary>
    /// Each click handler encodes the target page as a query-style string: a name, an optional base
    /// prefab path, and method=Stack. The two invitation and equipment handlers omit the base path.
    /// </summary>
    void CreateButtonClick () {
        var message = new PageMessage("name=GuildCreate"
                                      + "&base=Common/Pages/GuildCreate"
                                      + "&method=Stack");
        common.ShowPage(message);
    }

    void SearchButtonClick () {
        var message = new PageMessage("name=GuildSearchNotJoined"
                                      + "&base=Common/Pages/GuildSearchNotJoined"
                                      + "&method=Stack");
        common.ShowPage(message);
    }

    void WaitForInvitationButtonClick () {
        var message = new PageMessage("name=GuildWaitForInvitation"
                                      + "&base=Common/Pages/GuildWaitForInvitation"
                                      + "&method=Stack");
        common.ShowPage(message);
    }

    void InvitationGuildListButtonClick () {
        var message = new PageMessage("name=GuildWaitingListRecruit" + "&method=Stack");
        common.ShowPage(message);
    }

    void TemporaryEquipmentButtonClick () {
        var message = new PageMessage("name=GuildTemporaryEquipments" + "&method=Stack");
        common.ShowPage(message);
    }
}
