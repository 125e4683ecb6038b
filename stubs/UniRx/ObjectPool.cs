// Replaces UniRx.Toolkit's ObjectPool: keeps returned components inactive and hands them out again.
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Toolkit
{
    public abstract class ObjectPool<T> where T : Component
    {
        readonly Queue<T> kept = new Queue<T>();

        /// <summary>Makes a new item when none is kept.</summary>
        protected abstract T CreateInstance();

        /// <summary>A kept item, else a new one; active either way.</summary>
        public T Rent()
        {
            var item = kept.Count > 0 ? kept.Dequeue() : CreateInstance();
            item.gameObject.SetActive(true);
            return item;
        }

        /// <summary>Deactivates the item and keeps it for a later Rent.</summary>
        public void Return(T item)
        {
            item.gameObject.SetActive(false);
            kept.Enqueue(item);
        }
    }
}
