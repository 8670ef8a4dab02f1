/*
 * Opens the offerwall on click, except during a recording, when an apology modal is shown instead.
 */
using UnityEngine;

public class AppDriverButtonParts : PagePartsBase
{
	void Start () {

	}
	
	void OnClick()
	{
		if (SingletonAppMonoBehaviour<Common>.instance.IsRecording)
		{
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(Localization.instance.Get("COMMON_TITLE_SORRY"),
				Localization.instance.Get("LOBI_CANNOT_ACCESS_ON_RECORDING"));
			return;
		}
		BoostPromoter promoter = BoostPromoter.GetInstance();
		promoter.ShowAppDriverOfferwall();
	}
}
