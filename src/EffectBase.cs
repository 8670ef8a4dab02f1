using UnityEngine;

/// <summary>
/// A pooled effect (ObjectPool): a SpriteStudio animation (sprite) or IcoParticle particles (pd).
/// The pool hands it out again once it is reusable: a SpriteStudio effect is given back by its
/// play-end callback (AsReUsable), a particle effect gives itself back autoDestroySec seconds
/// after it was shown, hiding itself.
/// </summary>
public class EffectBase : MonoBehaviour, IObjectPoolElement
{
    public float autoDestroySec = 1.0f;
    public IcoParticleSystem[] pd;
    public Script_SpriteStudio_PartsRoot sprite;

    bool isUsing;
    float shownSec;

    public void AsReUsable()
    {
        isUsing = false;
    }

    public bool IsReUsable()
    {
        return !IsUsing();
    }

    public bool IsUsing()
    {
        return isUsing;
    }

    public GameObject GetPoolElement()
    {
        isUsing = true;
        shownSec = 0f;
        gameObject.SetActive(true);
        if (sprite != null)
        {
            // A reused animation plays again from its start.
            sprite.AnimationPlay();
        }
        return gameObject;
    }

    void Update()
    {
        if (!isUsing || sprite != null || autoDestroySec <= 0f)
        {
            return;
        }
        shownSec += Time.deltaTime;
        if (autoDestroySec <= shownSec)
        {
            AsReUsable();
            gameObject.SetActive(false);
        }
    }
}
