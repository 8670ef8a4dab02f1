/*
 * Slides a panel across the screen to cover a transition. Both Show overloads use isWiped to
 * refuse overlap, activate the panel and tween it to the centre. They then tween it off to the
 * left, park it on the right, deactivate it and clear the flag. The callback form chains two
 * tweens and calls a callback at the end of each; the coroutine form keeps the screen covered with
 * the loading display shown while another coroutine runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
/// <summary>
/// ワイプ
/// </summary>
public class Wipe : MonoBehaviour
{
    public Common common;

    private bool isWiped = false;
    private float duration = 0.3f;

    /// <summary>
    /// 表示
    /// </summary>

    public void Show(Action _secondHalfFirstCallback = null, Action _secondHalfSecondCallback = null)
    {
        // While a wipe is running this call returns at once, and neither callback passed to it is
        // called.
        if (isWiped)
        {
            return;
        }
        isWiped = true;
        gameObject.SetActive(true);

        // The first callback runs once the panel covers the screen, and the second once it has
        // slid out.
        WipeMoveSecondHalfFirst(_secondHalfFirstCallback, _secondHalfSecondCallback);
    }


    // ワイプの表示移動
    private void WipeMoveSecondHalfFirst(Action _secondHalfFirstCallback, Action _secondHalfSecondCallback)
    {
        var _tween = TweenPosition.Begin(gameObject, duration, new Vector3(0, 0, 0));
        _tween.onFinished = delegate(UITweener __tween)
        {
            if (_secondHalfFirstCallback != null)
            {
                _secondHalfFirstCallback();
            }

            WipeMoveSecondHalfSecond(_secondHalfSecondCallback);
        };
    }
    // ワイプの表示移動2
    private void WipeMoveSecondHalfSecond(Action _secondHalfSecondCallback)
    {
        var _tween = TweenPosition.Begin(gameObject, duration, new Vector3(-800, 0, 0));
        _tween.onFinished = delegate(UITweener __tween)
        {
            if (_secondHalfSecondCallback != null)
            {
                _secondHalfSecondCallback();
            }

            // Parks the panel at the right edge so that the next wipe enters from there.
            transform.localPosition = new Vector3(800, 0, 0);
            gameObject.SetActive(false);
            isWiped = false;
        };
    }

    /// <summary>
    /// 他の処理が終わるまでワイプ
    /// </summary>
    public IEnumerator Show(IEnumerator _numerator)
    {
        // When a wipe is already running, the work still runs but without a wipe or loading
        // display of its own.
        if (isWiped)
        {
            yield return StartCoroutine(_numerator);
            yield break;
        }
        isWiped = true;
        gameObject.SetActive(true);

        bool _animation = true;

        TweenPosition _tween = TweenPosition.Begin(gameObject, duration, new Vector3(0, 0, 0));
        _tween.onFinished = delegate(UITweener __tween)
        {
            // ロード画面を出す
            SingletonAppMonoBehaviour<Common>.instance.loading.Show();
            _animation = false;
        };

        // Polls every 0.01 seconds until the covering tween's finish callback clears the flag.
        while (_animation)
        {
            yield return new WaitForSeconds(0.01f);
        }

        yield return StartCoroutine(_numerator);
        
        SingletonAppMonoBehaviour<Common>.instance.loading.Hide();
        _animation = true;

        // This last tween is not awaited, so the coroutine ends while the panel is still sliding
        // out.
        _tween = TweenPosition.Begin(gameObject, duration, new Vector3(-720, 0, 0));
        _tween.onFinished = delegate(UITweener __tween)
        {
            transform.localPosition = new Vector3(720, 0, 0);
            gameObject.SetActive(false);
            isWiped = false;
        };
    }
}
