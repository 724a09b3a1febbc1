/*
 * Dungeon background music tracks, eight values numbered 0 through 7.
 */
namespace BrateVo.DotRike
{
    public enum DungeonBgmType
    {
        BgmBoss = 0,
        BgmForest = 1,
        BgmIce = 2,
        BgmNormal = 3,
        BgmRemains = 4,
        BgmSatanCastle1 = 5,
        BgmSatanCastle2 = 6,
        BgmVolcano = 7,
    }
}
