/*
 * Something that is set up once by Init and tells whether that has happened.
 */
namespace HyperCasual
{
    public interface IInitializable
    {
        /// <summary>
        /// Sets the object up; later calls do nothing.
        /// </summary>
        void Init();

        bool IsInitialized { get; }
    }
}
