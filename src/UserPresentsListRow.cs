/*
 * Shows one received present and lets the user claim it. UpdateContents reads the row's "content"
 * document and goes one level deeper when that has its own "content". It then fills the name,
 * using main_name when name is empty, and the message, using description when message is empty. It
 * also fills the count and receive time. ReceiveClick sends the uuid to the receive endpoint and
 * shows a rewards dialog when any rewards return. It goes back once the cached "user_presents"
 * list is empty.
 */
using UnityEngine;

/// <summary>
/// プレゼント リスト 行の基底
/// </summary>
public class UserPresentsListRow :
	ListRowBase
{
	/// <summary>
	/// アイテムの名前を表示するラベル
	/// </summary>
	[SerializeField] public UILabel nameLabel;

	/// <summary>
	/// アイテムの説明を表示するラベル
	/// </summary>
	[SerializeField] public UILabel messageLabel;

	/// <summary>
	/// アイテムの個数を表示するラベル
	/// </summary>
	[SerializeField] public UILabel countLabel;

	/// <summary>
	/// アイテムのアイコンを表示するテクスチャ
	/// </summary>
	[SerializeField] public UITexture iconTexture;

	/// <summary>
	/// 受信日時を表示するラベル
	/// </summary>
	[SerializeField] public NiceTimeForUILabel timeLabel;

	/// <summary>
	/// プレゼントの情報
	/// </summary>
	private Document contentDocument;

	/// <summary>
	/// 行に配置されるコンテンツを初期化する
	/// </summary>
	public override void UpdateContents()
	{
		contentDocument = document.doc("content");
		// The count is read before descending, so it comes from the outer content document.
		int _count = contentDocument.i("contents_count");
		if ( contentDocument.has("content") ){
			contentDocument = contentDocument.doc("content");
		}

		string _nameValue = contentDocument.s("name");
		if (_nameValue == "") {
			_nameValue = contentDocument.s("main_name");
		}
		nameLabel.text = _nameValue;
		
		messageLabel.text = document.s("message");
		if (string.IsNullOrEmpty(messageLabel.text)) {
			messageLabel.text = contentDocument.s("description");
		}
		// The count label is switched on only for a positive count, for example 3 shows "×3";
		// otherwise its active state is left as it is.
		if (_count > 0) {
			countLabel.gameObject.SetActive(true);
			countLabel.text = string.Format("×{0}", _count);
		}

		timeLabel.time = document.i("created_at_sec");

		// The icon name combines the row's content_type_name with the id of the innermost content
		// document.
		Common.instance.StartPageCoroutine(this.SetImageAsset(Content.IconAssetName(document.s("content_type_name"), contentDocument.i("id")), iconTexture));
	}

	/// <summary>
	/// 受け取りボタンが押された
	/// </summary>
	void ReceiveClick()
	{
		Common.instance.TouchDisable();

		string _url = Setting.getBaseURL() + "/user_presents/receive/?uuid=" + document.s("uuid");
		JSONRequester.GetFromServer(_url, (_json) => {
			Common.instance.TouchEnable();

			Common.instance.ResponseFilter(_json);

			Document doc = new Document(_json);
			if (doc.docs("rewards").Count > 0) {
				Common.instance.modal.ShowContentsDialog(doc.s("modal_title"), doc.s("modal_body"), doc.docs("rewards"), UIWidget.Pivot.Right);
			}

			// The cache is read after ResponseFilter has run on the response.
			Document cacheDoc = Common.instance.cache.Get("user_presents");
			int _count = cacheDoc.docList.Count;
			if (_count <= 0) {
				Common.instance.CurrentPageCloseAndBack();
			}

		});
	}
}
