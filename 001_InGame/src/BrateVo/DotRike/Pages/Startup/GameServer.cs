namespace BrateVo.DotRike.Pages.Startup
{
    /// <summary>
    /// The server a game start connects to; None plays on this device alone.
    /// </summary>
    public enum GameServer
    {
        None,
    }
}
