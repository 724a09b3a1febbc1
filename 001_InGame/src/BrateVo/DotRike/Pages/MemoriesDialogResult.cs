namespace BrateVo.DotRike.Pages
{
    /// <summary>
    /// The entry chosen in the memories dialog; Cancel when it was closed.
    /// </summary>
    public enum MemoriesDialogResult
    {
        Cancel,
        Achievements,
        BattleRecord,
        EnemyGallery,
        EquipmentGallery,
        History,
        ItemGallery,
        Leaderboards,
        Ranking,
    }
}
