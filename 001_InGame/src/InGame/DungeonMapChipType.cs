namespace InGame
{
    /// <summary>
    /// The map chip set a floor is drawn with, by its id.
    /// </summary>
    public enum DungeonMapChipType
    {
        /// <summary>Cave walls with torches.</summary>
        Cave = 0,
        /// <summary>Rock walls folded over a background.</summary>
        Remains = 6,
    }
}
