/*
 * Opens a comment modal for the user in this row. It instantiates the MessageModal prefab under
 * the page's "HUD1", shows loading, and requests that user's comments. On a non-null reply, it
 * shows the message parts for the user with a zoom-in over the overlay. It also adds
 * "temp_user_comments" to the page's required data once and hands the parts to the page.
 */
using UnityEngine;

public class FollowListRow : ListRowBase
{
    public UserMessageParts messageParts;

    void OpenMessage()
    {
        var prefab = (GameObject)Resources.Load("Common/PageParts/MessageModal");
        var go = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);

        go.transform.parent = list.page.transform.Find("HUD1");
        // Placed at z 1000 while loading, then moved to the origin once the reply arrives.
        go.transform.localPosition = new Vector3(0, 0, 1000);
        messageParts = go.GetComponent<UserMessageParts>();
        SingletonAppMonoBehaviour<Common>.instance.loading.Show();
        string url = Setting.getBaseURL() + string.Format("/users/show_comments?id={0}", document.s("id"));
        JSONRequester.GetFromServer(url, (_json) =>
        {
            SingletonAppMonoBehaviour<Common>.instance.loading.Hide();
            // 相手のコメントをログで保持しておきます
            SingletonAppMonoBehaviour<Common>.instance.ResponseFilter(_json, _silent: true);
            if (_json != null)
            {
                messageParts.gameObject.SetActive(true);
                messageParts.userId = document.s("id");
                messageParts.OnShow();
                SingletonAppMonoBehaviour<Common>.instance.overlayGo.SetActive(true);
                messageParts.transform.localPosition = Vector3.zero;
                SingletonAppMonoBehaviour<Common>.instance.TweenZoomIn(messageParts.gameObject, SingletonAppMonoBehaviour<Common>.instance.overlayGo);
                if (!list.page.requireDataKeys.Contains("temp_user_comments"))
                {
                    list.page.requireDataKeys.Add("temp_user_comments");
                }
                // Any page that is not BlockUser must be a UserFollow for this cast.
                if (list.page is BlockUser) ((BlockUser)list.page).currentMessageParts = messageParts;
                else ((UserFollow)list.page).currentMessageParts = messageParts;
            }
        });
    }
}
