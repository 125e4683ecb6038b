/*
 * Runs a callback on every frame for a while as a coroutine of the given behaviour, passing the
 * time elapsed so far, and then a completion callback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace HyperCasual
{
    public static class MonoBehaviourExtensions
    {
        public static Coroutine DoOnEveryUpdate(this MonoBehaviour behaviour, float duration, Action<float> onUpdate, Action onComplete)
        {
            return behaviour.StartCoroutine(EveryUpdate(duration, onUpdate, onComplete));
        }

        static IEnumerator EveryUpdate(float duration, Action<float> onUpdate, Action onComplete)
        {
            for (var elapsed = 0f; elapsed < duration; elapsed += Time.deltaTime)
            {
                onUpdate(elapsed);
                yield return null;
            }
            onComplete();
        }
    }
}
