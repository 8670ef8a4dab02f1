/*
 * Animates a navigation cursor: a short rotation tween, and an endless bob in which two 0.2-second
 * position tweens start each other through their finish callbacks.
 */
using UnityEngine;

public class NaviCursor : MonoBehaviour {
    private Vector3 originalPosition;
    private Vector3 movePosition;

    #region rotation
    /// <summary>
    /// 回転
    /// </summary>
    /// <param name="_angle">Angle.</param>
    public void Rotation(float _angle)
    {
        // The quaternion is built from raw x, y, z, w components with _angle as x, not from Euler
        // angles.
        TweenRotation.Begin(this.gameObject, 0.2f, new Quaternion(_angle, 0, 0, 0));
    }
    #endregion rotation

    #region move
    /// <summary>
    /// 上下に動く初期化
    /// </summary>
    /// <param name="_initialLocalPosition">初期位置</param>
    public void MoveStart(Vector3 _initialLocalPosition)
    {
        this.originalPosition = _initialLocalPosition;
        // The low point is 10 units below the start; for example, starting at (0, 50, 0), the
        // cursor moves between (0, 40, 0) and (0, 50, 0).
        this.movePosition = originalPosition + new Vector3(0, -10, 0);
        MoveFirstHalf();
    }

    /// <summary>
    /// 下に移動
    /// </summary>
    public void MoveFirstHalf()
    {
        var _tweenPosition = TweenPosition.Begin(this.gameObject, 0.2f, this.movePosition);
        // callWhenFinished names a method called on eventReceiver; the two halves name each other,
        // so the bob never stops on its own.
        _tweenPosition.eventReceiver = this.gameObject;
        _tweenPosition.callWhenFinished = "MoveSecondHalf";
    }

    /// <summary>
    /// 上に移動
    /// </summary>
    public void MoveSecondHalf()
    {
        var _tweenPosition = TweenPosition.Begin(this.gameObject, 0.2f, this.originalPosition);
        _tweenPosition.eventReceiver = this.gameObject;
        _tweenPosition.callWhenFinished = "MoveFirstHalf";
    }
    #endregion move
}
