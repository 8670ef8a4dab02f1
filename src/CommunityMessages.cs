/*
 * Displays the comment thread of one community topic on the shared Messages screen. OnShow loads
 * the topic document from the cache under option data_key. The other members read the topic id,
 * labels, sprites and URLs from that document, so it must be loaded first. Confirming a follow
 * swaps in the server's updated document, and comments and stamps go to endpoints tagged with the
 * topic id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CommunityMessages : Messages {
    public UIImageButton followButton = null;
    public UISprite buttonSprite = null;
    public UILabel buttonLabel = null;
    public UILabel titleLabel = null;
    public UITexture roomIcon = null;
    public UISprite congestionSprite;
    public Document document = null;

    /// <summary>
    /// Always returns "community_comment", whatever the setter stores.
    /// </summary>
    public override string messageType {
        get {
            return "community_comment";
        }
        set {
            this.messageType_ = value;
        }
    }

    public override string messageQuery {
        get {
            // An empty topic id gives an empty query, so no topic parameter is appended.
            if (document.s("id") == string.Empty) {
                return string.Empty;
            } else {
                return string.Format("&temp_community_topic_id={0}", document.s("id"));
            }
            
        }
    }

    public override IEnumerator OnDispose() {
        yield return false;
    }

    public override IEnumerator OnPrepare() {
        common.message.CheckCoroutines();
        input.defaultText = string.Format(Localization.instance.Get("COMMON_INFO_INPUT_MESSAGE"), 110);
        yield return false;
    }

    public override IEnumerator OnShow() {
        // キャッシュからドキュメントを取得する.
        document = common.cache.Get(option.s("data_key"));
        titleLabel.text = document.s("title");
        // Waits for the room icon to load before the congestion sprite, rows and button are set
        // up.
        yield return StartCoroutine(this.SetImageAsset(document.s("room_icon"), roomIcon));
        congestionSprite.spriteName = document.s("congestion_asset_name");
        
        // スクロールに関する処理
        this.draggablePanel.verticalScrollBar.onScrollBarUpdate = this.OnScrollBarUpdate;
        this.LoadRows(true);

        // フォローボタンを整形する.
        UpdateButtonDisplay();

        // バックグランドを非表示にしない.
        backgroundMaskGo.SetActive(true);

        draggablePanel.ResetPosition();

        yield return false;
    }

    public override void UpdateButtonDisplay(bool onShow = false) {
        followButton.normalSprite = document.s("background_asset_name");
        followButton.hoverSprite = document.s("background_asset_name");
        followButton.pressedSprite = document.s("pushed_background_asset_name");
        followButton.disabledSprite = document.s("pushed_background_asset_name");
        followButton.OnEnable();

        // ボタンテキストをセットする.
        buttonLabel.text = document.s("btn_text");
    }

    protected override Queue<Message> GetMessagesQueue() {
        // キャッシュからメッセージを取得する.
        List<Document> src = common.cache.Get("community_responses_" + document.s("id")).docList;
        Queue<Message> que = new Queue<Message>();
        foreach (Document doc in src) {
            que.Enqueue(new Message(messageType, doc));
        }

        // Dequeuing from the front keeps only the last 50 cached responses, so with 70 cached the
        // first 20 are dropped.
        while(50 < que.Count){
            que.Dequeue();
        }
        return que;
    }

    protected override string url{
        get {
            string url = "/comments/create?";
            // Only the typed text is URL-escaped: id 12 gives
            // "/comments/create?message_type_id=community_comment&text=...&community_topic_id=12".
            url += string.Format("message_type_id={0}&text={1}&community_topic_id={2}", messageType, WWW.EscapeURL(input.text), document.s("id"));
            return url;
        }
    }

    public void FollowClick() {
        // 既にに追尾済ならボタンを無効化.
        if (document.b("follow")) {
            return;
        }

        Modal m = common.modal;
        m.Init(Localization.instance.Get("C_COMMUNITYMESSAGES_TITLE_FOLLOW_CONF"), true);
        m.SetBody(document.s("follow_confirm_text"));
        // A non-null response replaces the document with data.<data_key>, so the follow flag and
        // button sprites reflect the server's answer. A null response leaves everything unchanged.
        m.SetCallback(document.s("follow_url"), (_json) => {
            if (_json != null) {
                Document js = new Document(_json);
                document = js.doc("data").doc(option.s("data_key"));
                UpdateButtonDisplay();
            }
        });
        m.ShowYesNoModal();
    }

    private void OnScrollBarUpdate(UIScrollBar sb) {
        // Each scroll-bar update past the threshold calls LoadRows(false), while OnShow calls
        // LoadRows(true) for the first load.
        if (sb.scrollValue > Messages.TRIGGER_SCROLL_VALUE) {
            LoadRows(false);
        }
    }

    override protected void SendStamp(string n) {
        // エンドポイントのURLを作成する.
        string url = String.Format("/comments/stamp?message_type_id={0}&stamp={1}&community_topic_id={2}", messageType, n, document.s("id"));
        // The display refreshes once the response has passed through ResponseFilter, whatever that
        // returns.
        JSONRequester.GetFromServer(Setting.getBaseURL() + url, (a) => {
            bool status = common.ResponseFilter(a);
            
            UpdateDisplay();
        });
    }
}
