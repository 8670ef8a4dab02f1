/*
 * Calls ShowTwincle with 2 on start and StopTwincle on destroy.
 */
using UnityEngine;
using pumpkin.display;
public class SWFFullscreenTwincle : SWFBase
{
	void Start()
	{
		ShowTwincle( 2 );
	}
	void OnDestroy()
	{
		StopTwincle();
	}
}
