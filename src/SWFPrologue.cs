/*
 * Plays a prologue SWF as two movie clips, a root background clip and a text clip, and pauses the
 * text at fixed frames until the player taps. Play loads the asset bundle in a coroutine; on a
 * request error it shows a download error modal whose callback returns to the top, otherwise
 * PlayCore builds the clips. At each pause, a frame script stops the text and sets onClick to a
 * one-shot handler that resumes from a later frame. Update shows touchGo while a handler is
 * pending, and isEnd turns true once the closing whiteout finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using pumpkin.swf;
using pumpkin.events;
using pumpkin.display;
using pumpkin.geom;

public class SWFPrologue : SWFBase
{

	/// <summary>
	/// Reset to false by PlayCore and set true only at frame 25 of the whiteout clip, so callers
	/// can poll it to detect the end.
	/// </summary>
	public	bool					isEnd;
	public	GameObject						touchGo;

	/// <summary>
	/// Keeps touchGo's active state in step with whether a tap handler is pending, calling
	/// SetActive only when the two differ.
	/// </summary>
	void Update()
	{
		if (touchGo.activeInHierarchy) {
			if (onClick == null) {
				touchGo.SetActive(false);
			}
		}
		else {
			if (onClick != null) {
				touchGo.SetActive(true);
			}
		}
	}

	///------------------------------------------------------------------------------------------------
	/// <summary>
	/// SWFプレイ開始
	/// </summary>
	public void Play()
	{
		// Started by name, so StopCoroutine("PlayCoroutine") can stop it.
		StartCoroutine("PlayCoroutine");
	}

	private IEnumerator PlayCoroutine()
	{
		var swfName		= "prologue.swf";
		yield return StartCoroutine(LoadAssetBundle(swfName));
		
		// 通信エラーハンドリング.
		if (SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestError("swf/" + swfName)) {
			// On this path PlayCore never runs, so no clips are created.
			SingletonAppMonoBehaviour<Common>.instance.modal.AssetDownloadErrorModal(() => {
				SingletonAppMonoBehaviour<Common>.instance.InitAndGotoTop();
				return;
			});
		}
		else {
			PlayCore();
		}
	}

	/// <summary>
	/// Kept in a field so that frame scripts and tap handlers added later can reach the text clip.
	/// </summary>
	MovieClip textMc;

	public void PlayCore()
	{
		isEnd = false;

		try {
			root						= new MovieClip("Resources/prologue.swf:root");
			root.looping				= false;

			textMc						= new MovieClip("Resources/prologue.swf:text_mc");
			textMc.looping				= false;
		}
		catch (System.Exception ex) {
			Debug.Log("Exception : \n" + ex.Message + ":\n" + ex.ToString());
		}

		// Each frame script first replaces itself with a no-op, so it runs once even if a later
		// gotoAndPlay passes that frame again. Root holds at 315 until a tap moves it on.
		root.addFrameScript(315, (CEvent e) => {
			root.addFrameScript(315, (CEvent _e) => { return; });
			root.stop();
		});

		// Each pause follows this shape: the text stops at frame 20, and a tap clears onClick
		// before jumping to 95, so a second tap does nothing. Play then runs on to the next pause
		// at 125.
		textMc.addFrameScript(20, (CEvent e) => {
			textMc.addFrameScript(20, (CEvent _e) => { return; });
			textMc.stop();

			onClick = () => {
				onClick = null;
				textMc.gotoAndPlay(95);
			};
		});

		textMc.addFrameScript(125, (CEvent e) => {
			textMc.addFrameScript(125, (CEvent _e) => { return; });
			textMc.stop();

			onClick = () => {
				onClick = null;
				textMc.gotoAndPlay(200);
			};
		});

		textMc.addFrameScript(230, (CEvent e) => {
			textMc.addFrameScript(230, (CEvent _e) => { return; });
			textMc.stop();

			// Root moves on only at the pauses at 230, 545 and 755. Here text resumes at 305,
			// reaches 316, and sends root to 316, where it plays until stopping at 620.
			onClick = () => {
				onClick = null;
				textMc.gotoAndPlay(305);

				textMc.addFrameScript(316, (CEvent _e) => {
					textMc.addFrameScript(316, (CEvent __e) => { return; });
					root.gotoAndPlay(316);

					root.addFrameScript(620, (CEvent __e) => {
						root.addFrameScript(620, (CEvent ___e) => { return; });
						root.stop();
					});
				});
			};
		});

		textMc.addFrameScript(335, (CEvent e) => {
			textMc.addFrameScript(335, (CEvent _e) => { return; });
			textMc.stop();

			onClick = () => {
				onClick = null;
				textMc.gotoAndPlay(410);
			};
		});

		textMc.addFrameScript(440, (CEvent e) => {
			textMc.addFrameScript(440, (CEvent _e) => { return; });
			textMc.stop();

			onClick = () => {
				onClick = null;
				textMc.gotoAndPlay(515);
			};
		});

		textMc.addFrameScript(545, (CEvent e) => {
			textMc.addFrameScript(545, (CEvent _e) => { return; });
			textMc.stop();

			onClick = () => {
				onClick = null;
				textMc.gotoAndPlay(620);

				textMc.addFrameScript(631, (CEvent _e) => {
					textMc.addFrameScript(631, (CEvent __e) => { return; });
					root.gotoAndPlay(645);

					root.addFrameScript(830, (CEvent __e) => {
						root.addFrameScript(830, (CEvent ___e) => { return; });
						root.stop();
					});
				});
			};
		});

		textMc.addFrameScript(650, (CEvent e) => {
			textMc.addFrameScript(650, (CEvent _e) => { return; });
			textMc.stop();

			onClick = () => {
				onClick = null;
				textMc.gotoAndPlay(725);
			};
		});

		textMc.addFrameScript(755, (CEvent e) => {
			textMc.addFrameScript(755, (CEvent _e) => { return; });
			textMc.stop();

			onClick = () => {
				onClick = null;
				textMc.gotoAndPlay(830);

				textMc.addFrameScript(841, (CEvent _e) => {
					textMc.addFrameScript(841, (CEvent __e) => { return; });
					root.gotoAndPlay(841);

					root.addFrameScript(1120, (CEvent __e) => {
						root.addFrameScript(1120, (CEvent ___e) => { return; });
						root.stop();
					});
				});
			};
		});

		textMc.addFrameScript(860, (CEvent e) => {
			textMc.addFrameScript(860, (CEvent _e) => { return; });
			textMc.stop();

			onClick = () => {
				onClick = null;
				textMc.gotoAndPlay(935);
			};
		});

		textMc.addFrameScript(965, (CEvent e) => {
			textMc.addFrameScript(965, (CEvent _e) => { return; });
			textMc.stop();

			onClick = () => {
				onClick = null;
				textMc.gotoAndPlay(1040);
			};
		});

		textMc.addFrameScript(1070, (CEvent e) => {
			textMc.addFrameScript(1070, (CEvent _e) => { return; });
			textMc.stop();

			// The last tap adds the whiteout clip to the stage after root and text, so it draws
			// above them. No new handler is set, so Update hides touchGo.
			onClick = () => {
				onClick = null;

				var whiteout				= new MovieClip("Resources/prologue.swf:whiteout");
				whiteout.looping			= false;

				(canvas.stage as DisplayObjectContainer).addChild(whiteout);
				whiteout.addFrameScript(25, (CEvent __e) => {
					whiteout.addFrameScript(25, (CEvent ___e) => { return; });
					isEnd	= true;
				});
			};
		});
 
		(canvas.stage as DisplayObjectContainer).addChild(root);
		(canvas.stage as DisplayObjectContainer).addChild(textMc);
	}
}
