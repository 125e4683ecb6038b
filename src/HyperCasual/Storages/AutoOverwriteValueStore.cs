/*
 * Wraps a KeyValueStore so that a write goes through only when the key is new or a checker
 * approves replacing the old value, which suits best scores and similar values that should only
 * improve. A checker registered for a key takes precedence over the default for the value's type.
 * Defaults for int, long, float, double and string are set up at construction. Every accepted
 * write saves the store at once, and Set reports whether it wrote.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HyperCasual.Storages
{
    /// <summary>
    /// このKeyValueStoreはデータの保存はされますが、上書きは特定の条件でのみ行われます
    /// 実績やハイスコア、エクスペリエンスのような単純な条件付けはここで設定します
    /// </summary>
    public class AutoOverwriteValueStore
    {
        static AutoOverwriteValueStore defaultInstance = null;
        KeyValueStore keyValueStore;
        Dictionary<string, object> overwriteCheckers = new Dictionary<string, object>();
        Dictionary<Type, object> defaultChckers = new Dictionary<Type, object>();

        public AutoOverwriteValueStore(KeyValueStore kvs)
        {
            keyValueStore = kvs;
            SetDefaultChecker<int>(OverwriteCheckers.IntGreater);
            SetDefaultChecker<long>(OverwriteCheckers.LongGreater);
            SetDefaultChecker<float>(OverwriteCheckers.FloatGreater);
            SetDefaultChecker<double>(OverwriteCheckers.DoubleGreater);
            SetDefaultChecker<string>(OverwriteCheckers.StringNotSame);
        }

        /// <summary>
        /// Created on first use over the store named DefaultKVS, then shared.
        /// </summary>
        public static AutoOverwriteValueStore Default
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new AutoOverwriteValueStore(KeyValueStore.Get("DefaultKVS"));
                }
                return defaultInstance;
            }
        }

        /// <summary>
        /// デフォルトで使われるCheckerを登録する
        /// </summary>
        public void SetDefaultChecker<T>(OverwriteChecker<T> checker)
        {
            defaultChckers[typeof(T)] = checker;
        }

        /// <summary>
        /// 特定のキーに関して、特定の条件を登録する
        /// </summary>
        public void RegisterChecker<T>(string key, OverwriteChecker<T> checker)
        {
            // Stored untyped, so a later Set with a different T for this key finds no usable
            // checker.
            overwriteCheckers[key] = checker;
        }

        public T Get<T>(string key)
        {
            return keyValueStore.Get<T>(key);
        }

        public bool Set<T>(string key, T v)
        {
            OverwriteChecker<T> checker = null;
            if (overwriteCheckers.ContainsKey(key))
            {
                // The cast yields null when the key's checker was registered for another type, and
                // in that case there is no fallback to the type default.
                checker = overwriteCheckers[key] as OverwriteChecker<T>;
            }
            else
            {
                checker = GetDefaultChecker<T>();
            }

            return Set(key, v, checker);
        }

        public bool Set<T>(string key, T v, OverwriteChecker<T> checker)
        {
            if (checker == null)
            {
                // Thrown both for a type mismatch and for a type with no default checker, for
                // example when setting a bool on a key without its own checker.
                throw new Exception("OverwriterChcker's type and passed value type aren't match'");
            }

            if (!keyValueStore.HasKey(key))
            {
                if (StorageLogLevel.LogLevel == StorageLogLevelType.Log)
                {
                    Debug.LogFormat("Save value for {0} to {1}", key, v);
                }
                keyValueStore.Set(key, v);
                keyValueStore.Save();
                return true;
            }

            T oldValue = keyValueStore.Get<T>(key);

            // The checker receives the old value first. For example, if it approves only larger
            // values, a stored 10 stays when 8 is passed and Set returns false.
            if (checker.NeedOverwrite(oldValue, v))
            {
                if (StorageLogLevel.LogLevel == StorageLogLevelType.Log)
                {
                    Debug.LogFormat("Update value for {0} to {1}", key, v);
                }
                keyValueStore.Set(key, v);
                keyValueStore.Save();
                return true;
            }

            return false;
        }

        public bool Remove(string key)
        {
            return keyValueStore.Remove(key);
        }

        private OverwriteChecker<T> GetDefaultChecker<T>()
        {
            if (defaultChckers.ContainsKey(typeof(T)))
            {
                return defaultChckers[typeof(T)] as OverwriteChecker<T>;
            }

            return null;
        }

        public void RemoveAll()
        {
            // Clears the whole underlying store, including keys written to it by other code.
            keyValueStore.RemoveAll();
        }
    }
}
