// The tabbed medal exchange: Home's pickup info opens it; item rows carry an exchange
// button as a row widget, the story-unit tab wraps unit rows.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ExchangeListTests
{
    // A device that has seen the first three pickup infos reaches Home; the fourth opens the list.
    static string OpenFromPickup(out Common common)
    {
        var data = Harness.NewDataFolder();
        Application.persistentDataPath = data;
        PlayerPrefs.SetString("pickupInfos", Home.Serialize(new Dictionary<int, int> { { 1, 0 }, { 2, 0 }, { 3, 0 } }));
        PlayerPrefs.Save();
        common = Harness.Home(data);
        Assert.True(Harness.Until(() => Harness.Screen.Contains("pickupInfoPanel/titleLabel: Medal exchange"), 5));
        Harness.Tap(Harness.Page(common) + "/pickupInfoPanel");
        Harness.WaitFor(common, "MedalExchangeList", shown: true);
        return Harness.Page(common) + "/List/";
    }

    [Fact]
    public void APickupInfoOpensTheExchangeOnItsTabAndAnItemIsExchanged()
    {
        var list = OpenFromPickup(out var common);
        // defaultTabId=2: the story units, each with its price in medals.
        Assert.True(Harness.Until(() => Harness.Screen.Contains(list + "grid/0001/row/nameLabel: Queen of Dusk")));
        Assert.Contains(list + "grid/0000/row/additionalLabel: 5", Harness.Screen);

        // The rare medal list has items, so there are four tabs; the first holds the items.
        Harness.Tap(list + "fourButtonGo", "ClickButton1");
        var row = list + "grid/0000/temporaryTr/";
        Assert.True(Harness.Until(() => Harness.Screen.Contains(row + "name: AP Potion")));
        Harness.Tap(row + "exchange_button");
        Harness.Tap("Common/modal/panelGo/yesNoPanelGo/yesButton");
        Assert.True(Harness.Until(() => Harness.Screen.Contains("modal: Exchanged / The exchange is done.")));
    }

    [Fact]
    public void AnItemAboveTheMedalsHeldOrAlreadyExchangedIsRefused()
    {
        var list = OpenFromPickup(out var common);
        // 10 medals held, the Scout Ticket costs 50.
        Harness.Tap(list + "fourButtonGo", "ClickButton1");
        var ticket = list + "grid/0001/temporaryTr/exchange_button";
        Assert.True(Harness.Until(() => Harness.Screen.Contains(ticket + "/label: " + Localization.instance.Get("COMMON_BTN_SHORT_MEDAL"))));
        Assert.False(Host.Tap(ticket));

        // The Rare Crest (401) is in exchanged_item_ids.
        Harness.Tap(list + "fourButtonGo", "ClickButton4");
        var crest = list + "grid/0000/temporaryTr/exchange_button";
        Assert.True(Harness.Until(() => Harness.Screen.Contains(crest + "/label: " + Localization.instance.Get("COMMON_BTN_EXCHANGED"))));
        Assert.False(Host.Find(crest).GetComponent<UIImageButton>().isEnabled);
    }
}
