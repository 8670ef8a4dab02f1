/*
 * Refreshes a UILabel once a second from the gap between server time and a stored timestamp,
 * either as remaining seconds counting down or as elapsed time formatted by Common.NiceTime.
 */
using UnityEngine;
using System.Collections;
using System;

public class NiceTimeForUILabel : MonoBehaviour {
	public int time;
    public UILabel label;
    /// <summary>
    /// 残り時間表示を行うか
    /// 初期値 = false(既に来た時間をラベル表示する)
    /// </summary>
    public bool countdown;
    /// <summary>
    /// 時間表示の前文字
    /// </summary>
    public string prefix;
    /// <summary>
    /// 時間表示の後文字
    /// </summary>
    public string suffix;
    /// <summary>
    /// カウントダウンが終了したときのコールバック
    /// </summary>
    public Action onCountdownFinished;

    void Start()
    {
        StartCoroutine("WatchForNice");
    }

    IEnumerator WatchForNice()
    {
        while (true)
        {
            // Nothing is drawn while the label is missing or time is 0, but the loop keeps
            // polling.
            if (label != null && time != 0)
            {
    			// A negative diff means time is still ahead. For example, time 1000 at server time
    			// 970 gives -30, so the label shows prefix + "30" + suffix. Once diff reaches 0,
    			// the callback runs once and the coroutine ends, leaving the last text.
    			int _diff = (int)Common.GetServerTime() - this.time;
                if (countdown)
                {
                    if (_diff < 0)
                    {
                        label.text = (this.prefix + System.Math.Abs(_diff) + this.suffix);
                    }
                    else
                    {
                        if (onCountdownFinished != null)
                        {
                            onCountdownFinished();
                        }
                        yield break;
                    }
    			}
                else
                {
                    label.text = this.prefix + Common.NiceTime(_diff) + this.suffix;
                }
            }
            yield return new WaitForSeconds(1f);
        }
    }
}
