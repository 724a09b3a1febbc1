/*
 * Implements the cloud storage interface with one local file, "dotrike_savedata", in a
 * "CloudStorage" folder under Unity's persistent data path. Write, Read and Delete all run
 * synchronously and return an already-completed Task, so awaiting them never yields. Write always
 * reports success. Read reports a failure status with no data when the file is absent; otherwise
 * it returns the whole file, its last write time and an empty description.
 */
using System.IO;
using System.Threading.Tasks;
using WelneLio.Storage;
using UnityEngine;

namespace BrateVo.DotRike
{
    /// <summary>
    /// ローカルファイルのみを想定したクラウドストレージインターフェイス
    /// </summary>
    public class DefaultCloudStorage : ICloudStorage
    {
        private const string CloudFileName = "dotrike_savedata";
        private IStorage _storage;

        public DefaultCloudStorage()
        {
            var basePath = Application.persistentDataPath;
            _storage = new LocalFolderStorage(basePath).OpenFolder("CloudStorage");
        }

        public Task<CloudStorageRequestStatus> Write(byte[] data)
        {
            using (Stream writeStream = _storage.OpenWrite(CloudFileName))
            using (var writer = new BinaryWriter(writeStream))
            {
                writer.Write(data);
            }

            return Task.FromResult(new CloudStorageRequestStatus());
        }

        public Task<CloudStorageReadResult> Read()
        {
            CloudStorageReadResult result = null;
            if (!_storage.Exists(CloudFileName))
            {
                return Task.FromResult(new CloudStorageReadResult(new CloudStorageRequestStatus("ファイルが見つからない")));
            }

            using (Stream readStream = _storage.OpenRead(CloudFileName))
            using (var reader = new BinaryReader(readStream))
            {
                // The whole file is read in one call, so Data holds exactly the stream's length in
                // bytes.
                var data = reader.ReadBytes((int)readStream.Length);
                var time = File.GetLastWriteTime(Path.Combine(((LocalFolderStorage)_storage).BasePath, CloudFileName));
                result = new CloudStorageReadResult(new CloudStorageRequestStatus(), "", time, data);
            }

            return Task.FromResult(result);
        }

        public Task<CloudStorageRequestStatus> Delete()
        {
            _storage.Delete(CloudFileName);
            return Task.FromResult(new CloudStorageRequestStatus());
        }
    }
}
