/*
 * Kinds of escape from a dungeon, numbered 0 to 6.
 */
namespace BrateVo.DotRike
{
    public enum SkillEscapeDungeonType
    {
        All = 0,
        Equipment = 1,
        Exit = 2,
        Normal = 3,
        ReturnDungeon = 4,
        ReturnFloor = 5,
        WeaponAndShield = 6,
    }
}
