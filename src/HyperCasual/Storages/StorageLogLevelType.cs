/*
 * How much the storages log: Info logs nothing extra, Log also logs each value written.
 */
namespace HyperCasual.Storages
{
    public enum StorageLogLevelType
    {
        Info,
        Log
    }
}
