/*
 * Button that opens an offerwall. It hides itself at start on devices where NativeUtils reports no
 * IMEI. Clicks are refused with a modal while recording.
 */
using UnityEngine;

public class GreeAdsRewardButtonParts : PagePartsBase
{
    private void Start()
    {
        if(!NativeUtils.HasImei()){
            gameObject.SetActive(false);
        }
    }

    private void OnClick()
    {
        if (SingletonAppMonoBehaviour<Common>.instance.IsRecording) {
            SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(Localization.instance.Get("COMMON_TITLE_SORRY"), Localization.instance.Get("LOBI_CANNOT_ACCESS_ON_RECORDING"), null);
			return;
		}

        // Checked again at click time; without an IMEI an error modal explains that the campaign
        // is unavailable.
        if(NativeUtils.HasImei()){
            BoostPromoter p = BoostPromoter.GetInstance();
		    p.ShowGreeOfferwall();
        }else{
            SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(Localization.instance.Get("COMMON_TITLE_ERR"),
             Localization.instance.Get("COMMON_INFO_NOT_ENTRY_DIAMOND_CAMPAIGN"), null);
        }
    }
}
