/*
 * Particle effect taken from a pool. Play starts its particles, keeps the effect on a followed
 * transform while it plays, and returns it to the pool once its lifetime has passed.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class EffectForPool : MonoBehaviour
{
    Transform follow;

    void Update()
    {
        if (follow != null)
        {
            transform.position = follow.position;
        }
    }

    /// <summary>
    /// Call after taking the effect from the pool; with no follow, it stays where it was placed.
    /// </summary>
    public void Play(float lifetime, ComponentPool<EffectForPool> pool, Transform follow = null)
    {
        this.follow = follow;
        GetComponent<ParticleSystem>().Play();
        StartCoroutine(ReturnAfter(lifetime, pool));
    }

    IEnumerator ReturnAfter(float lifetime, ComponentPool<EffectForPool> pool)
    {
        yield return new WaitForSeconds(lifetime);
        follow = null;
        pool.Return(this);
    }
}
