/*
 * Base for components of which one instance serves the whole scene. Instance returns the
 * registered instance, else the one found in the scene, else a new one on a new GameObject named
 * after the type. Awake registers the first instance and calls AwakeValidly; a later duplicate
 * destroys itself. A subclass that declares its own Awake hides this one, and is then registered
 * when Instance first finds it in the scene.
 */
using UnityEngine;

namespace HyperCasual
{
    public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        /// <summary>
        /// The registered instance, else the one in the scene, else a new one.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Whether an instance exists, without making one.
        /// </summary>
        public static bool IsInstantiated()
        {
            return instance != null || FindObjectOfType<T>() != null;
        }

        void Awake()
        {
            if (instance == null)
            {
                instance = this as T;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
                return;
            }
            AwakeValidly();
        }

        /// <summary>
        /// Called from Awake of the first instance only.
        /// </summary>
        protected virtual void AwakeValidly()
        {
        }
    }
}
