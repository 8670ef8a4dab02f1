/*
 * Shakes its object once: left 3 units, then right 5 units from there, ending 2 units right of the
 * start, then back to the start position. Each tween takes 0.1 seconds by default, and each step
 * returns early once End has been called, which stops the chain.
 */
using UnityEngine;

public class EmotionGimon : EmotionBase
{

    private Vector3 originalLocalPosition;

    public float leftDistance = 3;
    public float leftDuration = 0.1f;
    public float rightDistance = 5;
    public float rightDuration = 0.1f;
    public float originalDuration = 0.1f;

    public float wait = 0.55f;

    void Start()
    {
        this.Init();

        this.originalLocalPosition = this.gameObject.transform.localPosition;
        MoveLeft();
    }

    public void MoveLeft()
    {
        if(this.isEnd) {
            return;
        }

        tweenPosition(Position.Left, leftDistance, leftDuration,
            delegate () {
                MoveRight();
            }
        );
    }

    public void MoveRight()
    {
        if(this.isEnd) {
            return;
        }

        tweenPosition(Position.Right, rightDistance, rightDuration,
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
