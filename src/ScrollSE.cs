/*
 * Plays a scroll sound while a UIScrollBar moves: Update compares the foreground's local position
 * with the last position that triggered, and each move over 0.5 units along the bar's direction
 * plays the sound if playable is set.
 */
using UnityEngine;

public class ScrollSE : MonoBehaviour
{
	private Common common;
	private UIScrollBar _scrollBar;
	public bool playable;
	private Vector3 _beforePos;

	public void CancelScrollSE () {
		playable = false;
	}
	
	public void ResumeScrollSE () {
		playable = true;
	}

	void Awake ()
	{
		_scrollBar = GetComponent<UIScrollBar>();
		common = Common.instance;
		_beforePos = _scrollBar.foreground.transform.localPosition;
		playable = true;
	}

	void Update ()
	{
		// At either end of the bar no sound plays.
		if (_scrollBar.scrollValue == 0 || _scrollBar.scrollValue == 1) {
			return;
		}

		if (_scrollBar.direction == UIScrollBar.Direction.Horizontal) {
			float _dis = Mathf.Abs (_beforePos.x - _scrollBar.foreground.transform.localPosition.x);
			if (0.5 < _dis) {
				if(playable) common.audioManager.PlaySE ("sound/S-5", 0.333f, 0, 1.0f);
				// Updated even when muted, so resuming doesn't play for motion made while silent.
				_beforePos = _scrollBar.foreground.transform.localPosition;				
			}
		} else {	
			float _dis = Mathf.Abs (_beforePos.y - _scrollBar.foreground.transform.localPosition.y);
			if (0.5 < _dis) {
				if(playable) common.audioManager.PlaySE ("sound/S-5", 0.333f, 0, 1.0f);
				_beforePos = _scrollBar.foreground.transform.localPosition;
			}
		}
	}

	
}
