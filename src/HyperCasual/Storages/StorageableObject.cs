/*
 * Base for serializable objects that write themselves to ObjectStorage.Default and reload into the
 * same instance instead of returning a new one.
 */
using System;
using UnityEngine;

namespace HyperCasual.Storages
{
    [Serializable]
    public abstract class StorageableObject
    {
        protected StorageableObject()
        {
        }

        public void Save()
        {
            ObjectStorage.Default.Save(this);
        }

        public void Load()
        {
            ObjectStorage.Default.Overwrite(this);
        }
    }
}
