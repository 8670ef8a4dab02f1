/*
 * Hops its object 2 units up and back twice, each leg taking 0.05 seconds by default, then pauses
 * 0.5 seconds and repeats until End is called.
 */
using UnityEngine;

public class EmotionKi : EmotionBase
{

    private Vector3 originalLocalPosition;

    public float upDistance = 2;
    public float upDuration = 0.05f;
    public float originalDuration = 0.05f;

    public float wait = 0.5f;

    /// <summary>
    /// Counts the returns in the current pair. After the first, 2 - 1 = 1, so it hops again. After
    /// the second, 2 - 2 = 0, so count resets to zero and the wait runs before the next hop.
    /// </summary>
    int count;

    void Start()
    {
        this.Init();
        this.count = 0;

        this.originalLocalPosition = this.gameObject.transform.localPosition;
        MoveUp();
    }

    public void MoveUp()
    {
        if(this.isEnd) {
            return;
        }

        tweenPosition(Position.Up, upDistance, upDuration,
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

        this.count++;
        if(0 < 2-this.count) {
            tweenPosition(this.originalLocalPosition, originalDuration,
                delegate () {
                    MoveUp();
                }
            );
        }
        else {
            this.count = 0;
            tweenPosition(this.originalLocalPosition, originalDuration,
                delegate () {
                    StartCoroutine(Wait(wait,
                        delegate () {
                            MoveUp();
                        }
                    ));
                }
            );
        }
    }
}
