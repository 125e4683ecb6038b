/*
 * Holds one mutable LogLevel setting shared by the whole program, starting at Info.
 */
namespace HyperCasual.Storages
{
    public static class StorageLogLevel
    {
        public static StorageLogLevelType LogLevel = StorageLogLevelType.Info;

    }
}
