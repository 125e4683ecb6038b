/*
 * Holds the scene's object pools: snowballs, wheel trails, and the blow and crash effects. Each
 * pool is built when the object awakens and makes new items from its prefab under poolParent.
 */
using HyperCasual;
using UnityEngine;

public class PoolManager : SingletonMonoBehaviour<PoolManager>
{
    [SerializeField] SnowBall snowballPrefab;
    [SerializeField] TrailForPool wheelTrailPrefab;
    [SerializeField] EffectForPool blowEffectPrefab;
    [SerializeField] EffectForPool crashEffectPrefab;
    [SerializeField] Transform poolParent;

    public ComponentPool<SnowBall> snowballPool { get; private set; }
    public ComponentPool<TrailForPool> wheelTrailPool { get; private set; }
    public ComponentPool<EffectForPool> blowEffectPool { get; private set; }
    public ComponentPool<EffectForPool> crashEffectPool { get; private set; }

    protected override void AwakeValidly()
    {
        snowballPool = new ComponentPool<SnowBall>(poolParent, snowballPrefab);
        wheelTrailPool = new ComponentPool<TrailForPool>(poolParent, wheelTrailPrefab);
        blowEffectPool = new ComponentPool<EffectForPool>(poolParent, blowEffectPrefab);
        crashEffectPool = new ComponentPool<EffectForPool>(poolParent, crashEffectPrefab);
    }
}
