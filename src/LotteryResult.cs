/*
 * Holds the page's preparation until temp_lottery_result is cached and the gacha animation built
 * from it reports that it has started playing, checking both every 0.05 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LotteryResult : PageBase
{
	public override IEnumerator OnPrepare ()
	{
		while (!common.cache.Has("temp_lottery_result"))
        {
        	yield return new WaitForSeconds(0.05f);
        }

		var anim = GachaAnimation.Create(common.cache.Get("temp_lottery_result").docList);
		bool playing = false;
		anim.onPlay = () => {
			playing = true;
		};
		while (!playing)
		{
			yield return new WaitForSeconds(0.05f);
		}
	}
}
