/*
 * The folder under which storages keep their files.
 */
namespace HyperCasual.Storages
{
    public interface DataPath
    {
        string Path { get; }
    }
}
