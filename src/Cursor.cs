/*
 * Shows a pointing cursor with an optional caption, a touch panel and a fading hole that marks the
 * touchable area, then waits until the condition named by CursorParams.type is met: a delay, a
 * tap, a long press or a swipe. Show starts ShowCoroutine and polls the playing flag every 0.1
 * seconds until Finish clears it. Each wait coroutine loops on its own flag, which the timer or
 * Press and Release clear on touch input. Finish hides the caption and touch panel and resets what
 * isPlaying and Finished report.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class Cursor : MonoBehaviour
{
    private const float longTapTime = 0.5f;     // 長押しと判定する時間
    private const float swipePx     = 20.0f;    // スワイプと判定する距離(ピクセル)
    public Common common;
    public UISprite cursorSprite;
    public UILabel label;
    public GameObject touchPanelGO; // タップ・スワイプ判定用のパネル
    private bool playing;
    private bool pressed;
    private bool isWaitForTime;
    private bool isWaitUserScreenTap;
    private bool isWaitUserScreenLongTap;
    private bool isWaitUserScreenSwipe;
    private CursorParams cursorParams;
    public GameObject hole;
    private CursorMove cursorMove;
    private Vector3 pressPosition;
    private bool isCursorShow;
    private int showId;

    public bool isPlaying
    {
        get
        {
            return playing;
        }
    }

    public bool Finished()
    {
        return !isCursorShow;
    }

    void Awake()
    {
        common = SingletonAppMonoBehaviour<Common>.instance;
    }

    private void ShowLabel(string _spriteName, Vector3 _position)
    {
        label.gameObject.SetActive(true);
        label.text = _spriteName;
        label.gameObject.transform.localPosition = _position;
    }

    private void HideLabel()
    {
        label.gameObject.SetActive(false);
    }

    /// <summary>
    /// Wraps cursorSprite in a CursorMove and rotates it by direction ("up" yields 1.0, "down" and
    /// unknown values yield 0.0). It then starts the bobbing at position and, when showIcon is set
    /// and the type is not "time", puts the type text 40 units above the cursor.
    /// </summary>
    private CursorMove CreateCursor()
    {
        cursorMove = new CursorMove();
        cursorMove.SetCursorSpriteGO(cursorSprite.gameObject);

        {
            // Direction
            float _angle = 0.0f;
            switch (cursorParams.direction)
            {
            case "up":
                _angle = 1.0f;
                break;
            case "down":
                _angle = 0.0f;
                break;
            default:
                break;
            }
            cursorMove.Rotation(_angle);
            // Position
            float _x = cursorParams.position.x;
            float _y = cursorParams.position.y;
            string _type = cursorParams.type;
            Vector3 _position = new Vector3(_x, _y, 0);
            cursorMove.Show(_position);
            
            if(cursorParams.showIcon && _type != "time")
            {
                ShowLabel(_type, _position + new Vector3(0, 40, 0));
            }
        }
        return cursorMove;
    }

    private void ShowTouchPanel()
    {
        // The panel sits at z -1 and takes touchScale directly, while the hole below is scaled to
        // one eighth of touchScale, snapped to alpha 0, then faded to 1 over 0.3 seconds.
        touchPanelGO.transform.localPosition = new Vector3(cursorParams.touchPosition.x, cursorParams.touchPosition.y, -1);
        touchPanelGO.transform.localScale = new Vector3(cursorParams.touchScale.x, cursorParams.touchScale.y, 1);
        touchPanelGO.SetActive(true);

        // タッチ可能領域を示す為のhole。
        var _tmpTA = TweenAlpha.Begin(hole, 0.0f, 0.0f);
        hole.transform.localPosition = new Vector3(cursorParams.touchPosition.x, cursorParams.touchPosition.y, -1);
        hole.transform.localScale = new Vector3(cursorParams.touchScale.x/8, cursorParams.touchScale.y/8, 1);
        hole.SetActive(true);
        TweenAlpha.Begin(hole, 0.3f, 1);
    }

    private void HideTouchPanel()
    {
        touchPanelGO.SetActive(false);

        // タッチ可能領域を示す為のhole。
        var _tmpTA = TweenAlpha.Begin(hole, 0.0f, 0.0f);
        // The hole is deactivated only when the zero-length fade to alpha 0 reports finished,
        // whereas the touch panel above is turned off at once.
        _tmpTA.onFinished = (UITweener __tween) =>
        {
            hole.SetActive(false);
        };
    }

    private IEnumerator WaitForTime()
    {
        isWaitForTime = true;
        yield return new WaitForSeconds(cursorParams.time);
        isWaitForTime = false;
    }

    private IEnumerator WaitForTap()
    {
        isWaitUserScreenTap = true;
        while(isWaitUserScreenTap)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator WaitForLongTap()
    {
        isWaitUserScreenLongTap = true;
        while(isWaitUserScreenLongTap)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator WaitForSwipe()
    {
        // Cleared by Release when the pointer has moved at least swipePx since Press.
        isWaitUserScreenSwipe = true;
        while(isWaitUserScreenSwipe)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    public IEnumerator Show(Document _document)
    {
        playing = true;
        StartCoroutine(ShowCoroutine(new CursorParams(_document)));
        while(playing)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    public IEnumerator Show(CursorParams _cursorParams)
    {
        playing = true;
        StartCoroutine(ShowCoroutine(_cursorParams));
        while(playing)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    public IEnumerator ShowCoroutine(CursorParams _cursorParams)
    {
        cursorParams = _cursorParams;
        string _type = cursorParams.type;
        
        // The random token lets only the latest ShowCoroutine call Finish: if a newer show
        // overwrites showId while this one is waiting, this coroutine ends without hiding the
        // newer display.
        showId = Random.Range(0, 999999);
        int _showId = showId;
        
        isCursorShow = true;
        //カーソル用疑似サークル表示生成
        ShowTouchPanel();

        // A type other than the four listed waits for nothing, so Finish runs straight away.
        switch (_type)
        {
        case "time":
            yield return StartCoroutine("WaitForTime");
            break;
        case "tap":
            yield return StartCoroutine("WaitForTap");
            break;
        case "long_tap":
            yield return StartCoroutine("WaitForLongTap");
            break;
        case "swipe":
            yield return StartCoroutine("WaitForSwipe");
            break;
        default:
            break;
        }
        if(showId == _showId) Finish();
        yield break;
    }

    public void Finish()
    {
        HideLabel();
        HideTouchPanel();
        isCursorShow = false;
        playing = false;
    }

    // 長押しチェック
    private IEnumerator WaitForLongPress()
    {
        // The long-press threshold is cursorParams.time, not longTapTime, and the press must still
        // be held when it elapses; otherwise the long-tap wait keeps looping.
        yield return new WaitForSeconds(cursorParams.time);
        if (pressed)
        {
            isWaitUserScreenLongTap = false;
        }
    }

    public void Press()
    {
        pressed = true;
        pressPosition = Input.mousePosition;
        StartCoroutine("WaitForLongPress");
    }

    public void Release()
    {
        if (!isWaitForTime)
        {
            HideTouchPanel();
        }
        // A swipe counts when the pointer moved at least 20 pixels between Press and Release, so
        // pressing at (100,100) and releasing at (112,116) gives exactly 20 and completes it.
        // Releasing always clears the tap flag, whatever type is waiting.
        if (pressed && Vector3.Distance(Input.mousePosition, pressPosition) >= swipePx)
        {
            isWaitUserScreenSwipe = false;
        }
        pressed = false;
        isWaitUserScreenTap = false;
    }
}
