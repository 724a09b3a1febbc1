/*
 * Holds a floor scan result as three read-only arrays (locations, cell characters and enemies),
 * each stored as given by the constructor.
 */
using BrateVo.DotRike;

namespace InGame
{
    public class FloorScanResult
    {
        public Loc[] Locs { get; private set; }
        public char[] Cells { get; private set; }
        public Enemy[] Enemies { get; private set; }

        public FloorScanResult(Loc[] locs, char[] cells, Enemy[] enemies)
        {
            Locs = locs;
            Cells = cells;
            Enemies = enemies;
        }
    }
}
