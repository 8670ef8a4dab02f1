/*
 * Shakes its object once: right 1 unit, then left 2 units from there, ending 1 unit left of the
 * start, then back to the start position, with each tween taking 0.1 seconds by default.
 * Directional moves are relative to the current position, so the distances add up this way. End
 * stops the chain at any step.
 */
using UnityEngine;

public class EmotionAse2 : EmotionBase
{

    private Vector3 originalLocalPosition;

    public float rightDistance = 1;
    public float rightDuration = 0.1f;
    public float leftDistance = 2;
    public float leftDuration = 0.1f;
    public float originalDuration = 0.1f;

    public float wait = 0.5f;

    void Start()
    {
        this.Init();

        this.originalLocalPosition = this.gameObject.transform.localPosition;
        MoveRight();
    }

    public void MoveRight()
    {
        if(this.isEnd) {
            return;
        }

        tweenPosition(Position.Right, rightDistance, rightDuration,
            delegate () {
                MoveLeft();
            }
        );
    }

    public void MoveLeft()
    {
        if(this.isEnd) {
            return;
        }

        tweenPosition(Position.Left, leftDistance, leftDuration,
            delegate () {
                MoveOriginal();
            }
        );
    }

    public void MoveOriginal()
    {
        if(this.isEnd) {
            return;
        }

        tweenPosition(this.originalLocalPosition, originalDuration, null);
    }

}
