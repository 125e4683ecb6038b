/*
 * Keeps serializable objects as JsonUtility JSON, one file per key under a data path. Overwrite
 * loads a saved object into an existing instance, and leaves the instance as it is when nothing is
 * saved under the key. The key-less calls use the object's type name as the key.
 */
using System.IO;
using UnityEngine;

namespace HyperCasual.Storages
{
    public class ObjectStorage
    {
        /// <summary>
        /// Storage under Application.persistentDataPath.
        /// </summary>
        public static readonly ObjectStorage Default = new ObjectStorage(UnityPersistentDataPath.Instance);

        DataPath dataPath;

        public ObjectStorage(DataPath dataPath)
        {
            this.dataPath = dataPath;
        }

        public void Save(object obj)
        {
            Save(obj.GetType().Name, obj);
        }

        public void Overwrite(object obj)
        {
            Overwrite(obj.GetType().Name, obj);
        }

        public void Save(string key, object obj)
        {
            Directory.CreateDirectory(dataPath.Path);
            File.WriteAllText(GetPath(key), JsonUtility.ToJson(obj));
        }

        public void Overwrite(string key, object obj)
        {
            var path = GetPath(key);
            if (File.Exists(path))
            {
                JsonUtility.FromJsonOverwrite(File.ReadAllText(path), obj);
            }
        }

        public void Remove(string key)
        {
            File.Delete(GetPath(key));
        }

        string GetPath(string key)
        {
            return Path.Combine(dataPath.Path, key + ".json");
        }
    }
}
