/*
 * Drives a UILabel countdown toward a server-time deadline. SetTime stores the target and starts a
 * coroutine that, every 0.3 seconds, recomputes the remaining time from Common.GetServerTime,
 * reports it to the optional callback and rewrites the text. When the remainder reaches zero or
 * below, the loop ends and the label shows afterFinishString.
 */
using System.Collections;
using UnityEngine;
using System;

public class CountDownLabel : MonoBehaviour
{
    public UILabel label;
    public long until;
    public string afterFinishString;
    public string type;
    public Action<long> callback_;
    public Action<long> callback
    {
        get
        {
            return callback_;
        }
        set
        {
            callback_ = value;
        }
    }

    public void SetTime(long _until, string _afterFinishString = "", string _type = "")
    {
        label = this.GetComponent<UILabel>();
        until = _until;
        afterFinishString = _afterFinishString;
        type = _type;
        StartCoroutine("UpdateLabel");
    }

    private IEnumerator UpdateLabel()
    {
        while (true)
        {
            // The callback receives every computed difference, including the first non-positive
            // one, before the loop breaks.
            var _diff = until - Common.GetServerTime();
            if (callback != null)
            {
                callback(_diff);
            }
            if (0 < _diff)
            {
                if (type == "24hours")
                {
                    // Treating the difference as seconds, 93784 gives 1 day and the day format,
                    // while 3725 gives 0 days and "01:02:05" from the clock branch.
                    long _days = _diff / 86400;
                    if (1 <= _days)
                    {
                        label.text = string.Format(Localization.instance.Get("C_COUNTDOWN_REST_TIME"), _days)+Localization.instance.Get("C_DATE_UNIT");
                    }
                    else
                    {
                        long _hours = _diff / 3600;
                        long _minutes = (_diff % 3600) / 60;
                        long _seconds = _diff % 60;
                        label.text = string.Format(Localization.instance.Get("C_CLOCK_FORMAT"), _hours.ToString("D2"), _minutes.ToString("D2"), _seconds.ToString("D2"));
                    }
                }
                else
                {
                    var _niceDiff = Common.NiceTime(_diff, string.Empty);
                    label.text = string.Format(Localization.instance.Get("C_COUNTDOWN_REST_TIME"), _niceDiff);
                }
            }
            else break;
            yield return new WaitForSeconds(0.3f);
        }
        label.text = afterFinishString;
    }
}
