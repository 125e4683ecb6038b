/*
 * Named stores of string values that persist themselves through an ObjectStorage. Primitives and
 * strings go in as invariant text and everything else as JsonUtility JSON. The typed getters parse
 * values back and fall back to a default or default(T) when a key is missing or its text does not
 * parse. KeyValueStoreRepository caches one store per name and loads it on first request. Set and
 * Remove mark the store dirty and save at once while AutoSave is on, and Unity serialization goes
 * through parallel key and value lists rebuilt by the callbacks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace HyperCasual.Storages
{
    /// <summary>
    /// ゲームの設定や一時的なデータなどのキーバリューストア.
    /// </summary>
    [Serializable]
    public class KeyValueStore : ISerializationCallbackReceiver
    {
        /// <summary>
        /// Shared by every store and created on first use of Repo.
        /// </summary>
        static KeyValueStoreRepository repository;

        /// <summary>
        /// keys and values are only the serialized form, and index i of one pairs with index i of
        /// the other.
        /// </summary>
        [SerializeField]
        List<string> keys;

        [SerializeField]
        List<string> values;

        /// <summary>
        /// Live data, which every getter and setter works on instead of the lists.
        /// </summary>
        Dictionary<string, string> keyValues = new Dictionary<string, string>();

        /// <summary>
        /// Set by Set and Remove and cleared by Save, Load and RemoveAll, and Save writes only
        /// while it is true.
        /// </summary>
        bool isDirty = false;

        /// <summary>
        /// Store name, used as the key under which storage saves and loads this instance.
        /// </summary>
        string key;

        ObjectStorage storage;

        private KeyValueStore()
        {
        }

        protected internal KeyValueStore(string key, ObjectStorage storage)
        {
            this.key = key;
            this.storage = storage;
            // Stores from this constructor save on every change until AutoSave is turned off.
            AutoSave = true;
        }

        /// <summary>
        /// キーバリューストアのインスタンスを取得する.
        /// </summary>
        /// <param name="key">キーバリューストアのキー.</param>
        /// <returns>指定されたキーに対応するキーバリューストアのインスタンス</returns>
        public static KeyValueStore Get(string key = "DefaultKVS")
        {
            // Repeated calls with the same name return the same cached instance.
            return Repo.Get(key);
        }

        /// <summary>
        /// キーバリューストアのリポジトリインターフェイスを返却する.
        /// </summary>
        /// <value>キーバリューストアのリポジトリインターフェイス</value>
        public static IKeyValueStoreRepository Repo
        {
            get
            {
                // Created lazily with ObjectStorage.Default, so every store from Get uses that
                // storage.
                if (repository == null)
                {
                    repository = new KeyValueStoreRepository(ObjectStorage.Default);
                }

                return repository;
            }
        }

        /// <summary>
        /// AutoSaveを取得/設定する.
        ///
        /// Set/Getのタイミングで、自動的にSave/Loadを実行するならtrue、必要なタイミングでSave/Loadを明示的に実行している場合はfalse.
        /// </summary>
        /// <value>AutoSaveかどうか.</value>
        public bool AutoSave
        {
            get;

            set;
        }

        /// <summary>
        /// デシリアライズ後に呼び出される.
        /// </summary>
        public void OnAfterDeserialize()
        {
            // Clearing first makes a load replace the contents instead of merging. Duplicate keys
            // make Add throw, and values must be at least as long as keys.
            keyValues.Clear();
            for (int i = 0; i < keys.Count; i++)
            {
                keyValues.Add(keys[i], values[i]);
            }
        }

        /// <summary>
        /// シリアライズ前に呼び出される.
        /// </summary>
        public void OnBeforeSerialize()
        {
            // New lists are built on each serialization, in the dictionary's enumeration order.
            keys = new List<string>();
            values = new List<string>();

            foreach (var pair in keyValues)
            {
                keys.Add(pair.Key);
                values.Add(pair.Value);
            }
        }

        /// <summary>
        /// キーに指定した値をセットする.
        /// セットされた値は自動的に保存される.
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="value">値</param>
        /// <typeparam name="T">格納される型</typeparam>
        public void Set<T>(string key, T value)
        {
            // Set("level", 3) stores "3" and Set("sound", true) stores "True", which GetInt and
            // GetBool parse back.
            if (typeof(T).IsPrimitive || typeof(T) == typeof(string))
            {
                keyValues[key] = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            else
            {
                // Other types become JSON, so they must be types JsonUtility can serialize, and
                // Get<T> reads them back.
                keyValues[key] = JsonUtility.ToJson(value);
            }
            // The store is marked dirty before saving because Save writes nothing while the flag
            // is clear.
            isDirty = true;

            if (AutoSave)
            {
                Save();
            }
        }

        /// <summary>
        /// キーに対応しているint型の値を取得する.
        /// </summary>
        /// <param name="key">取得する値のキー</param>
        /// <param name="defaultValue">指定したキーに対応する値がを保持していない場合、返却されるデフォルト値</param>
        /// <returns>指定したキーに対応する値</returns>
        public int GetInt(string key, int defaultValue = 0)
        {
            string result = null;
            // A missing key and unparsable text both yield the default, so a stored "abc" returns
            // defaultValue.
            if (!keyValues.TryGetValue(key, out result))
            {
                return defaultValue;
            }
            int value;
            if (int.TryParse(result, out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// キーに対応しているstring型の値を取得する.
        /// </summary>
        /// <param name="key">取得する値のキー</param>
        /// <param name="defaultValue">指定したキーに対応する値がを保持していない場合、返却されるデフォルト値</param>
        /// <returns>指定したキーに対応する値</returns>
        public string GetString(string key, string defaultValue = null)
        {
            string value = null;
            // The raw stored text is returned, so an object set through Set<T> comes back as its
            // JSON.
            if (keyValues.TryGetValue(key, out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// キーに対応しているfloat型の値を取得する.
        /// </summary>
        /// <param name="key">取得する値のキー</param>
        /// <param name="defaultValue">指定したキーに対応する値がを保持していない場合、返却されるデフォルト値</param>
        /// <returns>指定したキーに対応する値</returns>
        public float GetFloat(string key, float defaultValue = 0.0f)
        {
            string result = null;
            if (!keyValues.TryGetValue(key, out result))
            {
                return defaultValue;
            }
            var value = 0f;
            if (float.TryParse(result, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// キーに対応しているbool型の値を取得する.
        /// </summary>
        /// <param name="key">取得する値のキー</param>
        /// <param name="defaultValue">指定したキーに対応する値がを保持していない場合、返却されるデフォルト値</param>
        /// <returns>指定したキーに対応する値</returns>
        public bool GetBool(string key, bool defaultValue = false)
        {
            string result = null;
            if (!keyValues.TryGetValue(key, out result))
            {
                return defaultValue;
            }
            bool value;
            // bool.TryParse ignores case, so the "True" written by Set<bool> reads back as true.
            if (bool.TryParse(result, out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// キーに紐づく値を取得する.
        /// </summary>
        /// <param name="key">キー</param>
        /// <typeparam name="T">値の型</typeparam>
        /// <returns>指定した型に変換された値</returns>
        public T Get<T>(string key)
        {
            // A missing key returns default(T) without logging, and a parse failure logs the
            // exception and also returns default(T).
            if (keyValues.ContainsKey(key))
            {
                var type = typeof(T);
                // Only int, long, float, double and bool are parsed, and other primitives such as
                // byte or char log an error and return default(T).
                if (type.IsPrimitive)
                {
                    try
                    {
                        if (type == typeof(int))
                        {
                            return (T)(object)(int.Parse(keyValues[key]));
                        }
                        else if (type == typeof(long))
                        {
                            return (T)(object)(long.Parse(keyValues[key]));
                        }
                        else if (type == typeof(float))
                        {
                            return (T)(object)(float.Parse(keyValues[key], CultureInfo.InvariantCulture));
                        }
                        else if (type == typeof(double))
                        {
                            return (T)(object)(double.Parse(keyValues[key], CultureInfo.InvariantCulture));
                        }
                        else if (type == typeof(bool))
                        {
                            return (T)(object)(bool.Parse(keyValues[key]));
                        }

                        Debug.LogError("Unsupported primitive type:" + type);
                        return default(T);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        return default(T);
                    }
                }
                else if (type == typeof(string))
                {
                    return (T)(object)(keyValues[key]);
                }

                // Any type that is neither primitive nor string is read as JsonUtility JSON.
                try
                {
                    return JsonUtility.FromJson<T>(keyValues[key]);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    return default(T);
                }
            }
            return default(T);
        }

        /// <summary>
        /// 複数キーの一括保存スコープを設定する.
        ///
        /// scopeで指定した処理内で複数キーに対してSet()を呼び出した場合、自動保存されなくなる。
        /// scope内のSet()の完了後に、一度だけ保存処理が実行され、自動保存の設定は元に戻る.
        /// 複数キーの設定前のロードで呼び出す場合、内部でsaveしないので、
        /// 複数キーに対してgetを呼ぶ場合、自動ロードがオンでも、呼び出し前に手動ロードする必要がある。
        /// </summary>
        /// <param name="scope">一括保存スコープで実行される処理</param>
        public void SetMultiKeysScope(Action scope)
        {
            // With AutoSave on, it is switched off so each Set inside scope only marks the store
            // dirty, then one Save writes all changes and AutoSave is restored. With AutoSave off,
            // the scope still ends with a Save.
            if (AutoSave)
            {
                AutoSave = false;
                scope.Invoke();
                Save();
                AutoSave = true;
            }
            else
            {
                scope.Invoke();
                Save();
            }
        }

        /// <summary>
        /// キーの一覧を返却する.
        /// </summary>
        /// <value>キーのリスト</value>
        public IEnumerator<string> Keys
        {
            get
            {
                // Enumerates the live dictionary, so setting or removing keys while iterating
                // makes the enumerator throw.
                return keyValues.Keys.GetEnumerator();
            }
        }

        /// <summary>
        /// 指定されたキーが登録されているかどうかを判定する.
        /// </summary>
        /// <param name="key">キー.</param>
        /// <returns>指定されたキーが登録されていればtrue</returns>
        public bool HasKey(string key)
        {
            return (keyValues.ContainsKey(key));
        }

        /// <summary>
        /// キーバリューストアから指定されたキーを削除し、削除が成功したかどうかを示す値を返却する.
        /// </summary>
        /// <param name="key">削除するキー</param>
        /// <returns>削除に成功した場合: true。それ以外の場合: false</returns>
        public bool Remove(string key)
        {
            // An absent key changes nothing and triggers no save.
            if (keyValues.ContainsKey(key))
            {
                keyValues.Remove(key);
                isDirty = true;
                if (AutoSave)
                {
                    Save();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 永続層へキーバリューストアへの変更を通知する.
        /// </summary>
        public void Save()
        {
            // A clean store skips the write, so calling Save repeatedly does no extra storage
            // work.
            if (isDirty)
            {
                storage.Save(key, this);
                isDirty = false;
            }
        }

        /// <summary>
        /// 永続層からデータをキーバリューストアに反映する.
        /// </summary>
        public void Load()
        {
            if (isDirty)
            {
                // Unsaved changes are only reported, and the load below still proceeds and clears
                // the dirty flag.
                Debug.LogFormat("KVS:{0} is marked dirty", this.key);
            }
            storage.Overwrite(this.key, this);
            isDirty = false;
        }

        /// <summary>
        /// キーバリューストアのキーを全て削除する.
        /// </summary>
        public void RemoveAll()
        {
            Debug.Log("Remove all keys of KVS:" + key);
            // Clears memory and the persisted entry together, and with nothing left to write the
            // dirty flag is cleared.
            keyValues.Clear();
            storage.Remove(key);
            isDirty = false;
        }
    }

    /// <summary>
    /// デフォルトのキーバリューストアリポジトリの実装.
    /// </summary>
    public class KeyValueStoreRepository : IKeyValueStoreRepository
    {
        private ObjectStorage objectStorage;

        /// <summary>
        /// One store per name, created lazily by Get.
        /// </summary>
        private Dictionary<string, KeyValueStore> keyValueStores;

        /// <summary>
        /// キーバリューストアのリポジトリをコンストラクタ.
        /// </summary>
        /// <param name="objectStorage">オブジェクトストレージ</param>
        public KeyValueStoreRepository(ObjectStorage objectStorage)
        {
            this.objectStorage = objectStorage;
        }

        /// <summary>
        /// 指定されたキーに対応したキーバリューストアを取得する.
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>指定されたキーのキーバリューストア</returns>
        public KeyValueStore Get(string key)
        {
            if (keyValueStores == null)
            {
                keyValueStores = new Dictionary<string, KeyValueStore>();
            }

            if (keyValueStores.ContainsKey(key))
            {
                return keyValueStores[key];
            }

            // A new store is loaded before it is cached, so the first Get returns persisted data
            // and later Gets reuse it without reloading.
            var kvs = new KeyValueStore(key, objectStorage);
            kvs.Load();
            keyValueStores[key] = kvs;
            return kvs;
        }
    }
}
