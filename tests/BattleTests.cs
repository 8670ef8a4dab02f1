// Battle: the Quest page, reached from quest select's Start (or opened with the page
// message that button sends), played as the player plays it.
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
    static Quest OpenQuest(Common common, int id)
    {
        // The page message opens the Quest page directly without quest select. The page is used
        // only once it reports that play has begun.
        common.ShowPage("name=Quest&base=Quest/Quest&mode=quest&id=" + id + "&difficulty_id=1");
        Assert.True(Harness.Until(() => common.currentPage is Quest q && q.IsPlaying()));
        return (Quest)common.currentPage;
    }

    /// <summary>
    /// Builds a scene path under the quest page's object, using the live page's name.
    /// </summary>
    static string Path(Quest quest, string child) { return "Common/pageBaseTr/" + quest.name + "/" + child; }

    [Fact]
    public void UnitsPlacedFromThePanelsClearBothWavesAndTheResultShowsGpAndExp()
    {
        // Home → footer Quest → the first stage → Forest Path → Start, as the player goes.
        var common = Harness.Home();
        Harness.ToQuestSelect(common, "0000", "002", "99998");
        Harness.Tap(Harness.Page(common) + "/QuestSelect/startButton");
        // The Quest page returned here is expected to be a two-wave battle on Normal difficulty.
        var quest = Harness.PastTips(common);
        Assert.Contains("waveLabel: WAVE 1/2", Harness.Screen);
        Assert.Contains("DifficultyLabel: Normal", Harness.Screen);

        Harness.Tap(Path(quest, "L4/UnitControllerPanel1"));
        Harness.Tap(Path(quest, "L4/UnitControllerPanel2"));
        // Each panel tap places one unit, so two taps must give exactly two units.
        Assert.Equal(2, quest.units.Count);
        // Carriage returns are stripped so the two-line label, 1 then 20, matches whatever line
        // ending the screen text uses.
        Assert.Contains("UnitControllerPanel1/label: 1\n20", Harness.Screen.Replace("\r", ""));

        // Waves take game time, so this wait gets a limit of 60 instead of the default.
        Assert.True(Harness.Until(() => (int)quest.currentWaveId == 2, 60));
        Assert.Contains("waveLabel: WAVE 2/2", Harness.Screen);
        Assert.True(Harness.Until(() => quest.IsCleared() && quest.swfQuestClear != null, 60));

        // The clear screen's exp label appears only after taps through the clear sequence, so the
        // check runs through TapThrough with a limit of 30.
        Assert.True(Harness.TapThrough(quest, () => Harness.Screen.Contains("SWFQuestClear(Clone)/expLabel: 120"), 30));
        var screen = Harness.Screen;
        Assert.Contains("SWFQuestClear(Clone)/gachaPointLabel: 120", screen);
        Assert.Contains("seedIconTarget/Label: 1", screen);

        Assert.True(Harness.TapThrough(quest, () => common.currentPage.type == "Home" && !common.isLoading, 30));
    }

    [Fact]
    public void WithoutEnoughApTheNoApModalOpensInsteadOfTheBattle()
    {
        var common = Harness.Home();
        var home = common.currentPage;
        common.ShowPage("name=Quest&base=Quest/Quest&mode=quest&id=2&difficulty_id=1");

        // With too little AP the request never replaces the page. The test waits for the shown
        // NoApModal, then checks that Home is still current and that no Quest exists.
        Assert.True(Harness.Until(() => Object.FindObjectOfType<NoApModal>() != null && Object.FindObjectOfType<NoApModal>().isShown && !common.isLoading));
        Assert.Same(home, common.currentPage);
        Assert.Null(Object.FindObjectOfType<Quest>());
        Assert.Contains("labelBody: " + Localization.instance.Get("NOAPMODAL_BODY"), Harness.Screen);
    }

    [Fact]
    public void AUnitsHitLowersTheMonstersHpByItsAttackTimesTheWeaponRateAgainstItsHardness()
    {
        var common = Harness.Home();
        var quest = OpenQuest(common, 1);
        Harness.Tap(Path(quest, "L4/UnitControllerPanel1"));
        var knight = quest.units.Single();

        // Monsters appear some time after the start, so the first one is taken only once the list
        // is non-empty.
        Assert.True(Harness.Until(() => quest.monsters.Count > 0, 10));
        var slime = quest.monsters[0];
        Assert.Equal(Hardness.Soft, slime.hardness);
        int before = (int)slime.hp;
        Assert.True(Harness.Until(() => (int)slime.hp < before, 30));
        int damage = before - (int)slime.hp;

        // At x 0.2, +-5%, x the Slash rate against Soft (1.2, preset hardness table).
        float at = knight.At * 0.2f * 1.2f;
        Assert.InRange(damage, (int)(at * 0.95f), (int)(at * 1.05f));
    }
}
