/*
 * Gives each settings type T a lazily loaded ScriptableObject singleton. It looks for an asset in
 * Resources under the Settings folder named after the type, creates a fresh instance when none
 * exists, and calls Init only when the instance is first fetched.
 */
using System.IO;
using UnityEngine;

namespace HyperCasual
{
    public abstract class SettingsObject<T> : ScriptableObject where T : ScriptableObject, IInitializable
    {
        public const string SettingsDirectory = "Settings";


        /// <summary>
        /// NonSerialized, so the flag is never stored in the asset and starts false on each load.
        /// </summary>
        [System.NonSerialized]
        bool isInitialized = false;

        public bool IsInitialized
        {
            get
            {
                return isInitialized;
            }
            protected set
            {
                isInitialized = value;
            }
        }

        private static T instance = null;
        public static T Instance
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed instance as null, so that
                // case loads again.
                if (instance == null)
                {
                    instance = Load();
                    // Init runs only through this getter; calling Load directly returns an object
                    // that has not been initialised.
                    instance.Init();
                }
                return instance;
            }
        }


        public static T Load()
        {
            T setting = LoadFromResources();

            if (setting == null)
            {
                setting = Create();
            }

            return setting;
        }


        /// <summary>
        /// Does a fresh Resources load each time and does not fill the cached instance.
        /// </summary>
        public static bool Exists()
        {
            T setting = LoadFromResources();

            return setting != null;
        }


        static T LoadFromResources()
        {
            var resourcesPath = GetResourcesPath();

            return Resources.Load(resourcesPath, typeof(T)) as T;
        }


        static string GetResourcesPath()
        {
            // For a type named Foo this yields the path "Settings" combined with "Foo".
            return Path.Combine(SettingsDirectory, typeof(T).Name);
        }


        static T Create()
        {
            return ScriptableObjectCreator.CreateInstance<T>();
        }
    }
}
