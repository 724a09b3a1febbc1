using WelneLio.Randoms;

namespace InGame
{
    /// <summary>
    /// Picks the chips that vary over a floor: now and then a front wall carries a torch, or on the remains
    /// chip set a folded wall.
    /// </summary>
    public class VariationMapChipResolver
    {
        const int FloorMapChipId = 0;
        const int FrontWallMapChipId = 25;
        const int VariantFrontWallMapChipId = 84;
        const int WallMapChipIdSurroundByWalls = 14;

        readonly DungeonMapChipType _mapChipType;
        readonly RandomBase _random;

        public VariationMapChipResolver(DungeonMapChipType mapChipType, RandomBase random)
        {
            _mapChipType = mapChipType;
            _random = random;
        }

        public int GetFloorMapChipId()
        {
            return FloorMapChipId;
        }

        /// <summary>
        /// One front wall in eight varies; on the remains chip set one in three.
        /// </summary>
        public int GetFrontWallMapChipId()
        {
            var chance = _mapChipType == DungeonMapChipType.Remains ? 3 : 8;
            return _random.Next(chance) == 0 ? VariantFrontWallMapChipId : FrontWallMapChipId;
        }

        public int GetWallMapChipIdSurroundByWalls()
        {
            return WallMapChipIdSurroundByWalls;
        }
    }
}
