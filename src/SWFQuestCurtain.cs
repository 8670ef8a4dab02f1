using UnityEngine;
using System.Collections;

public class SWFQuestCurtain : SWFBase {
	private Script_SpriteStudio_PartsRoot ssRoot;
	private GameObject obj;

	public pumpkin.display.MovieClip watchMc;
	public pumpkin.display.MovieClip timeMc;

	public SWFBasic swfFeverStart;
	public int timeMcLastFrame = 0;
	/// <summary>
	/// Both flags are cleared by frame scripts or WaitAndTimeMcStop once the watch and clock
	/// animations finish, and CloseProcess waits for both to be false before it reports the curtain
	/// closed.
	/// </summary>
	public bool watchPlaying = false;
	public bool timePlaying = false;

	private int fromTimezoneId;
	private int toTimezoneId;

	public Quest quest;
	public bool animating = false;
	public pumpkin.display.MovieClip currentMc;

	private static pumpkin.swf.MovieClipPlayer.FrameCallback apl;
	private static pumpkin.swf.MovieClipPlayer.FrameCallback apm;

	/// <summary>
	/// Set by CloseProcess and cleared by OpenCore or Prepare's load callback; WaitForClose and
	/// WaitForOpen poll it.
	/// </summary>
	private bool closed = false;

	public GameObject blackGo;
	public GameObject protectGo;

	public System.Action onClose;
	public System.Action onOpen;
	public UIPanel touchLabelPanel;
	public bool loaded = false;
	public bool shouldFeverStart = false;

	/// <summary>
	/// Resets the flags for a new quest; loaded becomes true only inside the LoadMovieClips
	/// callback, so callers should check loaded rather than rely on this coroutine finishing.
	/// </summary>
	public IEnumerator Prepare (Quest _quest) {
		loaded = false;
		shouldFeverStart = false;

		quest = _quest;

		LoadMovieClips(new string[]{ "uniSWF/SWF/watch.swf"}, () => {
			closed = false;
			loaded = true;
			watchPlaying = true;
			timePlaying = true;
		});

		yield break;
	}

	private void ShowWatchMc () {
		watchPlaying = true;
		timePlaying = true;

		watchMc = new pumpkin.display.MovieClip("uniSWF/SWF/watch.swf:root");
		watchMc.looping = false;

		watchMc.x = -666.6666f + 98.6666f;
		watchMc.y = 0;

		// Each frame script replaces itself with an empty handler so the sound or stop runs only
		// once even if the frame is reached again.
		watchMc.addFrameScript(6, (pumpkin.events.CEvent e) => {
			watchMc.addFrameScript(6, (pumpkin.events.CEvent _e) => {
			});

			Common.instance.audioManager.PlaySE("sound/S-49",1,0f,1f);
		});

		// Frame 8 ends the watch intro; WaitAndCloseWatchMc later resumes from frame 9.
		watchMc.addFrameScript(8, (pumpkin.events.CEvent e) => {
			watchMc.addFrameScript(8, (pumpkin.events.CEvent _e) => {
			});

			watchMc.stop();

			watchPlaying = false;
		});

		canvas.stage.addChild(watchMc);

		timeMc = watchMc.getChildAt<pumpkin.display.MovieClip>(0);
		timeMc.looping = false;

		// The clock starts on the frame for the current timezone: 1 is frame 1, 2 is frame 30, 3
		// is frame 60.
		switch (fromTimezoneId) {
		case 1:
			timeMc.setFrame(1);
			timeMc.stop();
			break;

		case 2:
			timeMc.setFrame(30);
			timeMc.stop();
			break;

		case 3:
			timeMc.setFrame(60);
			timeMc.stop();
			break;
		}

		// The clock only runs forward. For example, from 1 to 3 it plays from frame 1 to 60,
		// ticking at 28 and 58, and sets shouldFeverStart so Open plays the fever intro first; an
		// equal or lower target, or one outside 2 and 3, leaves the hand still.
		if (fromTimezoneId < toTimezoneId) {
			int timeMcLastFrame = 0;
			switch (toTimezoneId) {
			case 2:
				timeMcLastFrame = 30;
				break;

			case 3:
				timeMcLastFrame = 60;
				shouldFeverStart = true;
				break;
			}

			// 1: 0  <== 1
			// 2: 30 <== 1
			// 3: 60 <== 1

			if (0 < timeMcLastFrame) {
				timeMc.addFrameScript(28, (pumpkin.events.CEvent e) => {
					timeMc.addFrameScript(28, (pumpkin.events.CEvent _e) => {
					});

					Common.instance.audioManager.PlaySE("sound/S-50",1,0f,1f);
				});

				timeMc.addFrameScript(58, (pumpkin.events.CEvent e) => {
					timeMc.addFrameScript(58, (pumpkin.events.CEvent _e) => {
					});

					Common.instance.audioManager.PlaySE("sound/S-50",1,0f,1f);
				});

				timeMc.addFrameScript(timeMcLastFrame, (pumpkin.events.CEvent e) => {
					timeMc.addFrameScript(timeMcLastFrame, (pumpkin.events.CEvent _e) => {
					});

					timeMc.stop();
					timePlaying = false;
				});

				timeMc.play();
			} else {
				// With no clock animation, timePlaying is cleared by the timed wait instead, so
				// CloseProcess can still finish.
				StartCoroutine("WaitAndTimeMcStop");
			}
		} else {
			StartCoroutine("WaitAndTimeMcStop");
		}
	}

	/// <summary>
	/// Waits for the watch intro to stop at frame 8, then holds the still clock for 0.8 seconds
	/// before releasing CloseProcess.
	/// </summary>
	private IEnumerator WaitAndTimeMcStop () {
		while (watchPlaying) {
			yield return new WaitForSeconds(0.1f);
		}

		yield return new WaitForSeconds(0.8f);

		timePlaying = false;
	}

	/// <summary>
	/// Clears the tick sounds at frames 28 and 58 so they cannot fire while the watch plays its
	/// closing frames from 9 onward.
	/// </summary>
	private IEnumerator WaitAndCloseWatchMc(float _sec = 0) {
		timeMc.addFrameScript(28, (pumpkin.events.CEvent _e) => {
		});

		timeMc.addFrameScript(58, (pumpkin.events.CEvent _e) => {
		});

		if (0.0f < _sec) {
			yield return new WaitForSeconds(_sec);
		}

		watchMc.gotoAndPlay(9);
		watchMc.play();
	}

	public IEnumerator Close (int _fromTimezoneId, int _toTimezoneId, bool _firstTime = false) {
		// A second call while a close or open is running is ignored; animating stays true until
		// CloseProcess or OpenCore clears it.
		if (animating) {
			yield break;
		}

		animating = true;
		gameObject.SetActive(true);

		fromTimezoneId = _fromTimezoneId;
		toTimezoneId = _toTimezoneId;

		// Guild and raid battles skip the clock advance by making both timezones equal.
		if (quest.isGuildBattle || quest.isRaidBattle) {
			fromTimezoneId = toTimezoneId;
		}

		protectGo.SetActive(true);

		// This branch creates ssRoot, which the other branch and OpenCore need, so the first call
		// must pass _firstTime. It starts neither the watch nor CloseProcess, so animating stays
		// set; WaitTipsAndClose finishes that work.
		if (_firstTime) {//最初だけはアニメせず開く
			var prefab = Resources.Load("SS/curtain/Prefab/curtain_open") as GameObject;
			this.obj = GameObject.Instantiate(prefab) as GameObject;
			this.obj.transform.parent = transform;
			this.obj.transform.localPosition = new Vector3(0, -160, 1 + Random.Range(0.001f, 0.002f));
			this.ssRoot = this.obj.GetComponentInChildren<Script_SpriteStudio_PartsRoot>();
			ssRoot.AnimationNo = ssRoot.AnimationGetIndexNo("open");
			ssRoot.PlayTimes = 1;
			// The pause is applied one frame after the animation is set, leaving the curtain shown
			// shut.
			yield return 0;
			ssRoot.AnimationPause(true);
			blackGo.SetActive(true);
		} else {
			ssRoot.AnimationNo = ssRoot.AnimationGetIndexNo("close");
			ssRoot.PlayTimes = 1;
			yield return 0;
			ssRoot.AnimationPlay();
			// The black cover and CloseProcess start only when the close animation ends, while the
			// watch plays at the same time.
			ssRoot.FunctionPlayEnd = ((__sprite) => {
				blackGo.SetActive(true);
				StartCoroutine(CloseProcess(true));
				return true;
			});
			ShowWatchMc();
		}
	}

	public IEnumerator WaitTipsAndClose() {
		Common.instance.TouchEnable();
		yield return StartCoroutine(Common.instance.loading.WaitForTips());
		ShowWatchMc();
		StartCoroutine(CloseProcess(true));
	}

	private IEnumerator CloseProcess (bool _autoOpen) {
		// Polls every 0.05 seconds until both the watch and clock animations have finished.
		while (watchPlaying || timePlaying) {
			yield return new WaitForSeconds(0.05f);
		}

		if (onClose != null) {
			onClose();
		}

		closed = true;
		animating = false;

		if (_autoOpen) {
			Open();
		} else {
			Common.instance.ShowTap();

			if (Common.instance.IsTutorial()) {
				quest.protectGo.SetActive(false);
			}

			// Without auto open, the curtain stays shut until the next tap, which calls Open.
			this.onClick = () => {
				Open();
			};
		}
	}

	public void Open () {
		if (animating) {
			return;
		}

		animating = true;

		if (Common.instance.IsTutorial()) {
			quest.protectGo.SetActive(true);
		}

		blackGo.SetActive(false);
		Common.instance.HideTap();

		StartCoroutine(WaitAndCloseWatchMc());

		// The fever intro covers the opening: the curtain opens at its frame 31 and the SWF is
		// destroyed at 36. The flag is cleared so it plays once per Prepare or Close.
		if (shouldFeverStart) {
			swfFeverStart = Common.instance.ShowSWF(transform, "uniSWF/SWF/feverStart.swf", "root", 37);
			Common.instance.audioManager.PlaySE("sound/J-6",1,0f,1f);

			swfFeverStart.AddFrameScript(31, () => {
				OpenCore();
			});

			swfFeverStart.AddFrameScript(36, () => {
				swfFeverStart.DestroyByManual();
			});

			shouldFeverStart = false;
			return;
		} else {
			OpenCore();
		}
	}

	private void OpenCore () {
		Common.instance.audioManager.PlaySE("sound/S-51",1,0f,1f);
		ssRoot.AnimationNo = ssRoot.AnimationGetIndexNo("open");
		ssRoot.PlayTimes = 1;
		ssRoot.AnimationPlay();
		// When the open animation ends, input is released, closed is cleared so WaitForOpen
		// returns, and the curtain object is hidden until the next Close.
		ssRoot.FunctionPlayEnd = ((__sprite) => {
			protectGo.SetActive(false);
			animating = false;

			if (onOpen != null) {
				onOpen();
			}

			closed = false;

			gameObject.SetActive(false);
			return true;
		});
	}

	public IEnumerator WaitForClose() {
		while (!closed) {
			yield return new WaitForSeconds(0.1f);
		}
	}

	public IEnumerator WaitForOpen() {
		while (closed) {
			yield return new WaitForSeconds(0.1f);
		}
	}
}
