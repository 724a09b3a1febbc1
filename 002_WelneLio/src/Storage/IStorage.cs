using System.IO;

namespace WelneLio.Storage
{
    /// <summary>
    /// A folder of named files.
    /// </summary>
    public interface IStorage
    {
        IStorage OpenFolder(string name);

        Stream OpenRead(string name);

        /// <summary>
        /// Creates the file, or empties it if it exists.
        /// </summary>
        Stream OpenWrite(string name);

        bool Exists(string name);

        void Delete(string name);
    }
}
