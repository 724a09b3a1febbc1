/*
 * Supplies the full set of eight directions, in clockwise order from North, plus random picks from
 * that set using the caller's RandomBase.
 */
using WelneLio.Randoms;
using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// Dirに対する拡張
    /// </summary>
    public static class Dirs
    {
        /// <summary>
        /// すべての方向
        /// </summary>
        public static Dir[] All =>
            new[]
            {
                Dir.North,
                Dir.NorthEast,
                Dir.East,
                Dir.SouthEast,
                Dir.South,
                Dir.SouthWest,
                Dir.West,
                Dir.NorthWest
            };

        /// <summary>
        /// 方向をランダムにする
        /// </summary>
        public static Dir[] RandomDirs(RandomBase random)
        {
            // Shuffles a fresh copy, and the randomness comes only from the given generator.
            return All.InplaceShuffle(random);
        }

        /// <summary>
        /// ランダムで一つの方向を返す
        /// </summary>
        public static Dir RandomDir(RandomBase random)
        {
            return All.Choose(random);
        }
    }
}
