/*
 * Recycles effect objects on the singleton. Init tops a stack up to initCount inactive effects.
 * PopEffect activates one, building a new one when the stack runs dry, and starts a coroutine that
 * deactivates it and pushes it back after effectLifetime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Pool of paint effects: each popped effect goes back to the pool after it has played.
public class WidgetPool : Singleton<WidgetPool>
{
    public int initCount = 5;
    public float effectLifetime = 1f;

    Stack<GameObject> effects = new Stack<GameObject>();

    public void Init()
    {
        // Only adds the shortfall, so calling Init again with a full stack creates nothing.
        while (effects.Count < initCount)
        {
            effects.Push(CreateEffect());
        }
    }

    public GameObject PopEffect()
    {
        GameObject effect = null;
        // Skips entries destroyed while pooled, since they compare equal to null.
        while (effect == null && effects.Count > 0)
        {
            effect = effects.Pop();
        }
        if (effect == null)
        {
            effect = CreateEffect();
        }
        effect.SetActive(true);
        // The return runs as this pool's coroutine; an effect destroyed before the delay ends is
        // simply not pushed back.
        StartCoroutine(PushEffect(effect));
        return effect;
    }

    IEnumerator PushEffect(GameObject effect)
    {
        yield return new WaitForSeconds(effectLifetime);
        if (effect != null)
        {
            effect.SetActive(false);
            effects.Push(effect);
        }
    }

    GameObject CreateEffect()
    {
        GameObject effect = new GameObject("Effect");
        effect.transform.SetParent(transform);
        GameObject particle = new GameObject("Particle");
        particle.transform.SetParent(effect.transform);
        // The particle system keeps default settings, and the effect starts inactive until popped.
        particle.AddComponent<ParticleSystem>();
        effect.SetActive(false);
        return effect;
    }
}
