namespace BrateVo.DotRike
{
    /// <summary>
    /// How the adventure result detail dialog was left: closed, or asking to replay the run.
    /// </summary>
    public enum AdventureResultDetailDialogResult
    {
        Close,
        Replay,
    }
}
