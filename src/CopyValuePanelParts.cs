/*
 * Shows the cached invitation code only on the current user's own UserPage and hides itself on any
 * other page. CopyClicked copies the label text to the clipboard and confirms with an OK modal.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// UserID表示部分のPartsBaseクラス
/// </summary>
public class CopyValuePanelParts : PagePartsBase, IPageComponent {
	public UILabel label;
	
	/// <summary>
	/// ページ切り替え時に呼ばれるメソッド
	/// </summary>
	/// <returns></returns>
	public override IEnumerator OnShow() {
		// 自分のUSER_IDを表示する時だけ表示
		if(page == null || !(page is UserPage) || (page as UserPage).userId != Common.instance.user.s("id")) {
			// Hiding the whole object also hides the copy control on other users' pages.
			gameObject.SetActive(false);
		} else {
			label.text = Common.instance.cache.Get("user_setting").s("invitation_code");
		}
		yield break;
	}
	
	void CopyClicked() {
		NativeUtils.CopyToClipboard(label.text);
		common.modal.ShowOkModal(Localization.instance.Get("INVITATION_TITLE_COPY_COMPLETE"), Localization.instance.Get("INVITATION_BODY_COPY_COMPLETE"), null);
	}
}
