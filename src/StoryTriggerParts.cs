/*
 * Plays a story viewer either automatically when the page shows or on demand through ManualShow.
 * For automatic play, OnPrepare creates and prepares the viewer and OnShow shows it, both gated by
 * GetShouldShow. That check skips reloads, auto-play that is switched off, and stories already
 * recorded in PlayerPrefs under once_show_key.
 */
using System.Collections;
using UnityEngine;

public class StoryTriggerParts : PagePartsBase {
	public bool shouldShow = false;
	public bool prepared = false;
	public StoryViewer storyViewer = null;

	public override void OnInitOption(){
		DestroyStoryViewer();
	}
	public void DestroyStoryViewer() {
		// The viewer's own destroyed flag keeps this from destroying an object that is already
		// gone, and the field is cleared so the next prepare creates a new viewer.
		if (storyViewer != null && !storyViewer.hasBeenDestroyed) {
			Object.Destroy(storyViewer.gameObject);
			storyViewer = null;
		}
	}

	public void ManualShow(){
		StartCoroutine("ManualShowCoroutine");
	}
	
	private IEnumerator ManualShowCoroutine(){
		// The viewer's parent is the "parent" path under the page, otherwise the "common_parent"
		// path under common, otherwise the HUD0 child of common.
		if(option.has("parent")){
			Transform _parent = page.transform.Find(option.s("parent", string.Empty));
			storyViewer = common.CreateStoryViewer( _parent, false );
		}else if(option.has("common_parent")){
			Transform _parent = common.transform.Find(option.s("common_parent", string.Empty));
			storyViewer = common.CreateStoryViewer( _parent, false );
		}else{
			storyViewer = common.CreateStoryViewer( common.transform.Find("HUD0"), false );
		}

		storyViewer.closeButtonGo.SetActive(true);

		yield return StartCoroutine( storyViewer.PrepareByOption( option, true ) );
		yield return StartCoroutine( storyViewer.WaitForPrepared() );
		
		storyViewer.ShowByManual();
	}	


	public override IEnumerator OnPrepare() { 
		if ( GetShouldShow() == false ) { yield break; }

		if(option.has("parent")){
			Transform _parent = page.transform.Find(option.s("parent", string.Empty));
			storyViewer = common.CreateStoryViewer( _parent, false );
		}else{
			storyViewer = common.CreateStoryViewer( null, false );
		}
		
		yield return StartCoroutine( storyViewer.PrepareByOption( option, false ) );
		// Stops here if this part was destroyed while the viewer was being prepared.
		if (hasBeenDestroyed) { yield break; }

		yield return StartCoroutine( storyViewer.WaitForPrepared() );
	}

	public override IEnumerator OnShow() {
		if (hasBeenDestroyed) { yield break; }
		// storyViewer exists at this point only if OnPrepare ran while GetShouldShow was true.
		if ( GetShouldShow() == false ) { yield break; }
		
		storyViewer.ShowByManual();
	}
	
	private bool GetShouldShow(){
		// リロード時は再生しない
		if (page.pageMessage.data.ContainsKey("mode") == true && 
		    page.pageMessage.data["mode"] != "index") {
			return false;
		}

		// 自動再生オフは再生しない
		if (option.b("firsttime_auto_play",true) == false ) {
			return false;
		}
		
		// キーがセットされていて、端末に記録済みのものは再生しない。
		string once_show_key = option.s("once_show_key", string.Empty);
		if (once_show_key != string.Empty) {
			shouldShow = ! PlayerPrefs.HasKey(once_show_key);
		}else{
			shouldShow = true;
		}

		return shouldShow;
	}
}
