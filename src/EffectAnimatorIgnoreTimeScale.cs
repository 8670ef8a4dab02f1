/*
 * Plays a pooled particle effect on real elapsed time, so it runs regardless of Time.timeScale.
 * GetPoolElement marks it in use and restarts it. Update then steps the particle by hand each
 * frame until its duration plus one second has passed, then stops and hides it, which frees it for
 * reuse.
 */
using UnityEngine;

public class EffectAnimatorIgnoreTimeScale : MonoBehaviour, IObjectPoolElement {
    private bool	persistent;
    private double	createdTime;
    private double	lastTime;

    private ParticleSystem particle;

    private void Awake()
    {
        particle = GetComponent<ParticleSystem>();
    }

    float TimeDiff() {
        return (float)(Time.realtimeSinceStartup - createdTime);
    }

    private void Update()
    {
        if (particle == null) return;

        float deltaTime = Time.realtimeSinceStartup - (float)lastTime;

        // Example: with a 2-second duration, simulation continues until 3 real seconds after
        // GetPoolElement.
        if (persistent && TimeDiff() <= particle.duration + 1f)
        {
            particle.Simulate(deltaTime, true, false);

            lastTime = Time.realtimeSinceStartup;
        } else {
            persistent = false;
            particle.Stop();
            gameObject.SetActive(false);
        }
    }

    public bool IsReUsable() {
        return !IsUsing();
    }

    public bool IsUsing() {
        return persistent;
    }

    public GameObject GetPoolElement()
    {
        persistent = true;
        createdTime = Time.realtimeSinceStartup;
        lastTime = Time.realtimeSinceStartup;
        particle.time = 0;
        particle.Stop();
        particle.Play();
        gameObject.SetActive(true);

        return gameObject;
    }
}
