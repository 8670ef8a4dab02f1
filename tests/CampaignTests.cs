/*
 * Opens the campaign page through the menu's invite entry and drives its first row. That row's
 * receive button works only after a code has been typed and reported with OnTextChange. The first
 * test receives the reward and sees the input replaced by the already-entered text. The second
 * test receives on a fresh data folder, then rebuilds Home on that same folder and checks that the
 * row stays received and a new code is still refused. It also checks which of the page's two offer
 * objects is active.
 */
using UnityEngine;
using Xunit;

public class CampaignTests
{
    static string OpenCampaigns(Common common)
    {
        Harness.OpenFromMenu(common, "InviteClick", "Campaigns");
        return Harness.Page(common);
    }

    [Fact]
    public void CampaignRewardIsReceivedWithTheCode()
    {
        var common = Harness.Home();
        var page = OpenCampaigns(common);
        var row = page + "/List/grid/001";
        Assert.Contains(row + "/nameLabel: Spring Gift", Harness.Screen);
        Assert.Contains(page + "/List/grid/002/nameLabel: Serial Code", Harness.Screen);
        // Before any code is entered, the row refuses the tap and Host.Tap returns false.
        Assert.False(Host.Tap(row + "/buttonReceive"));

        // The player types a code into the row's input, which reports the change to the row.
        Host.Find(row + "/inputSerialNumber").GetComponent<UIInput>().text = "SPRING2024";
        // Setting UIInput.text does not itself notify the row. This OnTextChange call reports the
        // change, as typing would.
        Harness.Tap(row + "/inputSerialNumber", "OnTextChange");
        Harness.Tap(row + "/buttonReceive");
        Assert.True(Harness.Until(() => common.modal.gameObject.activeInHierarchy));
        Assert.Contains("Coin x5", Harness.Screen);
        Assert.Equal(Localization.instance.Get("C_CAMPAIGNSLISTROW_STATE_ALREADY_INPUT_SERIAL"), Host.Find(row + "/inputSerialNumber").GetComponent<UIInput>().text);
    }

    [Fact]
    public void ReceivedCampaignStaysReceivedAndGreeOfferwallStaysOffWithoutImei()
    {
        var data = Harness.NewDataFolder();
        var common = Harness.Home(data);
        var row = OpenCampaigns(common) + "/List/grid/001";
        Host.Find(row + "/inputSerialNumber").GetComponent<UIInput>().text = "SPRING2024";
        Harness.Tap(row + "/inputSerialNumber", "OnTextChange");
        Harness.Tap(row + "/buttonReceive");
        Assert.True(Harness.Until(() => common.modal.gameObject.activeInHierarchy));

        // Home is rebuilt over the same data folder, so the received state must come from what was
        // saved there.
        common = Harness.Home(data);
        var page = OpenCampaigns(common);
        row = page + "/List/grid/001";
        Assert.Equal(Localization.instance.Get("C_CAMPAIGNSLISTROW_STATE_ALREADY_INPUT_SERIAL"), Host.Find(row + "/inputSerialNumber").GetComponent<UIInput>().text);
        Host.Find(row + "/inputSerialNumber").GetComponent<UIInput>().text = "AGAIN";
        Harness.Tap(row + "/inputSerialNumber", "OnTextChange");
        // Even with a new code typed and reported, the received row keeps refusing the receive
        // tap.
        Assert.False(Host.Tap(row + "/buttonReceive"));

        Assert.False(Host.Find(page + "/GreeAds").activeInHierarchy);
        Assert.True(Host.Find(page + "/AppDriver").activeInHierarchy);
    }
}
