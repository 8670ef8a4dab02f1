using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a piece's coroutines on a child object of the piece, so Piece.CancelAct can stop them all
/// by deactivating it. Coroutines started with StartPausableCoroutine hold between their steps
/// while the piece is paused (Piece.Pause / Resume).
/// </summary>
public class PieceCoroutineManager : MonoBehaviour
{
    public Piece piece;

    bool isPaused;
    // Only the newest attack interval may clear piece.attackInterval.
    int attackIntervalCount;

    public Coroutine StartPausableCoroutine(IEnumerator _routine)
    {
        return StartCoroutine(PausableCoroutine(_routine));
    }

    IEnumerator PausableCoroutine(IEnumerator _routine)
    {
        while (true)
        {
            while (isPaused)
            {
                yield return null;
            }
            if (!_routine.MoveNext())
            {
                yield break;
            }
            yield return _routine.Current;
        }
    }

    public void CoroutinePause()
    {
        isPaused = true;
    }

    public void CoroutineResume()
    {
        isPaused = false;
    }

    /// <summary>
    /// The rest after an attack: piece.attackInterval stays set for _sec seconds of unpaused game
    /// time, which keeps the next attack waiting.
    /// </summary>
    public IEnumerator WaitForAttackInterval(float _sec)
    {
        int _count = ++attackIntervalCount;
        piece.attackInterval = true;
        float _rest = _sec;
        while (0f < _rest)
        {
            yield return null;
            if (!isPaused)
            {
                _rest -= Time.deltaTime;
            }
        }
        if (_count == attackIntervalCount)
        {
            piece.attackInterval = false;
        }
    }
}
