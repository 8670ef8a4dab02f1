/*
 * Static handlers for a settings popup. Each one writes a toggle or slider value into the matching
 * setting on UserInfo.Instance. Only the BGM toggle also acts immediately, by restarting or
 * stopping background music. The sound-effect toggle and the volume sliders only store their
 * values.
 */
using UnityEngine;

public class MenuSettingPopup : PagePartsBase
{
    /// <summary>
    /// The setting is stored before the audio call. Turning music on replays the most recent BGM
    /// name with true as the second argument, and turning it off stops the BGM.
    /// </summary>
    public static void BGMToggle(bool isChecked){
        UserInfo.Instance.BGMEnable = isChecked;

        if(isChecked)
        {
            // If no BGM has been played yet, only the setting changes.
            if(Common.instance.audioManager.recentBgmName != null)
            {
                Common.instance.audioManager.PlayBGM(Common.instance.audioManager.recentBgmName, true);
            }
        }
        else
        {
            Common.instance.audioManager.StopBGM();
        }
    }
    public static void SEToggle(bool isChecked){
        UserInfo.Instance.SoundEnable = isChecked;

    }
    /// <summary>
    /// The slider value is stored as given, with no clamping or conversion here.
    /// </summary>
    public static void BGMSlide(float val){
        UserInfo.Instance.BGMVolume = val;
    }
    public static void SoundSlide(float val){
        UserInfo.Instance.SoundVolume = val;
    }
    public static void DisplayRotateToggle(bool isChecked){
        UserInfo.Instance.DisplayRotateEnable = isChecked;
    }
    public static void TapEffectToggle(bool isChecked){
        UserInfo.Instance.TapEffect = isChecked;
    }
    public static void MessageFastToggle(bool isChecked){
        UserInfo.Instance.MessageFast = isChecked;
    }
    public static void FpsDownToggle(bool isChecked){
        UserInfo.Instance.FpsDown = isChecked;
    }
    public static void ScrollJumpEnable(bool isChecked){
        UserInfo.Instance.ScrollJumpEnable = isChecked;
    }
    public static void UnitHelpToggle(bool isChecked){
        UserInfo.Instance.QuestUnitHelpEnable = isChecked;
    }
    public static void UserHelpToggle(bool isChecked){
        UserInfo.Instance.QuestUserHelpEnable = isChecked;
    }
    public static void StoryHelpToggle(bool isChecked){
        UserInfo.Instance.StoryHelpEnable = isChecked;
    }
    public static void AutoDashQuestToggle(bool isChecked){
        UserInfo.Instance.AutoDashQuestEnable = isChecked;
    }
    public static void QuestEffectCutToggle(bool isChecked){
        UserInfo.Instance.QuestEffectCut = isChecked;
    }
    public static void ContinuityHelpCallToggle(bool isChecked){
        UserInfo.Instance.ContinuityHelpCall = isChecked;
    }
    public static void AutoDashBattleToggle(bool isChecked){
        UserInfo.Instance.AutoDashBattleEnable = isChecked;
    }
    public static void BattleAnimationSkipToggle(bool isChecked){
        UserInfo.Instance.BattleAnimationSkip = isChecked;
    }
    public static void ApNotificationToggle(bool isChecked){
        UserInfo.Instance.ApNotification = isChecked;
    }
    public static void BattleNotificationToggle(bool isChecked){
        UserInfo.Instance.BattleNotification = isChecked;
    }
}
