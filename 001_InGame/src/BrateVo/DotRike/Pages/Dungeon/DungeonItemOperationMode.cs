namespace BrateVo.DotRike.Pages.Dungeon
{
    /// <summary>
    /// What an item is chosen for in the dungeon: Normal for the player's own handling of it (use,
    /// throw, put, take, swap), the others for the target of an item whose skill works on another
    /// item.
    /// </summary>
    public enum DungeonItemOperationMode
    {
        Normal,
        IdentifyItem,
        RemoveCurse,
        RepairEquipment,
        RedrawBonusAbility,
        IncreaseUsageCountForWand,
    }
}
