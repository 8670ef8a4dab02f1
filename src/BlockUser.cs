/*
 * Block-list page: it shows the blocked count against max_blockable_user from cached consts. It
 * refreshes that count and any shown message parts when a required document updates, and expires
 * "temp_user_comments" on close.
 */
using UnityEngine;
using System.Collections;

public class BlockUser : PageBase
{
	public UserMessageParts currentMessageParts;
	public UILabel countLabel;

	public override string messageQuery {
		get {
			if (currentMessageParts == null || !currentMessageParts.isShown) {
				return string.Empty;
			}
			// temp_user_id is added only while a user's message parts are shown.
			return string.Format("&temp_user_id={0}", currentMessageParts.userId);
		}
	}

	public override IEnumerator OnShow()
	{
		countLabel.text = string.Format("{0}/{1}", Common.instance.cache.Get("user_message_blocks").docList.Count, Common.instance.cache.consts.i("max_blockable_user", 0));
		
		yield break;
	}

	public override void OnRequireDocumentUpdated (string _transactionId, string _key)
	{
		countLabel.text = string.Format("{0}/{1}", Common.instance.cache.Get("user_message_blocks").docList.Count, Common.instance.cache.consts.i("max_blockable_user", 0));

		if (currentMessageParts != null && currentMessageParts.isShown) {
			currentMessageParts.UpdateDisplay(true);
		}
	}

	public override void OnClose()
	{
		Common.instance.cache.Expire("temp_user_comments");
	}
}
