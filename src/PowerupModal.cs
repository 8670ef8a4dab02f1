/*
 * Base dialog for spending powerup items on a target. A subclass supplies the item, level scales,
 * categories and cap through the virtual members, and this class handles display, the item counter
 * and hiding. Init stores the document and parent page. Show either opens the dialog or, when the
 * target is maxed or has no item, deactivates it and shows an OK modal that calls Hide. count is
 * the chosen item quantity: the Up and Down buttons, including press-and-hold repetition, change
 * it only when CanPowerup allows, and UpdateLabel refreshes labels and buttons after each change.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PowerupModal : MonoBehaviour {
	protected PageBase parentPage;
	protected int count;

	public Document document;

	[Serializable]
	public class Target {
		public UITexture texture;
		public UILabel nameLabel;
		public UILabel currentLabel;
		public UILabel nextCountLabel;
	}
	[SerializeField]
	private Target target;

	[Serializable]
	public class Item {
		public UISprite itemSprite;
		public UILabel itemNameLabel;
		public UILabel maxItemCountLabel;
	}
	[SerializeField]
	private Item item;

	[Serializable]
	public class Button {
		public UILabel countLabel;
		public UIImageButton upButton;
		public UIImageButton downButton;
		public UIImageButton powerupButton;
	}
	[SerializeField]
	private Button button;

	[Serializable]
	public class Other {
		public UILabel warningLabel;
	}
	[SerializeField]
	private Other other;

	private Action callback;
	public List<GameObject> objects = new List<GameObject>();
	public bool hideable = true;
	/// <summary>
	/// Prefix joined with the document id to form the texture name in InitDisplay.
	/// </summary>
	protected string ASSET_NAME = string.Empty;	
	protected string DIGITS = string.Empty;

	protected virtual PowerupItem powerupItem {get{return null;}}
	protected virtual bool isMax {get{return false;}}
	protected virtual decimal currentLevelScale {get{return 0;}}
	protected virtual string currentCategory {get{return string.Empty;}}
	protected virtual decimal LevelScaleWhenPowerup(int count) {return 0;}
	protected virtual string CategoryWhenPowerup(int count) {return string.Empty; }
	protected virtual int maxItemForNextCategory {get { return 0; }}


	public UITexture texture {get {return target.texture;} }
	public UILabel nameLabel {get {return target.nameLabel; } }
	public UILabel currentLabel {get {return target.currentLabel;}}
	public UILabel nextCountLabel {get {return target.nextCountLabel;}}

	public UISprite itemSprite {get {return item.itemSprite;}}
	public UILabel itemNameLabel {get {return item.itemNameLabel;}}
	public UILabel maxItemCountLabel {get {return item.maxItemCountLabel;}}

	public UILabel countLabel {get {return button.countLabel;}}
	public UIImageButton upButton {get {return button.upButton;}}
	public UIImageButton downButton {get {return button.downButton;}}
	public UIImageButton powerupButton {get {return button.powerupButton;}}

	public UILabel warningLabel {get {return other.warningLabel; }}
	public virtual void Init(Document _doc, PageBase _parentPage) {
		parentPage = _parentPage;
		document = _doc;
	}

	public virtual void Show(Action _callback = null) {
		hideable = true;
		callback = _callback;
		// A maxed target is checked before a missing item, so it gets the max message even if no
		// item exists.
		if(isMax) {
			gameObject.SetActive(false);
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(Localization.instance.Get("C_POWERUPMODAL_TITLE_POWERUP"), Localization.instance.Get("C_POWERUPMODAL_INFO_POWERUP_MAX_VERIFY"), ()=>{
				Hide();
			});
		} else if(powerupItem == null) {
			gameObject.SetActive(false);
			SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(Localization.instance.Get("C_POWERUPMODAL_TITLE_POWERUP"), Localization.instance.Get("C_POWERUPMODAL_INFO_POWERUP_POWERUPITEM_NULL"), ()=>{
				Hide();
			});
		}else{
			SingletonAppMonoBehaviour<Common>.instance.TweenZoomIn(gameObject, SingletonAppMonoBehaviour<Common>.instance.overlayGo);
			// The dialog is centred, then given the z of Common's HUD0 child so it sits at that
			// layer's depth.
			transform.position = Vector3.zero;

			var v = transform.position;
			v.z = SingletonAppMonoBehaviour<Common>.instance.transform.Find("HUD0").position.z;
			transform.position = v;
		}
	}

	protected virtual void UpdateLabel() {
		nextCountLabel.text = string.Format("{0}\n({1})", LevelScaleWhenPowerup(count).ToString("N3"), CategoryWhenPowerup(count));

		countLabel.text = string.Format(Localization.instance.Get("C_POWERUPMODAL_FORMAT_ITEM_NUM"), count.ToString("N0"));

		// Each button is enabled by testing the count one step further in its direction.
		upButton.isEnabled = CanPowerup(true);
		downButton.isEnabled = CanPowerup(false);

		// CanPowerup(true) is called here for its effect on warningLabel, which shows the limit
		// message when one more item would exceed maxItemForNextCategory.
		if(powerupItem.HasCount() <= 0) {
			warningLabel.enabled = false;
		}else {
			CanPowerup(true);
		}

		// Powerup is possible once at least one item is chosen.
		powerupButton.isEnabled = 0 < count;
	}

	protected virtual void InitDisplay() {
		nameLabel.text = document.s("name");
		currentLabel.text = string.Format("{0}\n({1})", currentLevelScale.ToString("N3"), currentCategory);

		var textureName = this.ASSET_NAME + document.s("id");
		SingletonAppMonoBehaviour<Common>.instance.StartPageCoroutine(
			parentPage.SetTexture(textureName, texture, null)
		);
		if(powerupItem != null) {
			itemNameLabel.text = powerupItem.name;
			maxItemCountLabel.text = string.Format(Localization.instance.Get("C_POWERUPMODAL_FORMAT_HAS_ITEM_NUM"), powerupItem.HasCount().ToString("N0"));
			itemSprite.spriteName = string.Format("questdrop_powerup_item_{0}", powerupItem.id);
		}

		if(powerupItem.HasCount() <= 0) {
			warningLabel.enabled = false;
		}else {
			CanPowerup(true);
		}
	}

	protected virtual bool CanPowerup(bool isUp) {
		// Example: with count 3, maxItemForNextCategory 3 and isUp true, tmp is 4, which hits the
		// first branch and shows the limit warning. With isUp false, tmp is 2, and if at least 2
		// items are owned the result is true.
		var tmp = count + (isUp ? 1 : -1);

		if(tmp > maxItemForNextCategory) {
			warningLabel.text = Localization.instance.Get("C_POWERUPMODAL_INFO_POWERUP_ITEM_LIMIT_VERIFY");
			warningLabel.enabled = true;
			return false;
		}

		if(powerupItem == null || powerupItem.HasCount() < tmp) {
			warningLabel.enabled = false;
			return false;
		}

		warningLabel.text = string.Empty;
		warningLabel.enabled = false;
		// Going down from 1 yields tmp 0, so this check keeps the count from dropping below 1.
		if(tmp <= 0) {
			return false;
		}

		return true;
	}

	public virtual void Hide() {
		// hideable is reset to true by every Show, so hiding is blocked only by code that clears
		// it in between.
		if(!hideable) {
			return;
		}
		SingletonAppMonoBehaviour<Common>.instance.TweenZoomOut(gameObject, SingletonAppMonoBehaviour<Common>.instance.overlayGo, () => {

			// Hideするときにpageパーツを破棄する
			if(this.objects != null) {
				foreach(var item in this.objects) {
					Destroy(item);
				}
				this.objects = new List<GameObject>();
			}
			Destroy(gameObject);
		});

		// The callback is invoked right after the zoom-out starts, not from the completion handler
		// that destroys the object.
		if(callback != null) {
			callback();
		}
	}

	public void CancelButton() {
		Hide();
	}

	public void UpButton() {
		if(!CanPowerup(true)) {
			return;
		}
		SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-3");
		count++;
		UpdateLabel();
	}

	public void DownButton() {
		if(!CanPowerup(false)) {
			return;
		}
		SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE("sound/S-4");
		count--;
		count = Mathf.Max(count, 1);
		UpdateLabel();
	}

	private void UpButtonPress() {
		// Starting one direction stops the other, so only one repeat coroutine runs at a time;
		// starting them by name is what lets StopCoroutine find them by name.
		StopCoroutine("DownButtonPressCoroutine");
		StartCoroutine("UpButtonPressCoroutine");
	}
	private void DownButtonPress() {
		StopCoroutine("UpButtonPressCoroutine");
		StartCoroutine("DownButtonPressCoroutine");
	}
	private void UpButtonRelease() {
		StopCoroutine("UpButtonPressCoroutine");
	}
	private void DownButtonRelease() {
		StopCoroutine("DownButtonPressCoroutine");
	}

	IEnumerator UpButtonPressCoroutine() {
		UpButton();
		// After the first step, holding waits 0.6 s and then repeats every 0.05 s until release;
		// each step still goes through CanPowerup, so the count stops changing at the limits.
		yield return new WaitForSeconds(0.6f);
		while(true) {
			UpButton();
			yield return new WaitForSeconds(0.05f);
		}
	}
	IEnumerator DownButtonPressCoroutine() {
		DownButton();
		yield return new WaitForSeconds(0.6f);
		while(true) {
			DownButton();
			yield return new WaitForSeconds(0.05f);
		}
	}
}
