/*
 * Unlock conditions; StageProgress and OtherExpedition alias Dungeon and Expedition.
 */
namespace BrateVo.DotRike
{
    public enum UnlockConditionType
    {
        Paid = 0,
        Dungeon = 1,
        Expedition = 2,
        StageProgress = Dungeon,
        OtherExpedition = Expedition,
    }
}
