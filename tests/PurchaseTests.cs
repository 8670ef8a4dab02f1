/*
 * Runs the coin shop. The age question asked on entry sets a monthly spending limit, stored in
 * PlayerPrefs as SELECTED_AGE_LIMIT, and only the products that fit that limit get an enabled buy
 * button. PurchasePlugin.CompleteNextPurchaseForTest queues a store result for the next buy. The
 * test that queues nothing sees the cancel modal instead. In both cases ProductId in PlayerPrefs
 * ends empty.
 */
using UnityEngine;
using Xunit;

public class PurchaseTests
{
    // Home → footer Menu → coin shop; the player answers the age question (16 to 19: 10,000 a month).
    static string OpenShop(Common common)
    {
        var shop = Harness.OpenFromMenu(common, "ShopClick", "CoinShop");
        Assert.True(Harness.Until(() => Harness.Screen.Contains("Common/AgeSelectModal/AgeButton_16/Title: 16 to 19")));
        Harness.Tap("Common/AgeSelectModal/AgeButton_16");
        Assert.Contains("modal: " + Localization.instance.Get("C_AGECONFIRMOPENPARTS_TITLE_OPEN_AGE_CONF"), Harness.Screen);
        Harness.Tap("Common/modal/panelGo/yesNoPanelGo/yesButton");
        var rows = "Common/pageBaseTr/" + shop.name + "/List/grid/";
        // Buttons are enabled only after the age answer applies, so this waits for row 0000 rather
        // than checking it at once.
        Assert.True(Harness.Until(() => Host.Find(rows + "0000/temporaryTr/buy_button").GetComponent<UIImageButton>().isEnabled));
        Assert.Equal(10000, PlayerPrefs.GetInt("SELECTED_AGE_LIMIT"));
        return rows;
    }

    [Fact]
    public void ACompletedPurchaseIsConfirmedWithTheServer()
    {
        var common = Harness.Home();
        var rows = OpenShop(common);
        // The result must be queued before the tap, because it is handed to the next purchase that
        // starts.
        PurchasePlugin.CompleteNextPurchaseForTest("{\"sku\":\"coin_60\",\"orderId\":\"GPA.0001\",\"purchaseTime\":\"1736600000\",\"originalJson\":\"{}\",\"signature\":\"sig\"}");
        Harness.Tap(rows + "0000/temporaryTr/buy_button");
        // Coins rise from the 50 held (the cancelled case below still finds 50) to 110.
        Assert.True(Harness.Until(() => common.cache.Get("user_coin").i("amount") == 110));
        Assert.Equal(string.Empty, PlayerPrefs.GetString("ProductId"));
    }

    [Fact]
    public void AnUnpaidPurchaseIsCancelledWithNothingCreditedAndOverTheLimitIsDisabled()
    {
        var common = Harness.Home();
        // 15 and under (5,000 a month) with 6,000 already spent this month: no buy button is
        // enabled and no purchase starts.
        common.cache.Get("user_coin").AddField("monthly_amount", 6000);
        // last_purchased_yyyymm takes Common.Now's year and month, so the 6,000 falls in the
        // current month.
        common.cache.Get("user_coin").AddField("last_purchased_yyyymm", Common.Now.ToString("yyyyMM"));
        var shop = Harness.OpenFromMenu(common, "ShopClick", "CoinShop");
        Assert.True(Harness.Until(() => Harness.Screen.Contains("Common/AgeSelectModal/AgeButton_15/Title: 15 and under")));
        Harness.Tap("Common/AgeSelectModal/AgeButton_15");
        var young = "Common/pageBaseTr/" + shop.name + "/List/grid/";
        Assert.True(Harness.Until(() => Host.Find(young + "0002/temporaryTr/buy_button") != null));
        // The condition never holds, so the buttons get half a second to settle before they are
        // checked.
        Harness.Until(() => false, 0.5f);
        foreach (var row in new[] { "0000", "0001", "0002" })
            Assert.False(Host.Find(young + row + "/temporaryTr/buy_button").GetComponent<UIImageButton>().isEnabled);
        Assert.False(Host.Tap(young + "0000/temporaryTr/buy_button"));
        Assert.Equal(5000, PlayerPrefs.GetInt("SELECTED_AGE_LIMIT"));

        // 16 to 19 (10,000 a month): the products within the limit are enabled.
        var rows = OpenShop(common);
        Assert.True(Host.Find(rows + "0001/temporaryTr/buy_button").GetComponent<UIImageButton>().isEnabled);
        // 12,000 (with 6,000 spent) is over the 10,000 monthly limit.
        Assert.False(Host.Find(rows + "0002/temporaryTr/buy_button").GetComponent<UIImageButton>().isEnabled);

        // No result is queued this time, so the buy ends in the cancel modal and the coin amount
        // stays at 50.
        Harness.Tap(rows + "0000/temporaryTr/buy_button");
        Assert.True(Harness.Until(() => Harness.Screen.Contains("modal: " + Localization.instance.Get("C_PURCHASEBUTTONPARTS_TITLE_PURCHASE_CANCEL"))));
        Assert.Equal(50, common.cache.Get("user_coin").i("amount"));
        Assert.Equal(string.Empty, PlayerPrefs.GetString("ProductId"));
    }
}
