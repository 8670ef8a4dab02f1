/*
 * On show, reads the user's rush_count and shows either the no-fever graphic, or the fever
 * animation with a label such as ×3 for a count of 3.
 */
using UnityEngine;
using System.Collections;

public class FeverIconParts : PagePartsBase
{
	public GameObject feverSwfGo;
	public GameObject feverNoneGo;
	public UILabel feverLabel;

	public override IEnumerator OnShow()
	{
		EncryptInt count = SingletonAppMonoBehaviour<Common>.instance.user.i("rush_count");
		
		if ( count <= 0 ){
			
			//回数が無かった場合こっち
			feverNoneGo.SetActive(true);
			feverSwfGo.SetActive(false);
			feverLabel.gameObject.SetActive(false);
			
		}else{
			
			//回数が０じゃなかった場合はこっちフィーバー中
			feverNoneGo.SetActive(false);
			feverSwfGo.SetActive(true);
			feverLabel.gameObject.SetActive(true);
			
			feverLabel.text = "×" + count;	
		}
       	yield break;
	}
}
