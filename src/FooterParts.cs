/*
 * Configures a footer bar from page options. OnLoadOption decides whether the footer, its
 * scrolling description and its buttons are shown, and InitTweenLabels either pins the description
 * in place or scrolls two copies of it across the bar. The button handlers open pages whose URLs
 * come from cached consts with built-in fallbacks. The log button first checks whether a Messages
 * page is already open, and the record-mode methods swap the log button for a finish-recording
 * button.
 */
using UnityEngine;
using System;
using System.Collections;

public class FooterParts : PagePartsBase
{
	public GameObject descriptionGo;
	public TweenPosition baseTweenPos;
	public TweenAlpha baseTweenAlf;
	public UILabel descriptionLabel1;
	public TweenPosition tweenPos1;
	public UILabel descriptionLabel2;
	public TweenPosition tweenPos2;
	public GameObject buttonsGo;

	public override void OnLoadOption()
	{
		string key;
		
		key = "display";
		var isShow = option.b(key, true);
		gameObject.SetActive(isShow);
		
		// A hidden footer skips the rest, so its description and button objects keep their
		// previous state.
		if (isShow == true) {
			key = "description";
			// A description text forces the description area on. Without one, display_description
			// decides, and it defaults to hidden.
			if (option.has(key) == true) {
				InitTweenLabels(option.s(key));
				
				descriptionGo.gameObject.SetActive(true);
			}
			else {
				key = "display_description";
				isShow = option.b(key, false);
				descriptionGo.gameObject.SetActive(isShow);
			}

			key = "display_buttons";
			isShow = option.b(key, false);
			buttonsGo.SetActive(isShow);
		}
	}

	public void UpdateDescription(string _message, float _labelSize = 450f, float _duration = 32f)
	{
		InitTweenLabels(_message, _labelSize, _duration);
	}

	void InitTweenLabels(string _message, float _labelSize = 450f, float _duration = 32f)
	{
		// Option values take precedence over the arguments, so the size and duration passed to
		// UpdateDescription apply only when these options are absent.
		if (option.has("description_label_size") == true) {
			_labelSize = option.f("description_label_size");
		}
		if (option.has("description_duration") == true) {
			_duration = option.f("description_duration");
		}
		
		descriptionLabel1.text = _message;
		descriptionLabel1.lineWidth = (int)_labelSize;
		
		// A zero or negative duration means a static description: all tweens stop and a single
		// fully visible label is placed at a fixed spot.
		if (_duration <= 0f) {
			
			baseTweenPos.enabled = false;
			baseTweenAlf.enabled = false;
			tweenPos1.enabled = false;
			tweenPos2.enabled = false;
			
			baseTweenPos.Reset();
			baseTweenAlf.Reset();
			descriptionLabel1.alpha = 1.0f;
			
			descriptionLabel1.transform.localPosition = new Vector3(-340, -1.5f, -1f);
			
			descriptionLabel2.gameObject.SetActive(false);
		}
		else {
				
			baseTweenPos.enabled = true;
			baseTweenAlf.enabled = true;
			tweenPos1.enabled = true;
			tweenPos2.enabled = true;
			
			descriptionLabel1.alpha = 0f;
			descriptionLabel1.transform.localPosition = new Vector3(-224, -1.5f, -1f);
			
			descriptionLabel2.gameObject.SetActive(true);
			
			// Both copies travel from x = width/2 + 65 to x = -width/2 - 510. With a width of 450
			// that is 290 to -735.
			tweenPos1.from = new Vector3((_labelSize * 0.5f) + 65, -1.5f, -1f);
			tweenPos1.to = new Vector3((_labelSize * -0.5f) - 510, -1.5f, -1f);
			tweenPos1.duration = _duration;
			
			descriptionLabel2.text = _message;
			descriptionLabel2.lineWidth = (int)_labelSize;
			
			tweenPos2.from = new Vector3((_labelSize * 0.5f) + 65, -1.5f, -1f);
			tweenPos2.to = new Vector3((_labelSize * -0.5f) - 510, -1.5f, -1f);
			tweenPos2.duration = _duration;
			
			baseTweenPos.Reset();
			baseTweenPos.Play(true);
			
			baseTweenAlf.Reset();
			// Label 1 starts transparent, and when the base fade finishes both labels are set to
			// full alpha.
			baseTweenAlf.onFinished = (UITweener _tween) => {
				descriptionLabel1.alpha = 1.0f;
				descriptionLabel2.alpha = 1.0f;
			};
			baseTweenAlf.Play(true);
			
			tweenPos1.Reset(0.50164f);
			tweenPos2.Reset();
		}
	}

	void HomeButton()
	{
		// Each footer button reads its target from consts and falls back to the given literal URL.
		var url = SingletonAppMonoBehaviour<Common>.instance.cache.consts.s("footer_btn_home", "name=Home&base=Common/Pages/Home");
		common.ShowPage(url);
	}

	void QuestButton()
	{
		var url = SingletonAppMonoBehaviour<Common>.instance.cache.consts.s("footer_btn_quest", "name=StageSelect&base=Common/Pages/StageSelect");
		common.ShowPage(url);
	}

	void GuildButton()
	{
		var url = SingletonAppMonoBehaviour<Common>.instance.cache.consts.s("footer_btn_guild", "name=GuildTop&base=Common/Pages/GuildTop");
		common.ShowPage(url);
	}

	void GachaButton()
	{
		var url = SingletonAppMonoBehaviour<Common>.instance.cache.consts.s("footer_btn_gacha", "name=Gacha");
		common.ShowPage(url);
	}

	void MenuButton()
	{
		var url = SingletonAppMonoBehaviour<Common>.instance.cache.consts.s("footer_btn_menu", "name=Menu&base=Common/Pages/Menu&method=Stack&overlayModal=show");
		common.ShowPage(url);
	}

	void LogButton()
	{
		// If the current page was opened from a Messages page, pressing log goes back to it
		// instead of opening another one.
		if (SingletonAppMonoBehaviour<Common>.instance.currentPage != null &&
			SingletonAppMonoBehaviour<Common>.instance.currentPage.parentPage != null &&
			SingletonAppMonoBehaviour<Common>.instance.currentPage.parentPage.type == "Messages") {
			
			SingletonAppMonoBehaviour<Common>.instance.CurrentPageCloseAndBack();
			
			return;
		}
		
		// Otherwise, a Messages page that is already shown elsewhere blocks opening a second one,
		// and a notice is displayed instead.
		foreach (var page in SingletonAppMonoBehaviour<Common>.instance.pages) {
			
			if (page.Value.type == "Messages" && page.Value.IsShown() == true) {
				
				SingletonAppMonoBehaviour<Common>.instance.modal.ShowOkModal(String.Empty, Localization.instance.Get("C_FOOTERPARTS_INFO_NOT_OPEN_PAGE"), null);
				
				return;
			}
		}
		
		var url = SingletonAppMonoBehaviour<Common>.instance.cache.consts.s("footer_btn_log", "name=Messages&base=Common/Pages/Messages&method=Stack");
		common.ShowPage(url);
	}

	public void StartRecordMode()
	{
		// Children are looked up by name, so renaming RecFinishButton or LogButton in the prefab
		// breaks these toggles.
		buttonsGo.transform.Find("RecFinishButton").gameObject.SetActive(true);
		buttonsGo.transform.Find("LogButton").gameObject.SetActive(false);
	}

	public void FinishRecordMode()
	{
		buttonsGo.transform.Find("LogButton").gameObject.SetActive(true);
		buttonsGo.transform.Find("RecFinishButton").gameObject.SetActive(false);
	}

	void LobiRecStopButton()
	{
		// Confirming ends the recording, while declining only writes a debug log.
		SingletonAppMonoBehaviour<Common>.instance.modal.ShowYesNoModal(
			Localization.instance.Get("COMMON_TITLE_CONFIRM"),
			Localization.instance.Get("LOBI_CONFIRM_FINISH_REC"),
			() => {
				SingletonAppMonoBehaviour<Common>.instance.LobiFinishRec();
			},
			() => {
				Debug.Log("Noop");
			}
		);
	}
}
