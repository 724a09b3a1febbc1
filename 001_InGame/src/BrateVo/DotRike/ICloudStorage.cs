using System.Threading.Tasks;

namespace BrateVo.DotRike
{
    /// <summary>
    /// Where the save's backup is kept outside this device.
    /// </summary>
    public interface ICloudStorage
    {
        Task<CloudStorageRequestStatus> Write(byte[] data);

        Task<CloudStorageReadResult> Read();

        Task<CloudStorageRequestStatus> Delete();
    }
}
