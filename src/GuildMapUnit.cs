using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// A unit of another guild's attack on the guild battle field: it walks from one home to the
/// other in MOVE_SEC seconds, attacks once there (the target twinkles at the hit frame) and is
/// gone when the attack ends.
/// </summary>
public class GuildMapUnit : MonoBehaviour
{
    /// <summary>GuildTop does not animate attacks 50 seconds old or older.</summary>
    const float MOVE_SEC = 50f;
    const float ATTACK_MAX_SEC = 5f;
    const float SCALE = 0.15f;
    const string RUN_ANIMATION = "r";
    const string ATTACK_ANIMATION = "a";

    enum State
    {
        None,
        Move,
        Attack,
    }

    public SSHelper ssHelper;
    public string unitId;
    public Dictionary<string, Object> bundleObjects;

    private State state = State.None;
    private GuildHomeIcon to;
    private Vector3 fromPosition;
    private Vector3 toPosition;
    private float hitFrame;
    private float elapsed;
    private float attackElapsed;
    private bool hit;

    /// <summary>
    /// Puts the unit (and the SSHelper made under it) under _parentTr at _startTr.
    /// </summary>
    public void Init(string _unitId, Dictionary<string, Object> _bundleObjects, Transform _parentTr, Transform _startTr)
    {
        unitId = _unitId;
        bundleObjects = _bundleObjects;
        ssHelper = GetComponentInChildren<SSHelper>();
        transform.parent = _parentTr;
        transform.localScale = new Vector3(SCALE, SCALE, 1f);
        transform.position = _startTr.position;
    }

    public void StartMove(GuildHomeIcon _from, GuildHomeIcon _to, float _hitFrame)
    {
        to = _to;
        hitFrame = _hitFrame;
        fromPosition = _from.tempTr.position;
        toPosition = _to.tempTr.position;
        elapsed = 0f;
        state = State.Move;
        // Units face right; one walking to the left is flipped.
        ssHelper.hFlip = toPosition.x < fromPosition.x;
        ssHelper.ChangeAnimation(RUN_ANIMATION);
        ssHelper.Root.PlayTimes = 0;
        UpdatePosition();
    }

    /// <summary>Skips ahead by _sec seconds, as if the move had been watched from its start.</summary>
    public void PresetFrame(int _sec)
    {
        elapsed += _sec;
        if (state == State.Move)
        {
            UpdatePosition();
        }
    }

    void Update()
    {
        switch (state)
        {
        case State.Move:
            elapsed += Time.deltaTime;
            UpdatePosition();
            break;
        case State.Attack:
            attackElapsed += Time.deltaTime;
            if (!hit && ssHelper.Root != null && hitFrame <= ssHelper.Root.FrameNoNow)
            {
                hit = true;
                to.ShowShinyEffect();
            }
            // The end callback removes the unit; this is only a guard against one that never ends.
            if (ATTACK_MAX_SEC <= attackElapsed)
            {
                state = State.None;
                Destroy(gameObject);
            }
            break;
        }
    }

    private void UpdatePosition()
    {
        if (MOVE_SEC <= elapsed)
        {
            transform.position = toPosition;
            StartAttack();
            return;
        }
        transform.position = Vector3.Lerp(fromPosition, toPosition, elapsed / MOVE_SEC);
    }

    private void StartAttack()
    {
        state = State.Attack;
        attackElapsed = 0f;
        hit = false;
        if (ssHelper.Root == null)
        {
            return;
        }
        ssHelper.ChangeAnimation(ATTACK_ANIMATION);
        ssHelper.Root.PlayTimes = 1;
        ssHelper.Root.FunctionPlayEnd = (GameObject _sprite) =>
        {
            state = State.None;
            Destroy(gameObject);
            return false;
        };
        ssHelper.Root.AnimationPlay();
    }
}
