/*
 * Store platforms the client runs on, numbered 0 to 3.
 */
namespace BrateVo.DotRike
{
    public enum ClientPlatformType
    {
        AppStore = 0,
        Google = 1,
        MacAppStore = 2,
        WindowsStore = 3,
    }
}
