/*
 * After initialization, passes the message's swfName and linkage to the first SWFParts among the
 * page's parts; when autoClose is "true", finishing it closes the page and goes back.
 */
using System.Collections.Generic;
using System.Collections;
using Ionic.Zlib;
using UnityEngine;

public class AssetSwfPage : PageBase
{
	public override IEnumerator OnInit()
	{
		SetCallback("AfterInitialized", (_page) => {
			foreach (PagePartsBase child in pagePartsList) {
				if (child is SWFParts) {
					SWFParts swfParts	= (SWFParts)child;
					swfParts.swfName	= pageMessage.data["swfName"];
					swfParts.linkage	= pageMessage.data["linkage"];
					if (pageMessage.data["autoClose"] == "true") {
						swfParts.onFinish = () => {
							Common.instance.CurrentPageCloseAndBack();
						};
					}
					break;
				}
			}
		});

		yield break;
	}

}
