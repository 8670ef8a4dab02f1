/*
 * Plays a prologue with its background music and reports when it ends. OnPrepare polls every 0.1
 * seconds until the music bundle has loaded, OnShow starts the music and the prologue, and
 * WaitForEnd polls isEnd and then fires the OnFinish callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IntroduceText : PageBase
{
	public SWFPrologue swfPrologue;

	public override IEnumerator OnPrepare()
	{
		var _name = "sound/B-2";
		SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName(_name);

		for (;;)
		{
			if (SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone(_name)) break;

			yield return new WaitForSeconds(0.1f);
		}
		yield break;
	}

	public override IEnumerator OnShow()
	{
		common.audioManager.PlayBGM("sound/B-2", true, 1f, 0f, 1f);

		swfPrologue.Play();
		StartCoroutine(WaitForEnd());

		yield break;
	}

	private IEnumerator WaitForEnd()
	{
		for (;;)
		{
			if (swfPrologue.isEnd) break;
			yield return new WaitForSeconds(0.1f);
		}

		ExecCallback("OnFinish", null);
	}
}
