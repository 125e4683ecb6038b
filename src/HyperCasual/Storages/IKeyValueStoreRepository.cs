/*
 * Hands out the key-value store kept under a name.
 */
namespace HyperCasual.Storages
{
    public interface IKeyValueStoreRepository
    {
        /// <summary>
        /// 指定されたキーに対応したキーバリューストアを取得する.
        /// </summary>
        KeyValueStore Get(string key);
    }
}
