/*
 * Plays a banner cutin. StartCutin sets its flags and starts the Cutin coroutine, which slides or
 * snaps the object to the origin and holds until a touch or for a fixed unscaled time. It then
 * calls onHide, slides the banner out to the left and destroys it.
 */
using UnityEngine;
using System.Collections;

public class TitleLay : AppMonoBehaviour {
	public delegate void OnHide();

	public bool waitForTouch = false;
	public OnHide onHide = null;
	public float duration = 0.7f;
	public float showDuration = 0.4f;
	public bool playing = true;
  public bool slidein = true;
	
	public bool IsPlaying() {
		return playing;
	}
	
	public float TotalDuration() {
		// Matches the timed path of Cutin: a hold of duration + showDuration, then the slide-out,
		// which gives 0.4 + 0.7 × 2 = 1.8 by default.
		return showDuration + duration * 2;
	}
	
	// Use this for initialization
	void Awake () {
		// ※ Awake は一瞬のフレームを防ぐために、位置を変更しています
		transform.position = new Vector3(3,0,0);
	}

  // ***************************************************************************

  public void StartCutin(bool _waitForTouch, bool _slidein) {
    waitForTouch = _waitForTouch;
    slidein = _slidein;
    StartCoroutine("Cutin");
  }

  // ***************************************************************************

	IEnumerator Cutin() {
		playing = true;
		
    Vector3 pos = new Vector3(0,0,0);
    if (slidein) {
      var tween = TweenPosition.Begin(this.gameObject, duration, pos);
      tween.method = UITweener.Method.EaseOut;
    } else {
      transform.localPosition = pos;
    }

    // 表示時間
    if (waitForTouch) {
      // ユーザのタッチを待つ
  		while (Input.touchCount <= 0) {
  			// Polls until any touch is present; no timeout applies.
  			yield return new WaitForSeconds(0.005f);
  		}
    } else {
      // 指定時間だけ待つ
      yield return StartCoroutine(WaitForSecondsIgnoreTimeScale(duration + showDuration));
    }

    // クロージャ
		if (onHide != null) {
			onHide();
		}
		
    // 流し終わり
    pos = new Vector3(-600,0,0);
    var hidein_tween = TweenPosition.Begin(this.gameObject, duration, pos);
    hidein_tween.method = UITweener.Method.EaseIn;

		yield return StartCoroutine(WaitForSecondsIgnoreTimeScale(duration));
		
		// Destroy takes effect after the current frame, so the next line still runs.
		Destroy(gameObject);
		playing = false;
	}
}
