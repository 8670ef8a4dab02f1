/*
 * A page whose show step finishes at once without doing anything.
 */
using UnityEngine;
using System.Collections;

public class EventRanking : PageBase
{
    public override IEnumerator OnShow()
    {
        yield break;
    }
}
