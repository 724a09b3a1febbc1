/*
 * Carries five strings describing the build and device, set once by the constructor and read-only
 * afterwards.
 */
namespace BrateVo.DotRike
{
    /// <summary>
    /// The build and device a bug report comes from.
    /// </summary>
    public class DebugInfo
    {
        public string ApplicationVersion { get; private set; }

        public string BuildNumber { get; private set; }

        public string DeviceModel { get; private set; }

        public string OperatingSystem { get; private set; }

        public string MasterVersion { get; private set; }

        /// <summary>
        /// Stores each argument exactly as given; nulls are kept and no value is checked.
        /// </summary>
        public DebugInfo(string applicationVersion, string buildNumber, string deviceModel, string operatingSystem, string masterVersion)
        {
            ApplicationVersion = applicationVersion;
            BuildNumber = buildNumber;
            DeviceModel = deviceModel;
            OperatingSystem = operatingSystem;
            MasterVersion = masterVersion;
        }
    }
}
