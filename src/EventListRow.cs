/*
 * An event row showing the event name and a countdown to "release_limit". On press, it shows the
 * pushed background sprite. If release_limit is still after the server time, it opens
 * ReleasedEventAreaSelect directly. Otherwise it asks through a yes/no modal that shows the user's
 * medal count with group separators, and opens the same page one frame after a "success" status.
 * On release, the basic sprite comes back.
 */
using UnityEngine;
using System.Collections;

public class EventListRow : ListRowBase
{
    public UILabel nameLabel;
    public UILabel restLabel;

    void OnPress(bool _press)
    {
        if (_press)
        {
            backgroundSprite.spriteName = IPageComponentExtentions.PushedSpriteName(this, "9s_btnLarge_basic");
            // 開放期限はリリースまでの期間で表示更新する
            var limit = document.l("release_limit");

            // 開放期限が過ぎていなければ直接開放設定に遷移する
            if (0 < limit - Common.GetServerTime())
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
                            // The coroutine runs on the list's page and waits a frame before
                            // switching pages, so the modal's callback has finished first.
                            list.page.StartCoroutine(RazyAndShowPage());
                        }
                    }, null);
            }
        }
        else
        {
            backgroundSprite.spriteName = "9s_btnLarge_basic";
        }
    }

    IEnumerator RazyAndShowPage()
    {
        // Yielding 0 delays the rest by one frame.
        yield return 0;
        SingletonAppMonoBehaviour<Common>.instance.ShowPage("name=ReleasedEventAreaSelect", document.doc("release_event_select_option"));
    }

    public override void UpdateContents()
    {
        nameLabel.text = document.s("name");
        var limit = document.l("release_limit");
        restLabel.GetComponent<CountDownLabel>().SetTime(limit);
    }
}
