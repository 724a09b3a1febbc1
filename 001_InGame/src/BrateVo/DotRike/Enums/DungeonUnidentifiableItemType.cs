/*
 * Kinds of unidentifiable item source in a dungeon. None is 0, the default, and seven kinds
 * follow, numbered 1 to 7.
 */
namespace BrateVo.DotRike
{
    public enum DungeonUnidentifiableItemType
    {
        None = 0,
        GrassBox = 1,
        GrassBoxScrolls = 2,
        ScrollsOffering = 3,
        WeaponAndShieldOffering = 4,
        WeaponShieldAccessoryOffering = 5,
        WeaponShieldAccessoryScrollsOffering = 6,
        WoodenBox = 7,
    }
}
