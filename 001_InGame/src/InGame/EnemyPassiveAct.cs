namespace InGame
{
    /// <summary>
    /// The reaction an enemy has queued after being hit, run by the main system between acts.
    /// </summary>
    public enum EnemyPassiveAct
    {
        None,
        Blast,
        Division,
        Warp,
    }
}
