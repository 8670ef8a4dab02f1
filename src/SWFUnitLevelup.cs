/*
 * Plays a unit level-up animation with the unit's own large artwork swapped in. ShowAnimation
 * starts the texture load and the SWF load side by side, and each sets its own flag when done.
 * WaitAndPlay waits for both flags, builds the clip, redraws its first sprite with the texture,
 * turns off looping in nested clips, plays a sound and starts the clip. At frame 19 the clip stops
 * and the object is destroyed and finished.
 */
using pumpkin.display;
using pumpkin.events;
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.swf;
using UnityEngine;

public class SWFUnitLevelup : SWFBase {

	public bool swfLoaded;
	public bool imageLoaded;
	public string unitId;
	public Action onStop;
	/// <summary>
	/// Keyed by asset name and never cleared. Dictionary.Add throws on a repeated name, so each
	/// name is expected to be loaded only once per object.
	/// </summary>
	public Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

	public void ShowAnimation(string _unitId) {
		swfLoaded = false;
		imageLoaded = false;
		unitId = _unitId;
		StartCoroutine("ImageLoad");
		LoadMovieClips(new string[] {
			"uniSWF/SWF/unitLevelup2.swf",
		}, () => {
			swfLoaded = true;
			// Only the SWF callback starts playback, and WaitAndPlay still waits for imageLoaded.
			StartCoroutine("WaitAndPlay");
		});
	}

	private IEnumerator ImageLoad() {
		string[] _names = new string[]{
			"unit/unit_large_" + unitId,
		};

		foreach (string _name in _names) {
			SingletonAppMonoBehaviour<AssetResources>.instance.LoadAssetBundleByName (_name);
		}

		foreach (string _name in _names) {
			while(!SingletonAppMonoBehaviour<AssetResources>.instance.IsRequestDone(_name)) yield return new WaitForSeconds(0.1f);
			
			textures.Add(_name, SingletonAppMonoBehaviour<AssetResources>.instance.GetContents<Texture> (_name, string.Empty));
		}

		imageLoaded = true;
		yield break;
	}

	private IEnumerator WaitAndPlay() {
		while (true) {
			if (swfLoaded && imageLoaded) {
				break;
			}
			yield return new WaitForSeconds(0.1f);
		}

		root = new MovieClip ("uniSWF/SWF/unitLevelup2.swf:root");
		root.setFrame (1);

		// 画像の差し替え
		Texture _texture = textures["unit/unit_large_" + unitId];
		// The sprite's drawing is replaced with the loaded texture, using the full 0–1 UV range
		// stretched over a 570 by 640 rectangle.
		Material mat = new Material(Shader.Find("Custom/ChromaPack/TransParent"));
		mat.mainTexture = _texture;
		
		pumpkin.display.Sprite _sprite = root.getChildAt<MovieClip> (0).getChildAt<pumpkin.display.Sprite> (0);
		_sprite.graphics.clear();
		_sprite.graphics.drawRectUV (mat, new Rect (0f, 0f, 1f, 1f), new Rect (0f, 0f, 570f, 640f));

		// ループの制御
		MovieClip _child = root.getChildAt<MovieClip>(1);
		SetChildrenLooping (_child, false);
		_child.looping = false;

		SetChildrenLooping (_child.getChildAt<MovieClip>(0), false);

		// Children 1 to 3 are set non-looping while the clip sits on frame 9. The clip is then
		// reset to frame 1 before playback.
		_child.setFrame(9);
		_child.getChildAt<MovieClip>(1).looping = false;
		SetChildrenLooping (_child.getChildAt<MovieClip>(1), false);
		_child.getChildAt<MovieClip>(2).looping = false;
		SetChildrenLooping (_child.getChildAt<MovieClip>(2), false);
		_child.getChildAt<MovieClip>(3).looping = false;
		SetChildrenLooping (_child.getChildAt<MovieClip>(3), false);

		_child.setFrame(1);

		// SE : 初期再生
		SingletonAppMonoBehaviour<Common>.instance.audioManager.PlaySE ("sound/S-6");

		// 終了
		root.addFrameScript (19, (e) => {
			root.addFrameScript(19, (_e) => {});
			root.stop();
			// Destroy takes effect at the end of the frame, so Finish still runs after it.
			Destroy(gameObject);
			Finish();

		});

		// 描画設定
		canvas.stage.addChild(root);

		root.play();
	}
}
