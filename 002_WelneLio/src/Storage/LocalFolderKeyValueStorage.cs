using System.IO;
using System.Text;

namespace WelneLio.Storage
{
    /// <summary>
    /// Key-value storage in a folder: one UTF-8 text file per key, named after the key.
    /// </summary>
    public class LocalFolderKeyValueStorage : IKeyValueStorage
    {
        private readonly IStorage _folder;

        public LocalFolderKeyValueStorage(IStorage folder)
        {
            _folder = folder;
        }

        public string Read(string key)
        {
            if (!_folder.Exists(key)) return null;
            using (var reader = new StreamReader(_folder.OpenRead(key), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public void Write(string key, string value)
        {
            using (var writer = new StreamWriter(_folder.OpenWrite(key), new UTF8Encoding(false)))
            {
                writer.Write(value);
            }
        }
    }
}
