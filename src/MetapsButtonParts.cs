/*
 * A button that opens the Metaps offerwall. It hides itself at start if the plugin has not
 * finished initializing. On click it refuses while recording, then either opens the offerwall or
 * shows an error modal if initialization is still unfinished.
 */
using UnityEngine;

public class MetapsButtonParts : PagePartsBase
{
	void Start()
	{
		if(MetapsPluginAndroid.IsInitializationFinished() == false)
		{
			gameObject.SetActive(false);
		}
	}

	void OnClick()
	{
		if(Common.instance.IsRecording)
		{
			Common.instance.modal.ShowOkModal (Localization.instance.Get ("COMMON_TITLE_SORRY")
			                                  , Localization.instance.Get("LOBI_CANNOT_ACCESS_ON_RECORDING")
			                                  , null);
			return;
		}

		if(MetapsPluginAndroid.IsInitializationFinished())
		{
			BoostPromoter promoter = BoostPromoter.GetInstance();
			promoter.ShowMetapsOfferwall();
		}
		else
		{
			Common.instance.modal.ShowOkModal (Localization.instance.Get ("COMMON_TITLE_ERR")
			                                  , Localization.instance.Get("COMMON_INFO_NOT_ENTRY_DIAMOND_CAMPAIGN")
			                                  , null);
		}
	}
}
