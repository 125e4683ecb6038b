/*
 * Keeps objects and flags in UnityEngine.PlayerPrefs, encrypted. An object is written as
 * JsonUtility JSON, encrypted with AES under a key fixed in this class and stored as a base64
 * string. Loading a key that was never saved gives null for objects and the default for flags.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace IOUtility
{
    public static class PlayerPrefs
    {
        static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("HyperCasual.IOUtility.PlayerPrefs"));
        static readonly byte[] IV = MD5.HashData(Key);

        public static void SaveEncryptedObject(string key, object obj)
        {
            SaveEncryptedString(key, JsonUtility.ToJson(obj));
        }

        public static T LoadEncryptedObject<T>(string key)
        {
            var json = LoadEncryptedString(key);
            return json == null ? default : JsonUtility.FromJson<T>(json);
        }

        public static void DeleteEncryptedKey(string key)
        {
            UnityEngine.PlayerPrefs.DeleteKey(key);
        }

        public static void SaveEncryptedBool(string key, bool value)
        {
            SaveEncryptedString(key, value.ToString());
        }

        public static bool LoadEncryptedBool(string key, bool defaultValue)
        {
            var text = LoadEncryptedString(key);
            return text == null ? defaultValue : bool.Parse(text);
        }

        static void SaveEncryptedString(string key, string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                var encrypted = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), IV);
                UnityEngine.PlayerPrefs.SetString(key, Convert.ToBase64String(encrypted));
            }
        }

        static string LoadEncryptedString(string key)
        {
            if (!UnityEngine.PlayerPrefs.HasKey(key))
            {
                return null;
            }
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                var encrypted = Convert.FromBase64String(UnityEngine.PlayerPrefs.GetString(key));
                return Encoding.UTF8.GetString(aes.DecryptCbc(encrypted, IV));
            }
        }
    }
}
