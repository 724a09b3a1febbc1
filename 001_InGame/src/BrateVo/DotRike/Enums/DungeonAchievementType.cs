/*
 * Kinds of dungeon achievement, from plain clear to target-time clear.
 */
namespace BrateVo.DotRike
{
    public enum DungeonAchievementType
    {
        Clear = 0,
        SpecialClear = 1,
        SpecialClearFromCheckpoint = 2,
        TargetTimeClear = 3,
    }
}
