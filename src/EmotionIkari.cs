/*
 * Squashes and stretches its object's height once: the y scale goes to 0.8, then times 1.3 to
 * 1.04, then back to unit scale, each over 0.05 seconds by default. changeHeight multiplies the
 * current scale, which is why the second rate lands at 1.04.
 */
using UnityEngine;

public class EmotionIkari : EmotionBase
{

    public float contractRate = 0.8f;
    public float contractDuration = 0.05f;

    public float expandRate = 1.3f;
    public float expandDuration = 0.05f;

    public float originalDuration = 0.05f;

    public float wait = 0.8f;

    void Start()
    {
        this.Init();

        Contract();
    }

    public void Contract()
    {
        if(this.isEnd) {
            return;
        }

        changeHeight(contractRate, contractDuration,
            delegate () {
                Expand();
            }
        );
    }

    public void Expand()
    {
        if(this.isEnd) {
            return;
        }

        changeHeight(expandRate, expandDuration,
            delegate () {
                Original();
            }
        );
    }

    public void Original()
    {
        if(this.isEnd) {
            return;
        }

        tweenScale(Vector3.one, originalDuration, null);
    }
}
