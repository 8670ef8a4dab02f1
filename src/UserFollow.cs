/*
 * Follow-list page: it shows how many users are followed against the max_followable_user limit
 * from cached consts (0 when absent). When a document update is reported, it refreshes that count
 * and any shown message panel, and on close it expires the cached temp_user_comments. messageQuery
 * adds temp_user_id only while a message panel exists and is shown.
 */
using UnityEngine;
using System.Collections;

public class UserFollow : PageBase {
	public UserMessageParts currentMessageParts;
	public UILabel countLabel;
	
	// ページを聞く際のメッセージクエリを用意しておく
	public override string messageQuery {
		get {
			if (this.currentMessageParts == null || ! this.currentMessageParts.isShown) {
				return string.Empty;
			}
			return string.Format("&temp_user_id={0}" , this.currentMessageParts.userId);
		}
	}

	public override IEnumerator OnShow () {
		this.countLabel.text = SingletonAppMonoBehaviour<Common>.instance.cache.Get("user_follows").docList.Count + "/" + SingletonAppMonoBehaviour<Common>.instance.cache.consts.i("max_followable_user",0);
		yield break;
	}

	// 更新、編集完了通知
	public override void OnRequireDocumentUpdated (string _transactionId, string _key) {
		this.countLabel.text = SingletonAppMonoBehaviour<Common>.instance.cache.Get("user_follows").docList.Count + "/" + SingletonAppMonoBehaviour<Common>.instance.cache.consts.i("max_followable_user",0);
		
 		if (this.currentMessageParts != null && this.currentMessageParts.isShown) {
			this.currentMessageParts.UpdateDisplay(true);
		}
	}
	
	public override void OnClose () {
		SingletonAppMonoBehaviour<Common>.instance.cache.Expire("temp_user_comments");
	}
}
