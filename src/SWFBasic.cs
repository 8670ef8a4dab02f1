/*
 * Plays uniSWF movie clips. SWFBasic loads a named SWF, places one linked clip on the stage and
 * runs one-shot frame callbacks, and a non-looping clip tears itself down at lastFrame.
 * SWFBattleHelp and SWFBattlePray each play a fixed SWF with a sound, show a message between
 * frames 4 and 41 and destroy themselves at frame 44. A static isShowed flag lets only one
 * instance of each play at a time until it is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.events;
using pumpkin.data;

public class SWFBasic : SWFBase
{
	// =================================================================================
	// data member
	// =================================================================================

	public string swfName = null;
	public string linkName = null;
	public int lastFrame = 0;
	public bool isEnd = false;
	public bool looping = false;

	/// <summary>
	/// Frame-to-callback map applied only in PlayCore, so AddFrameScript must be called before the
	/// SWF finishes loading.
	/// </summary>
	public Dictionary<int, System.Action> callbacks = new Dictionary<int, System.Action>();

	// =================================================================================
	// function
	// =================================================================================

	public void Play(string _swfName, string _linkName, int _lastFrame, bool _looping = false)
	{
		swfName = _swfName;
		linkName = _linkName;
		lastFrame = _lastFrame;
		looping = _looping;

		LoadMovieClips(new string[]{swfName}, delegate () {
			PlayCore();
		});
	}
	
	public void SetFPS(int _fps)
	{
		canvas.fps = _fps;
	}
	
	public void PlayCore()
	{
		// The clip is addressed as "swfName:linkName".
		root = new MovieClip(swfName + ":" + linkName);
		root.looping = looping;
		canvas.stage.addChild(root);

		if (!looping)
		{
			// MEMO: lastFrameまで来たら終了処理
			root.addFrameScript(lastFrame, delegate (CEvent e)
			{
				// Replacing the handler with an empty one makes this end step run only once.
				root.addFrameScript(lastFrame, delegate (CEvent _e) { });
				canvas.stage.removeChild(root);
				if (destroiable)
				{
					Object.Destroy(gameObject);
				}
				isEnd = true;
			});
		}

		foreach (var item in callbacks)
		{
			// Copying the key and value into locals gives each closure its own frame and callback.
			var frame = item.Key;
			var callback = item.Value;
			root.addFrameScript(frame, delegate (CEvent e)
			{
				root.addFrameScript(frame, delegate (CEvent _e) { });
				callback();
			});
		}
	}

	public void AddFrameScript(int _frame, System.Action _callback)
	{
		// Dictionary.Add throws if the same frame is registered twice.
		callbacks.Add(_frame, _callback);
	}
}

public class SWFBattleHelp : SWFBase
{
	// =================================================================================
	// data member
	// =================================================================================
	
	public UILabel label = null;
	string message = null;
	
	static bool isShowed = false;
	
	
	// =================================================================================
	// function
	// =================================================================================

	public static bool IsShowed()
	{
		return isShowed;
	}
	
	/// <summary>
	/// Hides the base OnDestroy, calls it, then clears isShowed so a new animation may play.
	/// </summary>
	protected new void OnDestroy()
	{
		base.OnDestroy();
		isShowed = false;
	}

	public void ShowAnimation(string _message)
	{
		if (isShowed)
		{
			return;
		}
		isShowed = true;
		
		message = _message;
		
		LoadMovieClips(new string[]{ "uniSWF/SWF/battleHelpFs2.swf" }, delegate () {
			// Loading is asynchronous, so the object may already be destroyed when the callback
			// fires.
			if (hasBeenDestroyed)
			{
				return;
			}
			StartCoroutine("WaitAndPlay");	
		});
	}
	
	IEnumerator WaitAndPlay()
	{
		root = new MovieClip("uniSWF/SWF/battleHelpFs2.swf:root");
		root.setFrame(1);
		canvas.stage.addChild(root);
		root.play();
		root.looping = false;

		root.addFrameScript(4, delegate (CEvent e)
		{
			label.text = message;
		});

		root.addFrameScript(41, delegate (CEvent e)
		{
			label.text = string.Empty;
		});		
		
		// Destroying the object runs OnDestroy, which clears isShowed.
		root.addFrameScript(44, delegate (CEvent e)
		{
			canvas.stage.removeChild(root);
			Object.Destroy(gameObject);
		});

		Common.instance.audioManager.PlaySE("sound/S-48");
		
		yield break;
	}	
}

public class SWFBattlePray : SWFBase
{
	// =================================================================================
	// data member
	// =================================================================================
	
	public UILabel label = null;
	string message = null;
	
	static bool isShowed = false;
	
	
	// =================================================================================
	// function
	// =================================================================================

	public static bool IsShowed()
	{
		return isShowed;
	}
	
	/// <summary>
	/// Same as SWFBattleHelp: calls the base handler, then clears this class's own static flag.
	/// </summary>
	protected new void OnDestroy()
	{
		base.OnDestroy();
		isShowed = false;
	}

	public void ShowAnimation(string _message)
	{
		if (isShowed)
		{
			return;
		}
		isShowed = true;
		
		message = _message;
		
		// This class keeps its own static isShowed, so it does not block SWFBattleHelp.
		LoadMovieClips(new string[]{ "uniSWF/SWF/battlePray.swf" }, delegate () {
			if (hasBeenDestroyed)
			{
				return;
			}
			StartCoroutine("WaitAndPlay");	
		});
	}
	
	IEnumerator WaitAndPlay()
	{
		root = new MovieClip("uniSWF/SWF/battlePray.swf:root");
		root.setFrame(1);
		canvas.stage.addChild(root);
		root.play();
		root.looping = false;

		root.addFrameScript(4, delegate (CEvent e)
		{
			label.text = message;
		});

		root.addFrameScript(41, delegate (CEvent e)
		{
			label.text = string.Empty;
		});		
		
		// Frame 44 removes the clip and destroys the object, which runs OnDestroy and frees the
		// flag.
		root.addFrameScript(44, delegate (CEvent e)
		{
			canvas.stage.removeChild(root);
			Object.Destroy(gameObject);
		});

		Common.instance.audioManager.PlaySE("sound/S-41");
		
		yield break;
	}	
}
