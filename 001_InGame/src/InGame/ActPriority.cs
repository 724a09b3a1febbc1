namespace InGame
{
    /// <summary>
    /// Highest-priority acts run one at a time before every other group.
    /// </summary>
    public enum ActPriority
    {
        Normal,
        Highest,
    }
}
