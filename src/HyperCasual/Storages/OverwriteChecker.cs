/*
 * Decides whether a value passed for a key should replace the one already stored.
 */
namespace HyperCasual.Storages
{
    public interface OverwriteChecker<T>
    {
        /// <summary>
        /// True when passed should replace onStorage.
        /// </summary>
        bool NeedOverwrite(T onStorage, T passed);
    }
}
