/*
 * Opens the album page from the home menu and checks it through Harness.Screen, read as lines of a
 * scene path, a colon and the label's text. The first test picks a gallery background, which is
 * stored in PlayerPrefs. It then opens a waiting unit in AlbumUnitDetail, and answering yes on the
 * back button's modal puts that unit into the cached user_units. The second test checks that wait
 * mode refuses the leader and helper tiles and selects nothing.
 */
using UnityEngine;
using Xunit;

public class AlbumTests
{
    [Fact]
    public void TheAlbumShowsAWaitingUnitsDetailAndTheGalleryKeepsItsBackground()
    {
        var common = Harness.Home();
        var album = Harness.OpenFromMenu(common, "AlbumClick", "UserAlbum");
        var page = "Common/pageBaseTr/" + album.name;
        // Tiles are addressed as pieceN under this fixed path, so a change to the list's nesting
        // or naming breaks every assert on them.
        var grid = page + "/List/grid/00001/00001/";
        Assert.Contains(grid + "piece1/namePrefixNameLabelSpace: Archer Bran", Harness.Screen);
        Assert.Contains(grid + "piece3/namePrefixNameLabelSpace: Sage Gale", Harness.Screen);

        // The gallery over Bran: the background picked there is kept for the next time.
        Harness.Tap(page + "/Buttons", "GalleryButton");
        Harness.Tap(grid + "piece1");
        // The tile tap opens the gallery later rather than at once, so the name label is polled
        // with Until.
        Assert.True(Harness.Until(() => Harness.Screen.Contains(page + "/Buttons/GalleryParts(Clone)/nameLabel: Archer Bran")));
        var gallery = album.GetComponentInChildren<GalleryParts>();
        Harness.Tap(page + "/Buttons/GalleryParts(Clone)", "ChangeBgSelectClick");
        // The modal row is clicked on the component itself rather than through Tap. rows[1] is the
        // second row, which the assert below expects to be stored as background id 2.
        gallery.selectModal.rows[1].RowClick();
        Harness.Tap(page + "/Buttons/GalleryParts(Clone)/SelectModal", "OkClick");
        Assert.Equal("2", PlayerPrefs.GetString("gallery_bg_id"));
        Harness.Tap(page + "/Buttons/GalleryParts(Clone)", "GalleryCloseButton");

        // Gale waits in the album: the detail loads her from its data path; bringing her back
        // makes her the player's again.
        Harness.Tap(page + "/Buttons", "IndexButton");
        Harness.Tap(grid + "piece3");
        // The page type alone is not enough: the detail must also be shown, and loading finished,
        // before its labels appear in the screen text.
        Assert.True(Harness.Until(() => common.currentPage is AlbumUnitDetail && common.currentPage.IsShown() && !common.isLoading));
        var detail = Harness.Page(common);
        Assert.Contains(detail + "/rightpanelNameLabel: Sage Gale", Harness.Screen);
        Assert.Contains(detail + "/summaryLabel7: 8", Harness.Screen);
        Harness.Tap(detail, "BackButton");
        // The yes answer is what moves the 8 from summaryLabel7 to summaryLabel5 and puts unit id
        // 21 into the cache.
        Harness.Tap("Common/modal/panelGo/yesNoPanelGo/yesButton");
        Assert.True(Harness.Until(() => Harness.Screen.Contains(detail + "/summaryLabel5: 8")));
        Assert.Equal("Sage Gale", common.cache.FindByKey("user_units", "id", "21").s("name"));
    }

    [Fact]
    public void TheLeaderAndTheHelperCannotBeSentToWait()
    {
        var common = Harness.Home();
        var album = Harness.OpenFromMenu(common, "AlbumClick", "UserAlbum");
        var page = "Common/pageBaseTr/" + album.name;
        var grid = page + "/List/grid/00001/00001/";
        var buttons = album.GetComponentInChildren<AlbumButtonsListComponent>();

        // Wait mode is entered before the taps, so tapping pieces 0 and 2 tries them as
        // selections. The overlay labels asserted below show why each was refused.
        Harness.Tap(page + "/Buttons", "WaitButton");
        Harness.Tap(grid + "piece0");
        Harness.Tap(grid + "piece2");
        Assert.Contains(grid + "piece0/overlayBaseGo/overlayLabel: " + Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_STATE_NOT_SELECT_LEADER"), Harness.Screen);
        Assert.Contains(grid + "piece2/overlayBaseGo/overlayLabel: " + Localization.instance.Get("C_ALBUMBUTTONSLISTCOMPONENT_STATE_NOT_SELECT_HELPER"), Harness.Screen);
        // With both taps refused, the selection stays empty and the decide button stays disabled.
        Assert.Empty(buttons.selectedDocuments);
        Assert.False(buttons.decidedButton.isEnabled);
    }
}
