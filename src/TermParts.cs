/*
 * A terms dialog singleton that switches between two modes: a tutorial mode showing yes and no
 * buttons, and a normal mode showing only a close button. Yes is relayed to the top page's
 * OnYesClick callback, while no answers with an OK modal.
 */
using UnityEngine;

public class TermParts : SingletonAppMonoBehaviour<TermParts> {

	public UILabel label;
	public UIImageButton backButton;	// 閉じる
	public UIImageButton yesButton;		// はい
	public UIImageButton noButton;		// いいえ

	

	private void BackButtonClick()
	{
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomOut(
			gameObject,
			SingletonAppMonoBehaviour<Common>.instance.overlayGo,
			null
			);
		SingletonAppMonoBehaviour<Common>.instance.top.OnHideModal();
	}

	/// <summary>
	/// Declining does not close the dialog; it shows an OK notice and leaves the terms on screen.
	/// </summary>
	public void TermNoClick()
	{
		SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(Localization.instance.Get("C_TERMPARTS_TITLE_TERM_CHECK"), Localization.instance.Get("C_TERMPARTS_INFO_TERM_CHECK"), null);
	}

	public void TermYesClick()
	{
		// scriptのOnYesClick()を呼ぶ
		SingletonAppMonoBehaviour<Common>.instance.top.ExecCallback("OnYesClick", null);
	}

	/// <summary>
	/// Acts on the registered singleton instance rather than on this component directly.
	/// </summary>
	public void SetTutorialMode()
	{
		TermParts.instance.yesButton.gameObject.SetActive(true);
		TermParts.instance.noButton.gameObject.SetActive(true);
		TermParts.instance.backButton.gameObject.SetActive(false);
	}
	
	public void SetNormalMode()
	{
		TermParts.instance.yesButton.gameObject.SetActive(false);
		TermParts.instance.noButton.gameObject.SetActive(false);
		TermParts.instance.backButton.gameObject.SetActive(true);
	}
}
