/*
 * A popup that zooms in and out over an overlay and ties three checkboxes to the shared message
 * settings. On the first show only, each checkbox takes its current setting and is given a
 * callback name, and the toggle methods then write changes straight back to those settings.
 */
using UnityEngine;

public class MessageSettingPopup : PagePartsBase
{
	public GameObject overlayGo;
	public UICheckbox showCommunityButton;
	public UICheckbox showGuildButton;
	public UICheckbox notifySeButton;

	/// <summary>
	/// Cleared on the first show, so later shows skip setup and keep the checkboxes' own state.
	/// </summary>
	private bool isFirst = true;

	private MessageParts message
	{
		get
		{
			return page.common.message;
		}
	}

	public void Show()
	{
		page.common.TweenZoomIn(gameObject, overlayGo, null);
		OnShow();
	}

	public void Hide()
	{
		page.common.TweenZoomOut(gameObject, overlayGo, null);
	}

	private void OnShow()
	{
        if (!this.isFirst)
        {
            return;
        }
        this.isFirst = false;
        this.showCommunityButton.isChecked = this.message.showCommunityBalloonMessages;
        // Each string names one of the toggle methods below, so renaming a method means changing
        // its string here too.
        this.showCommunityButton.functionName = "ShowCommunityToggle";
        this.showGuildButton.isChecked = this.message.showGuildBalloonMessages;
        this.showGuildButton.functionName = "GuildCommunityToggle";
        this.notifySeButton.isChecked = this.message.notifySe;
        this.notifySeButton.functionName = "NotifySeToggle";
    }

    /// <summary>
    /// Each toggle writes its value straight to the shared message settings, with no separate save
    /// step.
    /// </summary>
    public void ShowCommunityToggle(bool isChecked)
    {
        this.message.showCommunityBalloonMessages = isChecked;
    }

    public void GuildCommunityToggle(bool isChecked)
    {
        this.message.showGuildBalloonMessages = isChecked;
    }

    public void NotifySeToggle(bool isChecked)
    {
        this.message.notifySe = isChecked;
    }
}
