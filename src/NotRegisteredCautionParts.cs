/*
 * A caution popup that fills its title and description from localized strings when shown. On back
 * it zooms out over the shared overlay and tells the top page that the modal is hidden.
 */
using UnityEngine;

public class NotRegisteredCautionParts : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public UILabel nameLabel;
	public UIImageButton submitButton;

	public void OnShow()
	{
		titleLabel.text = Localization.instance.Get ("C_NOTREGISTERDCAUTIONPARTS_TITLE_ANDROID_NOT_REGIST");
		descriptionLabel.text = Localization.instance.Get ("C_NOTREGISTERDCAUTIONPARTS_INFO_ANDROID_NOT_REGIST");
	}
	
	void BackButtonClick()
	{
		Common.instance.TweenZoomOut(gameObject, Common.instance.overlayGo, null);
		Common.instance.top.OnHideModal();
	}
}
