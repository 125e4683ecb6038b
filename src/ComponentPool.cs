/*
 * An object pool that makes new items by instantiating one prefab and placing it under a given
 * parent transform.
 */
using UniRx.Toolkit;
using UnityEngine;
using UnityEngine.Events;
using System;

public class ComponentPool<T> : ObjectPool<T> where T : Component
{
    readonly T prefab;
    readonly Transform parentTransform;

    public ComponentPool(Transform parentTransform, T prefab)
    {
        this.parentTransform = parentTransform;
        this.prefab = prefab;
    }

    protected override T CreateInstance()
    {
        var instance = UnityEngine.Object.Instantiate(prefab);
        // Placing new items under the given parent keeps them together in the scene hierarchy.
        instance.transform.SetParent(parentTransform);
        return instance;
    }
}
