/*
 * One difficulty button. OnPrepare loads its texture from an asset bundle, polling every 0.1 s.
 * UpdateContents shows the AP cost, shows the clear mark when the clear count is above zero, and
 * sets isEnable when the user's AP covers the cost. UpdateImage assigns enableTexture to the
 * background.
 */
using UnityEngine;
using System.Collections;

public class DifficultySelectImageButton : MonoBehaviour, IPageComponent {
	public GameObject clearImageGo;
	public QuestSelectPartsBase questSelectParts;
	public UILabel apLabel;
	public UITexture background;
	public Texture enableTexture;
	
	private bool isEnable_;
	public bool isEnable {
		get { return isEnable_; }
		set { isEnable_ = value; }
	}
	
	public void UpdateContents(int _cost, int _count, int _ap) {
		apLabel.text = "AP." + _cost;
		// The clear mark is optional; a button without one only updates its label and image.
		if (clearImageGo != null) {
			if (0 < _count) { 
				clearImageGo.SetActive(true);
			} else {
				clearImageGo.SetActive(false);
			}
		}
		
		// E.g. AP 10 and cost 10 give true; AP 9 gives false.
		isEnable = _ap >= _cost;
		
		UpdateImage();
	}
	
	private void UpdateImage () {
		background.mainTexture = enableTexture;
	}
	
	public IEnumerator OnPrepare (string _name) {
		
		AssetResources.instance.LoadAssetBundleByName(_name);
		while (!AssetResources.instance.IsRequestDone(_name)) {
			yield return new WaitForSeconds(0.1f);
		}
		
		enableTexture = AssetResources.instance.GetContents<Texture>(_name, string.Empty);
		UpdateImage();
	}
}
