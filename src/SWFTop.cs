/*
 * Plays the title-screen animation. On the first instance, StartCore runs at once and the SWF is
 * then registered; later instances load the SWF first. The clip is built stopped, Play waits for
 * it and starts it, and a frame-16 script stops it and arms a tap that calls Finish. A separate
 * looping start-button clip is shown, hidden or frozen on request.
 */
using System.Collections;
using pumpkin.display;

public class SWFTop : SWFBase {
	private bool isLoaded;
	private MovieClip gameStart;
	private MovieClip gameStartBase;

	/// <summary>
	/// Static, so it stays false for every instance after the first.
	/// </summary>
	private static bool firstTime = true;

	void Start() {
		isLoaded = false;
		if (firstTime) {
			StartCore ();
			RegistSwf ("uniSWF/SWF/top2.swf");
			firstTime = false;
		} else {
			LoadMovieClips (new string[]{
				"uniSWF/SWF/top2.swf"
			}, () => {
				StartCore ();
			});
		}
	}


	void StartCore() {
		// アニメーションを作成する
		root = new MovieClip ("uniSWF/SWF/top2.swf:root");
		root.looping = false;
		root.stop ();
		// The first child clip is also made non-looping, so it does not repeat inside the stopped
		// root.
		root.getChildAt<MovieClip> (0).looping = false;

		// ステージに描画リストに追加して表示する
		canvas.stage.addChild (root);

		gameStartBase = new MovieClip ();
		canvas.stage.addChild (gameStartBase);

		// 15Fに終了用スクリプトを設定する（ソフトによって指定は１から始まる）
		root.addFrameScript (16, (e) => {
			// Clears itself so the stop and tap setup happen only once.
			root.addFrameScript (16, (_e) => {
			});

			// SWFの最後のフレームで止めている処理を追加
			root.stop ();

			onClick = () => {
				onClick = null;
				Finish ();
			};
		});

		isLoaded = true;
	}

	public void Play() {
		StartCoroutine ("WaitAndPlay");
	}

	/// <summary>
	/// Polls every 0.1 seconds, so Play may be called before StartCore has built the clip.
	/// </summary>
	private IEnumerator WaitAndPlay() {
		while (true) {
			if (isLoaded) {
				break;
			}
			yield return new UnityEngine.WaitForSeconds(0.1f);
		}
		root.play ();
	}

	#region ボタン位置合わせ用
	public void ShowGameStart() {
		// ゲームスタートボタンのアニメーションを作成する
		gameStart = new MovieClip ("uniSWF/SWF/top2.swf:textMove_mc");
		gameStart.x = 440;
		gameStart.y = 520;
		gameStart.looping = true;

		// ステージに描画リストに追加して表示する
		if (canvas != null)
		{
			canvas.stage.addChild(gameStart);
		}
	}

	public void HideGameStart() {
		canvas.stage.removeChild (gameStart);
		gameStart = null;
	}

	public void ShowAndStop() {
		// Creates the clip if needed, then freezes it on its first frame.
		if (gameStart == null) {
			ShowGameStart ();
		}
		gameStart.setFrame (1);
		gameStart.stop ();
	}
	#endregion
}
