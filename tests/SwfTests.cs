// SWF effects and the opening movie: the effects the program plays end and remove
// themselves.
using System.Linq;
using UnityEngine;
using Xunit;

public class SwfTests
{
    [Fact]
    public void TheRaidBossAppearancePausesTheBattleUntilItsLastFrameAndIsThenGone()
    {
        // The raid battle as the raid page's Start opens it; its appear table opens with a boss
        // appearance.
        var common = Harness.Home();
        common.ShowPage("name=Quest&base=Quest/Quest&tipsLoading=true&difficulty_id=normal&mode=raid&id=501");
        var quest = Harness.PastTips(common);

        SWFBasic boss = null;
        Assert.True(Harness.Until(() => (boss = quest.GetComponentsInChildren<SWFBasic>().FirstOrDefault(s => s.swfName == "uniSWF/SWF/bossAppear.swf")) != null, 10));
        Assert.False(boss.looping);
        Assert.False(quest.IsPlaying());

        // Its last frame (48) ends it: the object is gone and frame 47 has resumed the battle.
        Assert.True(Harness.Until(() => boss.isEnd && boss.hasBeenDestroyed, 10));
        Assert.True(Harness.Until(() => quest.IsPlaying(), 2));
        Assert.Null(Host.Find("Common/pageBaseTr/" + quest.name + "/SWFBasic(Clone)"));
    }

    [Fact]
    public void APickupInfosSwfPagePlaysItsClipAndClosesItselfWithAutoClose()
    {
        // Home's pickup info comes one a visit; the third one's tap opens its swf page.
        var data = Harness.NewDataFolder();
        Harness.Home(data);
        Harness.Home(data);
        var common = Harness.Home(data);
        Assert.True(Harness.Until(() => Harness.Screen.Contains("pickupInfoPanel/titleLabel: Campaign"), 5));
        Harness.Tap(Harness.Page(common) + "/pickupInfoPanel");

        SWFParts swf = null;
        Assert.True(Harness.Until(() => common.currentPage is AssetSwfPage && (swf = common.currentPage.GetComponentInChildren<SWFParts>()) != null && swf.movieClipBehaviour.stage.numChildren > 1, 5));
        Assert.Equal("Resources/campaign.swf:CampaignIntro", swf.movieClipBehaviour.stage.getChildAt<pumpkin.display.MovieClip>(1).getSymbolName());

        // autoClose=true: its last frame goes back to Home and the page is gone.
        var page = common.currentPage;
        Assert.True(Harness.Until(() => common.currentPage.type == "Home" && !common.isLoading, 5));
        Assert.True(page.hasBeenDestroyed);
    }

    [Fact]
    public void TheOpeningFallsBackToTheMoviePlayerAndIsGoneAfterItsEnd()
    {
        // Nothing in the program calls Common.ShowOpening: it is started through its own entry.
        var common = Harness.Boot(registered: true);
        var opening = common.ShowOpening();
        Assert.True(Opening.isShowing);
        Assert.NotNull(Host.Find("Common/HUD0/Opening(Clone)"));

        Assert.True(Harness.Until(() => opening == null, 5));
        Assert.False(Opening.isShowing);
        Assert.Null(Host.Find("Common/HUD0/Opening(Clone)"));
        Assert.Same(common.top, common.currentPage);
    }
}
