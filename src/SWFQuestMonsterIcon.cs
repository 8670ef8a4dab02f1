/*
 * Shows one of three monster-size icon animations and removes itself after a timeout. Start loads
 * the shared SWF, then positions the object according to type and calls the matching Show method.
 * That method builds the clip and adds it to the stage; on a set frame the Big clips stop, and
 * Surprised sets isEnd instead. Update counts elapsed time and destroys the object once
 * autoDestroySec has passed, whether or not the clip has finished.
 */
using pumpkin.display;
using pumpkin.events;
using UnityEngine;
using pumpkin.swf;

public class SWFQuestMonsterIcon : SWFBase {
	public float currentSec;
	public bool isEnd;
	public float autoDestroySec = 5.0f;
	public Type type = Type.Surprised;

	//------------------------------------------------------------------

	void OnDestroy() {
		isEnd = true;
	}

	/// <summary>
	/// Static, so the SWF that Start loads can be released without an instance.
	/// </summary>
	static void UnLoadMovieClip() {
		UnLoadMovieClipCore ("uniSWF/SWF/questMonsterSizeIcon.swf");
	}

	// Use this for initialization
	void Start () {
		isEnd = false;
		LoadMovieClips(new string[] {
			"uniSWF/SWF/questMonsterSizeIcon.swf",
		}, () => {
			switch (type) {
			case Type.TooBig:
				transform.localPosition = new Vector3(0, 35, -1);
				ShowTooBig ();
				break;
			case Type.Big:
				transform.localPosition = new Vector3(0, 35, -1);
				ShowBig();
				break;
			case Type.Surprised:
				transform.localPosition = new Vector3(-45, 60, -1);
				ShowSurprised();
				break;
			}
		});
		// Runs immediately, before the load callback positions the object.
		transform.localScale = Vector3.one;
	}

	protected virtual void Update() {
		currentSec += Time.deltaTime;
		// With the default of 5, the object is destroyed on the first frame at which accumulated
		// time reaches 5 seconds.
		if (autoDestroySec <= currentSec) {
			Destroy(gameObject);
		}
	}

	public void ShowTooBig() {
		// アニメーションを作成する
		root = new pumpkin.display.MovieClip("uniSWF/SWF/questMonsterSizeIcon.swf:too_big_mc");
		root.setFrame(1);
		root.looping = false;

		// ステージに描画リストに追加して表示する
		canvas.stage.addChild(root);

		// 終了用スクリプトを設定する（ソフトによって指定は１から始まる）
		root.addFrameScript(18, (e) => {
			// Runs once; replacing the script and stopping holds the clip on this frame.
			root.addFrameScript(18, (_e) => {});
			root.stop();
		});
	}

	public void ShowBig() {
		// アニメーションを作成する
		root = new pumpkin.display.MovieClip("uniSWF/SWF/questMonsterSizeIcon.swf:big_mc");
		root.setFrame(1);
		root.looping = false;

		// ステージに描画リストに追加して表示する
		canvas.stage.addChild(root);

		// 終了用スクリプトを設定する（ソフトによって指定は１から始まる）
		root.addFrameScript(18, (e) => {
			root.addFrameScript(18, (_e) => {});
			root.stop();
		});
	}

	public void ShowSurprised() {
		// アニメーションを作成する
		root = new pumpkin.display.MovieClip("uniSWF/SWF/questMonsterSizeIcon.swf:surprise_mc");
		root.setFrame(1);
		root.looping = false;

		// ステージに描画リストに追加して表示する
		canvas.stage.addChild(root);

		// 15Fに終了用スクリプトを設定する（ソフトによって指定は１から始まる）
		root.addFrameScript(15, (e) => {
			// Unlike the other two, this clip is not stopped here; only isEnd is set.
			root.addFrameScript(15, (_e) => {});
			isEnd = true;
		});
	}

	public enum Type {
		TooBig,
		Big,
		Surprised,
	}
}
