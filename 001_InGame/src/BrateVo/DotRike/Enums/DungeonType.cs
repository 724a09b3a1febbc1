/*
 * Dungeon kinds: special dungeon 0, stage 1.
 */
namespace BrateVo.DotRike
{
    public enum DungeonType
    {
        DungeonSpecial = 0,
        Stage = 1,
    }
}
