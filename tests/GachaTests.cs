/*
 * Opens the gacha from the footer and checks draws through the screen text, the modal body and the
 * cached user record. A confirmed single draw of the second page's scout is advanced by a
 * background tap and the skip button; the result grid and gacha points are then checked. A scout
 * the player cannot afford refuses the draw without a modal. A draw whose result comes back empty
 * ends in the communication error modal on the gacha page. The last test checks that the
 * multi-draw count drops to what the points can pay.
 */
using UnityEngine;
using Xunit;

public class GachaTests
{
    static string OpenGacha(Common common)
    {
        Harness.Tap("Common/footer", "GachaButton");
        Harness.WaitFor(common, "Gacha");
        return Harness.Page(common) + "/GachaIndex";
    }

    [Fact]
    public void FooterGachaDrawsAndListsWhatCameOut()
    {
        var common = Harness.Home();
        var g = OpenGacha(common);
        // The limited scout is in its period, so its tab comes first.
        Assert.Contains("GachaIndex/nameLabel: Limited Scout", Harness.Screen);
        Harness.Tap(g + "/pageButton_2", "ClickPageButton2");
        Assert.Contains("GachaIndex/nameLabel: Friend Scout", Harness.Screen);
        // The expected confirmation is built from the same localized formats, with the scout's
        // name and its price plus the gold label.
        Harness.Tap(g + "/singleExecuteButton");
        Assert.Contains("modal: " + Localization.instance.Get("COMMON_TITLE_CONFIRM") + " / " + string.Format(Localization.instance.Get("C_GACHAINDEXPARTS_INFO_GACHA_CONF"), "Friend Scout", "200" + Localization.instance.Get("COMMON_LABEL_GOLD")), Harness.Screen);
        Harness.Tap("Common/modal", "YesClicked");

        // The scout plays over the result page; a tap on its background goes on.
        Assert.True(Harness.Until(() => common.currentPage is GachaResult && !common.isLoading));
        Harness.Tap("Common/HUD3/GachaAnimation/New Game Object");
        // The skip button exists only after the tap, so it is polled. The null-conditional keeps
        // the check false until the object exists.
        Assert.True(Harness.Until(() => Host.Find("Common/HUD3/GachaAnimation/SkipButton(Clone)")?.activeInHierarchy == true));
        Assert.Contains("SkipButton(Clone): 1/3", Harness.Screen);
        Harness.Tap("Common/HUD3/GachaAnimation/SkipButton(Clone)");
        Assert.True(Harness.Until(() => common.currentPage is GachaResult result && result.IsBackable));

        var screen = Harness.Screen;
        Assert.Contains("grid/0/namePrefixNameLabelSpace: Blue Slime", screen);
        Assert.Contains("grid/0/additionalLabel: ×2", screen);
        Assert.Contains("grid/1/namePrefixNameLabelSpace: Brave Knight", screen);
        Assert.Contains("grid/1/rareTypeLabel: SR", screen);
        // The cached gacha_point is read only once the result is backable, after the draw has gone
        // through.
        Assert.Equal(800, common.cache.Get("user").i("gacha_point"));
    }

    [Fact]
    public void DrawIsRefusedWithoutTheCoinsAndOnAnEmptyResult()
    {
        var common = Harness.Home();
        var g = OpenGacha(common);
        // The premium scout costs 300 coins; the player has 50.
        Harness.Tap(g + "/pageButton_3", "ClickPageButton3");
        Assert.Contains("GachaIndex/nameLabel: Premium Scout", Harness.Screen);
        // The draw is refused: Host.Tap returns false and no modal opens.
        Assert.False(Host.Tap(g + "/singleExecuteButton"));
        Assert.DoesNotContain("modal:", Harness.Screen);

        // The limited scout's draw comes back with nothing in temp_gacha_result.
        Harness.Tap(g + "/pageButton_1", "ClickPageButton1");
        Harness.Tap(g + "/singleExecuteButton");
        Harness.Tap("Common/modal", "YesClicked");
        // After the error modal, the page must still be Gacha, and the animation object must never
        // have been created.
        Assert.True(Harness.Until(() => Harness.Screen.Contains("modal: " + Localization.instance.Get("COMMON_TITLE_COMMUNICATION_ERR"))));
        Assert.Equal("Gacha", common.currentPage.type);
        Assert.Null(Host.Find("Common/HUD3/GachaAnimation"));
    }

    [Fact]
    public void TheMultiDrawConfirmationShowsTheScoutAndThePriceThePlayerCanPay()
    {
        var common = Harness.Home();
        var g = OpenGacha(common);
        // 1,200 gacha points pay for six of the Friend Scout's 200-point draws, not ten.
        Harness.Tap(g + "/pageButton_2", "ClickPageButton2");
        // 1,200 points divided by 200 per draw gives 6, which must fill the count format's {0}.
        Assert.Contains("multiButtonLabel: " + string.Format(Localization.instance.Get("C_GACHAINDEXPARTS_LABEL_GACHA_COUNT"), 6), Harness.Screen);
        Harness.Tap(g + "/multiExecuteButton");
        Assert.Contains("Friend Scout", common.modal.body);
        // The price in the modal is six draws at 200, written with a thousands separator as 1,200.
        Assert.Contains("1,200" + Localization.instance.Get("COMMON_LABEL_GOLD"), common.modal.body);
    }
}
