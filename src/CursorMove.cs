/*
 * Animates the cursor sprite as an endless bob. Show records the resting position and a point 10
 * units lower, and MoveFirstHalf and MoveSecondHalf each tween for 0.2 seconds and start the other
 * from their onFinished callbacks, giving a 0.4-second cycle. Every method does nothing while no
 * sprite has been set.
 */
using UnityEngine;

public class CursorMove
{
    public GameObject cursorSpriteGO;
    private Vector3 originalPosition;
    private Vector3 movePosition;

    public CursorMove()
    {
    }

    public void SetCursorSpriteGO(GameObject _cursorSpriteGO)
    {
        cursorSpriteGO = _cursorSpriteGO;
    }

    public void ResetRotation()
    {
        Rotation(1.0f);
    }

    public void Rotation(float _angle)
    {
        if (cursorSpriteGO == null) return;
        // The angle becomes the x component of the quaternion handed to TweenRotation, so 1.0
        // tweens to a half turn about the x axis.
        TweenRotation.Begin(cursorSpriteGO, 0.2f, new Quaternion(_angle, 0, 0, 0));
    }

    public void Show(Vector3 _initialLocalPosition)
    {
        if (cursorSpriteGO == null) return;
        cursorSpriteGO.SetActive(true);
        originalPosition = _initialLocalPosition;
        movePosition = originalPosition + new Vector3(0, -10, 0);
        MoveFirstHalf();
    }

    public void Hide()
    {
        if (cursorSpriteGO == null) return;
        cursorSpriteGO.SetActive(false);
    }

    public void MoveFirstHalf()
    {
        if (cursorSpriteGO == null) return;
        TweenPosition _tween = TweenPosition.Begin(cursorSpriteGO, 0.2f, movePosition);
        _tween.onFinished = (UITweener __tween) =>
        {
            MoveSecondHalf();
        };
    }

    public void MoveSecondHalf()
    {
        if (cursorSpriteGO == null) return;
        TweenPosition _tween = TweenPosition.Begin(cursorSpriteGO, 0.2f, originalPosition);
        _tween.onFinished = (UITweener __tween) =>
        {
            MoveFirstHalf();
        };
    }
}
