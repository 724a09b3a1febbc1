namespace InGame
{
    /// <summary>
    /// The map chip set a floor is drawn with, by its id.
    /// </summary>
    public enum DungeonMapChipType
    {
        /// <summary>Rock walls folded over a background.</summary>
        Remains = 6,
    }
}
