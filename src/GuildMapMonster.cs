using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The monster of a cooperative guild battle on the guild battle field: it walks to the player's
/// own home in MOVE_SEC seconds and then attacks it again and again (the home twinkles at each
/// hit frame). Only one is on the field; a new one replaces the last.
/// </summary>
public class GuildMapMonster : MonoBehaviour
{
    const float MOVE_SEC = 50f;
    const float ATTACK_INTERVAL_SEC = 3f;
    const float SCALE = 0.15f;
    const string RUN_ANIMATION = "r";
    const string ATTACK_ANIMATION = "a";

    static GuildMapMonster current;

    enum State
    {
        None,
        Move,
        Attack,
    }

    public string monsterId;
    public Dictionary<string, Object> bundleObjects;
    public Script_SpriteStudio_PartsRoot root;

    private State state = State.None;
    private GuildHomeIcon target;
    private Vector3 fromPosition;
    private Vector3 toPosition;
    private float hitFrame;
    private float elapsed;
    private float attackElapsed;
    private bool hit;

    /// <summary>Puts the monster (this SpriteStudio object) under _parentTr at _startTr.</summary>
    public void Init(string _monsterId, Dictionary<string, Object> _bundleObjects, Transform _parentTr, Transform _startTr)
    {
        if (current != null && current != this)
        {
            Destroy(current.gameObject);
        }
        current = this;

        monsterId = _monsterId;
        bundleObjects = _bundleObjects;
        root = GetComponentInChildren<Script_SpriteStudio_PartsRoot>();
        transform.parent = _parentTr;
        transform.localScale = new Vector3(SCALE, SCALE, 1f);
        transform.position = _startTr.position;
    }

    /// <summary>Starts at _startLocalPosition (local to its parent) and walks to _target.</summary>
    public void StartMove(Vector3 _startLocalPosition, GuildHomeIcon _target, float _hitFrame)
    {
        target = _target;
        hitFrame = _hitFrame;
        transform.localPosition = _startLocalPosition;
        fromPosition = transform.position;
        toPosition = _target.tempTr.position;
        elapsed = 0f;
        state = State.Move;
        // Monsters face left; one walking to the right is flipped.
        Vector3 _scale = transform.localScale;
        _scale.x = Mathf.Abs(_scale.x) * (fromPosition.x < toPosition.x ? -1f : 1f);
        transform.localScale = _scale;
        PlayAnimation(RUN_ANIMATION, 0);
    }

    void Update()
    {
        switch (state)
        {
        case State.Move:
            elapsed += Time.deltaTime;
            if (MOVE_SEC <= elapsed)
            {
                transform.position = toPosition;
                state = State.Attack;
                attackElapsed = ATTACK_INTERVAL_SEC;
            }
            else
            {
                transform.position = Vector3.Lerp(fromPosition, toPosition, elapsed / MOVE_SEC);
            }
            break;
        case State.Attack:
            attackElapsed += Time.deltaTime;
            if (ATTACK_INTERVAL_SEC <= attackElapsed)
            {
                attackElapsed = 0f;
                hit = false;
                PlayAnimation(ATTACK_ANIMATION, 1);
            }
            if (!hit && root != null && hitFrame <= root.FrameNoNow)
            {
                hit = true;
                target.ShowShinyEffect();
            }
            break;
        }
    }

    private void PlayAnimation(string _name, int _playTimes)
    {
        if (root == null)
        {
            return;
        }
        int _index = root.AnimationGetIndexNo(_name);
        // An animation the monster does not have leaves the current one playing.
        if (_index < 0)
        {
            return;
        }
        root.AnimationNo = _index;
        root.PlayTimes = _playTimes;
        root.AnimationPlay();
    }

    void OnDestroy()
    {
        if (current == this)
        {
            current = null;
        }
    }
}
