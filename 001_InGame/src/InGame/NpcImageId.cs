namespace InGame
{
    /// <summary>
    /// Image ids of the non-player characters that need their own sprite settings.
    /// </summary>
    public enum NpcImageId
    {
        FairyRed = 0,
        FairyBlue = 1,
        FairyQueen = 2,
        Witch = 3,
        Cat = 4,
    }
}
