/*
 * Runs the powerup dialog for one skill on top of PowerupModal. The overridden members feed the
 * base dialog from a Skill.LevelCategory computed from the shown document. Without a seed
 * document, the dialog spends powerup items, and the count starts at the smaller of what the next
 * rank needs and what is owned. With a seed document, it previews and confirms a composite
 * instead. ExecuteButton sends the matching request, blocks re-entry, and plays an animation that
 * ends by hiding the dialog. Hide clears the seed so the next Init starts in item mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SkillPowerupModal : PowerupModal {
	Document seedSkillDocument;

	Skill.LevelCategory levelCategory;
	
	public UITexture skillTexture;
	public UILabel skillTitle;
	public UILabel skillDescription;
	
	/// <summary>
	/// Only this getter tolerates a missing levelCategory; the other overrides need Init to have
	/// run.
	/// </summary>
	override protected PowerupItem powerupItem {
		get { return levelCategory == null ? null : levelCategory.powerupItem; }
	}
	
	override protected bool isMax {
		get { return levelCategory.isMaxLevel; }
	}
	
	override protected decimal currentLevelScale {
		get { return levelCategory.level; }
	}
	
	override protected string currentCategory {
		get { return levelCategory.name; }
	}
	
	override protected decimal LevelScaleWhenPowerup(int count) {
		return levelCategory.LevelWhenPowerup(count);
	}
	
	override protected string CategoryWhenPowerup(int count) {
		return levelCategory.CategoryWhenPowerup(count);
	}
	
	override protected int maxItemForNextCategory {
		get { return levelCategory.maxItemForNextCategory; }
	}
	
	/// <summary>
	/// The seed must be stored before the two-argument Init runs, because that Init chooses the
	/// mode from it.
	/// </summary>
	public void Init(Document _doc, PageBase _parentPage, Document _seedSkillDoc) {
		seedSkillDocument = _seedSkillDoc;
		this.Init(_doc, _parentPage);
	}
	
	override public void Init(Document _doc, PageBase _parentPage)
	{
		base.Init(_doc, _parentPage);
		
		levelCategory = Skill.GetLevelCategory(document);
		
		if (seedSkillDocument == null) {
			// For example, 11 items needed and 5 owned gives 5; with no usable item the count is
			// 0. Composite mode always uses a count of 1.
			count = (powerupItem == null || powerupItem.HasCount() <= 0) ? 0 : (int)Mathf.Min(levelCategory.maxItemForNextCategory, powerupItem.HasCount());
		} else {
			count = 1;
		}
		powerupButton.isEnabled = true;
		upButton.isEnabled      = true;
		downButton.isEnabled    = true;
		
		// UpdateLabel runs before InitDisplay, so in composite mode its preview in nextCountLabel
		// is overwritten by the composite result.
		UpdateLabel();
		
		InitDisplay();
	}
	
	override protected void InitDisplay() {
		nameLabel.text = document.s("name", string.Empty);
		currentLabel.text = String.Format("{0}\n{1}", currentCategory, currentLevelScale.ToString("N3"));
		string url = "common/pic-skill_" + document.s("id", string.Empty);
		Common.instance.StartPageCoroutine(parentPage.SetTexture(url, texture));
		if (powerupItem != null) {
			itemNameLabel.text      = powerupItem.name;
			maxItemCountLabel.text  = powerupItem.HasCount().ToString("N0");
			itemSprite.spriteName   = String.Format("questdrop_powerup_item_{0}", powerupItem.id);
		}
		
		skillTitle.text = String.Format("【{0}】", document.s("name", string.Empty));
		skillDescription.text = document.s("description", string.Empty);
		
		if (powerupItem == null || powerupItem.HasCount() <= 0) {
			warningLabel.enabled = false;
		} else {
			CanPowerup(true);
		}
		if (seedSkillDocument == null) {
			transform.Find("PowerupItemPanel").gameObject.SetActive(true);
			transform.Find("ItemCount").gameObject.SetActive(true);
			transform.Find("SeedSkill").gameObject.SetActive(false);
		} else {
			transform.Find("PowerupItemPanel").gameObject.SetActive(false);
			transform.Find("ItemCount").gameObject.SetActive(false);
			var seedSkillEssenseObj = transform.Find("SeedSkill");
			seedSkillEssenseObj.gameObject.SetActive(true);
			
			var seedSkillEssenseIcon = seedSkillEssenseObj.Find("Texture").GetComponent<UITexture>();
			// The icon is blanked first so a previous seed's texture is not shown while the new
			// one loads.
			seedSkillEssenseIcon.mainTexture = Common.instance.blankTexture;
			Common.instance.StartPageCoroutine(parentPage.SetTexture("skill/skill_" + seedSkillDocument.s("id", string.Empty), seedSkillEssenseIcon));
			
			seedSkillEssenseObj.Find("LevelLabel").GetComponent<UILabel>().text = seedSkillDocument.d("level", 0.0).ToString("N3");
			seedSkillEssenseObj.Find("NameLabel").GetComponent<UILabel>().text = seedSkillDocument.s("name", string.Empty);
			
			warningLabel.text = Localization.instance.Get("C_POWERUPMODAL_INFO_COMPOSITE_CONFIRM");
			
			var compositeBase = document;
			var compositeSeed = seedSkillDocument;
			var compositeLevelCategory = Skill.GetCompositeLevel(compositeBase, compositeSeed);
			nextCountLabel.text = String.Format("{0}\n{1}", compositeLevelCategory.name, compositeLevelCategory.level.ToString("N3"));
		}
	}

	override protected void UpdateLabel()
	{
		nextCountLabel.text = String.Format("{0}\n{1}", CategoryWhenPowerup(count), LevelScaleWhenPowerup(count).ToString("N3"));
		countLabel.text = String.Format(Localization.instance.Get("C_POWERUPMODAL_FORMAT_ITEM_NUM"), count.ToString("N0"));
		upButton.isEnabled   = CanPowerup(true);
		downButton.isEnabled = CanPowerup(false);
		if (powerupItem == null || powerupItem.HasCount() <= 0) {
			warningLabel.enabled = false;
		} else {
			CanPowerup(true);
		}
		// The powerup button is enabled only for a positive count.
		powerupButton.isEnabled = (count > 0);
	}
	
	bool confirmed = false;
	bool isExecuting = false;
	public void ExecuteButton() {
		// isExecuting blocks repeated taps until the request fails or the success animation
		// finishes.
		if (isExecuting) return;
		isExecuting = true;
		powerupButton.isEnabled = false;
		upButton.isEnabled = false;
		downButton.isEnabled = false;
		string url = Setting.getBaseURL() + String.Format("/user_skills/powerup?uuid={0}&powerup_item_id={1}&count={2}",
			document.s("uuid", string.Empty),
			powerupItem == null ? (object)string.Empty : powerupItem.id,
			count);
		
		if (seedSkillDocument != null) {
			// In composite mode the first call only opens a confirmation. Answering yes sets
			// confirmed and re-enters, and only then is the URL switched to the composite request.
			// Until then only the powerup button is re-enabled.
			if (confirmed) {
				url = Setting.getBaseURL() + String.Format("/user_skills/composite?uuid={0}&seed_uuid={1}",
					document.s("uuid", string.Empty),
					seedSkillDocument.s("uuid", string.Empty),
					count);
			} else {
				Common.instance.modal.ShowYesNoModal(Localization.instance.Get("COMMON_TITLE_CONFIRM"), String.Format(Localization.instance.Get("C_POWERUPMODAL_INFO_COMPOSITE_CONFIRM_MODAL"),
					seedSkillDocument.s("name", string.Empty),
					seedSkillDocument.f("level",0.0f).ToString("N3")), () => {
					confirmed = true;
					ExecuteButton();
				});
				isExecuting = false;
				powerupButton.isEnabled = true;
				return;
			}
		}
		
		// hideable stays false until the response arrives, so Hide does nothing while the request
		// is in flight.
		hideable = false;
		
		JSONRequester.GetFromServer(url,(_json) => {
			hideable = true;
			bool isError = Common.instance.ResponseFilter(_json,false, true);
			// On error every button is re-enabled and a new attempt is allowed.
			if(isError) {
				powerupButton.isEnabled = true;
				upButton.isEnabled = true;
				downButton.isEnabled = true;
				isExecuting = false;
			} else {
				var swf = Common.instance.ShowSWF(transform, "uniSWF/SWF/runeUp.swf", "root", 23, false);
				// Animation frames drive the finish: a sound plays at frame 5, and at frame 20 the
				// animation is destroyed, the dialog hidden and execution released.
				swf.AddFrameScript(5, () => {
					Common.instance.audioManager.PlaySE("sound/S-45");
				});
				swf.AddFrameScript(20,() => {
					Destroy(swf.gameObject);
					Hide();
					isExecuting = false;
				});
			}
		});
	}
	
	override public void Hide() {
		if (!hideable) {
			return;
		}
		// Clearing these means the next Init without a seed opens in item mode, and a new
		// composite asks for confirmation again.
		seedSkillDocument = null;
		confirmed = false;
		Common.instance.TweenZoomOut(gameObject, Common.instance.overlayGo, () => {
			if (objects != null) {
				foreach (GameObject obj in objects) {
					Destroy(obj);
				}
				objects = new List<GameObject>();
			}
		});
		skillTexture.mainTexture = Common.instance.blankTexture;
	}
}
