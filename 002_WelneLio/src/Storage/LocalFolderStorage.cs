using System.IO;

namespace WelneLio.Storage
{
    /// <summary>
    /// A directory on this machine. Folders are created when something is written in them.
    /// </summary>
    public class LocalFolderStorage : IStorage
    {
        public string BasePath { get; }

        public LocalFolderStorage(string basePath)
        {
            BasePath = basePath;
        }

        public IStorage OpenFolder(string name)
        {
            return new LocalFolderStorage(Path.Combine(BasePath, name));
        }

        public Stream OpenRead(string name)
        {
            return File.OpenRead(Path.Combine(BasePath, name));
        }

        public Stream OpenWrite(string name)
        {
            Directory.CreateDirectory(BasePath);
            return new FileStream(Path.Combine(BasePath, name), FileMode.Create, FileAccess.Write);
        }

        public bool Exists(string name)
        {
            return File.Exists(Path.Combine(BasePath, name));
        }

        /// <summary>
        /// Deleting a missing file does nothing.
        /// </summary>
        public void Delete(string name)
        {
            var path = Path.Combine(BasePath, name);
            if (File.Exists(path)) File.Delete(path);
        }
    }
}
