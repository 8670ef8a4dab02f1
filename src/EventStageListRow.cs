/*
 * An event stage banner. It loads the texture "event/event_"+id, starts a countdown to
 * "release_limit", and shows the lock once no time remains. BannerClick branches the same way as
 * the event list row. While time remains, it opens ReleasedEventAreaSelect directly. Otherwise it
 * asks for release through a yes/no modal with the medal count and opens the page one frame after
 * a "success" reply.
 */
using UnityEngine;
using System.Collections;

public class EventStageListRow  : ListRowBase
{
    public UITexture panelTexture;
    public UITexture lockTexture;
    public UILabel restLabel;

    /// <summary>
    /// Recomputed from the server time on every read, so UpdateContents and a later click can see
    /// different values.
    /// </summary>
    private long rest
    {
        get
        {
            return document.l("release_limit") - Common.GetServerTime();
        }
    }

    public override void UpdateContents()
    {
        StartCoroutine(IPageComponentExtentions.SetTexture(this, "event/event_" + document.i("id"), panelTexture));

        var limit = document.l("release_limit");
        restLabel.GetComponent<CountDownLabel>().SetTime(limit);

        // The lock is set only when contents update; it does not change by itself as the countdown
        // reaches zero.
        lockTexture.gameObject.SetActive(rest <= 0);
    }

    void BannerClick()
    {
        // 開放期限はリリースまでの期間で表示更新する
        // 開放期限が過ぎていなければ直接開放設定に遷移する
        if (0 < rest)
        {
            SingletonAppMonoBehaviour<Common>.instance.ShowPage("name=ReleasedEventAreaSelect", document.doc("release_event_select_option"));
        }
        else
        {
            string url = "/events/release?id=" + document.s("id");
            SingletonAppMonoBehaviour<Common>.instance.modal.ShowYesNoModal(
                Localization.instance.Get("COMMON_TITLE_CONFIRM"),
                string.Format(Localization.instance.Get("C_EVENTLIST_RELEASE_CONF"), SingletonAppMonoBehaviour<Common>.instance.user.l("medal").ToString("N0")),
                url,
                (_json) =>
                {
                    var doc = new Document(_json);
                    if (doc.s("status") == "success")
                    {
                        list.page.StartCoroutine(RazyAndShowPage());
                    }
                }, null);
        }
    }

    IEnumerator RazyAndShowPage()
    {
        yield return 0;
        SingletonAppMonoBehaviour<Common>.instance.ShowPage("name=ReleasedEventAreaSelect", document.doc("release_event_select_option"));
    }
}
