/*
 * Base for the emotion animation scripts: it holds the isEnd flag and helpers that tween the scale
 * or local position of the object the script sits on, running a callback when a tween finishes.
 * Every helper checks isEnd on entry, and callbacks check it again before running. Once End is
 * called, no new tween starts and no chain continues, though a tween already running is not
 * stopped here. Subclasses call Init in Start and build their sequences from these helpers.
 */
using System;
using System.Collections;
using UnityEngine;

public class EmotionBase : MonoBehaviour
{

    protected bool isEnd;

    public enum Position
    {
        Left,
        Right,
        Up,
        Down
    }
    public Position position;

    /// <summary>
    /// Resets the host transform to unit scale and zero position, so each animation starts from the
    /// same base and any start position read afterwards is zero.
    /// </summary>
    protected void Init()
    {
        this.gameObject.transform.localScale = Vector3.one;
        this.gameObject.transform.localPosition = Vector3.zero;
    }
    
    /// <summary>
    /// Once ended, the scale helpers return Vector3.one instead of a scaled copy.
    /// </summary>
    private Vector3 heightScale(Vector3 _scale, float _rate)
    {
        if(this.isEnd) {
            return Vector3.one;
        }

        Vector3 _scaleHeight = new Vector3(_scale.x, _scale.y*_rate, _scale.z);
        return _scaleHeight;
    }

    private Vector3 widthScale(Vector3 _scale, float _rate)
    {
        if(this.isEnd) {
            return Vector3.one;
        }

        Vector3 _scaleWidth = new Vector3(_scale.x*_rate, _scale.y, _scale.z);
        return _scaleWidth;
    }

    protected Vector3 changeXYScale(Vector3 _scale, float _rate)
    {
        if(this.isEnd) {
            return Vector3.one;
        }

        Vector3 _scaleWidth = new Vector3(_scale.x*_rate, _scale.y*_rate, _scale.z);
        return _scaleWidth;
    }

    /// <summary>
    /// Sets the tween's event receiver to this object and runs the callback when the tween
    /// finishes, unless End was called in the meantime.
    /// </summary>
    protected void tweenScale(Vector3 _scale, float _duration, Action _callback=null)
    {
        if(this.isEnd) {
            return;
        }

        TweenScale _tween = TweenScale.Begin(this.gameObject, _duration, _scale);
        _tween.eventReceiver = this.gameObject;
        _tween.onFinished = delegate (UITweener __tween) {
            if(_callback != null && ! this.isEnd) {
                _callback();
            }
        };
    }

    /// <summary>
    /// Rates multiply the current scale, so successive calls compound: 0.8 then 1.3 turns a height
    /// of 1 into 1.04.
    /// </summary>
    protected void changeHeight(float _rate, float _duration, Action _callback=null)
    {
        if(this.isEnd) {
            return;
        }

        Vector3 _scale = heightScale(this.gameObject.transform.localScale, _rate);
        tweenScale(_scale, _duration, _callback);
    }

    protected void changeWidth(float _rate, float _duration, Action _callback=null)
    {
        if(this.isEnd) {
            return;
        }

        Vector3 _scale = widthScale(this.gameObject.transform.localScale, _rate);
        tweenScale(_scale, _duration, _callback);
    }

    protected void tweenPosition(Vector3 _position, float _duration, Action _callback=null)
    {
        if(this.isEnd) {
            return;
        }

        TweenPosition _tween = TweenPosition.Begin(this.gameObject, _duration, _position);
        _tween.eventReceiver = this.gameObject;
        _tween.onFinished = delegate (UITweener __tween) {
            if(_callback != null && ! this.isEnd) {
                _callback();
            }
        };
    }

    /// <summary>
    /// Moves the given distance from the current position, not the start: along x for Left and
    /// Right, along y for Up and Down, with Down subtracting from y.
    /// </summary>
    protected void tweenPosition(Position _position, float _distance, float _duration, Action _callback=null)
    {
        if(this.isEnd) {
            return;
        }

        Vector3 _localPosition = this.gameObject.transform.localPosition;

        Vector3 _newLocalPosition = Vector3.zero;
        switch(_position) {
        case Position.Left:
            _newLocalPosition = new Vector3(_localPosition.x-_distance, _localPosition.y, _localPosition.z);
            break;
        case Position.Right:
            _newLocalPosition = new Vector3(_localPosition.x+_distance, _localPosition.y, _localPosition.z);
            break;
        case Position.Up:
            _newLocalPosition = new Vector3(_localPosition.x, _localPosition.y+_distance, _localPosition.z);
            break;
        case Position.Down:
            _newLocalPosition = new Vector3(_localPosition.x, _localPosition.y-_distance, _localPosition.z);
            break;
        }

        tweenPosition(_newLocalPosition, _duration, _callback);
    }

    /// <summary>
    /// Coroutine that waits, then runs the callback only if End has not been called.
    /// </summary>
    public IEnumerator Wait(float _wait, Action _callback=null)
    {
        yield return new WaitForSeconds(_wait);

        if(this.isEnd) {
            yield break;
        }

        if(_callback != null && ! this.isEnd) {
            _callback();
        }
    }

    public void End()
    {
        this.isEnd = true;
    }

}
