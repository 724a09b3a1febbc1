/*
 * Picks a tile number for a map cell by matching the cell's 3x3 neighbourhood against fixed
 * pattern tables. Each lookup walks one table in list order and returns the first entry whose nine
 * values agree with the caller's array at every position that is not the wildcard -1. The caller
 * must pass at least nine values, in the same order the patterns use. Wall lookups hand two cases
 * to a VariationMapChipResolver, water lookups fall back to 9, and mini-map lookups return a
 * number with a rotation, or null. The four tables are assigned only in the static constructor.
 */
using System.Collections.Generic;

namespace InGame {
  public static class MapChipUtils {
    /// <summary>
    /// One table entry: the tile number returned on a match and its nine-value pattern, where -1
    /// accepts any value at that position.
    /// </summary>
    struct MapChip {
      public int no;
      public int[] neighbors;
      public MapChip(int no, int[] neighbors) {
        this.no = no;
        this.neighbors = neighbors;
      }
    }
    /// <summary>
    /// Result of a mini-map lookup: a tile number paired with a rotation. The floor table uses 0,
    /// 90, 180 and 270, and the water table uses only 0. Both properties can only be set through
    /// the constructor.
    /// </summary>
    public struct MiniMapId {
      public int no { get; private set; }
      public float rot { get; private set; }
      public MiniMapId(int no, float rot) {
        this.no = no;
        this.rot = rot;
      }
    }
    /// <summary>
    /// Mini-map table entry, matched by the same pattern rule as MapChip, but a match yields the
    /// whole MiniMapId rather than a bare number.
    /// </summary>
    public struct MiniMapChip {
      public MiniMapId id  { get; private set; }
      public int[] neighbors { get; private set; }
      public MiniMapChip(int no, float rot, int[] neighbors) {
        id = new MiniMapId(no, rot);
        this.neighbors = neighbors;
      }
    }

    /// <summary>
    /// Wildcard in a pattern: a position holding this value matches whatever the caller passes
    /// there. The water table writes it as the literal -1, which is the same value and behaves
    /// identically.
    /// </summary>
    const int x = -1;

    /// <summary>
    /// Pattern tables, filled by the static constructor. List order is search order, so when two
    /// patterns fit the same neighbourhood the earlier entry wins.
    /// </summary>
    static List<MapChip> _walls;
    static List<MapChip> _waters;
    static List<MiniMapChip> _miniMapFloor;
    static List<MiniMapChip> _miniMapWater;

    /// <summary>
    /// Every water pattern requires the centre value 1, so a neighbourhood with any other centre
    /// value always falls through to the fallback 9.
    /// </summary>
    public static int GetWaterMapChipNo(int[] neighbors) {
      for (var i = 0; i < _waters.Count; i++) {
        var chip = _waters[i];
        bool isEnable = true;
        for (var j = 0; j < chip.neighbors.Length; j++) {
          // A position passes when the pattern holds the wildcard or the same value. A single
          // mismatch rejects the entry, and the outer loop moves on to the next one.
          if (chip.neighbors[j] == x || chip.neighbors[j] == neighbors[j]) {
            continue;
          }
          isEnable = false;
          break;
        }
        if (isEnable) {
          return chip.no;
        }
      }
      // Fallback number when no water pattern fits.
      return 9;
    }
    /// <summary>
    /// Runs the same first-match search over the wall table. Example: 1,1,1 / 1,1,1 / 1,0,1 fails
    /// tile 24 at position 7, then fits tile 25, so the resolver's front-wall id is returned.
    /// </summary>
    public static int GetWallMapChipNo(int[] neighbors, int mapChipId, VariationMapChipResolver variationMapChipResolver) {
      for (var i = 0; i < _walls.Count; i++) {
        var chip = _walls[i];
        bool isEnable = true;
        for (var j = 0; j < chip.neighbors.Length; j++) {
          if (chip.neighbors[j] == x || chip.neighbors[j] == neighbors[j]) {
            continue;
          }
          isEnable = false;
          break;
        }
        if (isEnable) {
          // The number 25 is not returned directly; a match on it is replaced by whatever the
          // resolver supplies.
          if (chip.no == 25) {
            // 前面の壁
            return variationMapChipResolver.GetFrontWallMapChipId();
          }
          return chip.no;
        }
      }
      // Reached when no wall pattern fits. This includes any neighbourhood whose centre is not 1,
      // since every wall pattern requires 1 there.
      return variationMapChipResolver.GetWallMapChipIdSurroundByWalls();
    }
    /// <summary>
    /// Uses the water table when data is '~' and the floor table for any other character, then
    /// returns the first matching MiniMapId, or null. Every mini-map pattern requires the centre
    /// value 0. Example with the floor table: 0,1,0 / 0,0,0 / 0,0,0 fails the first entry at
    /// position 0 and fits the second, giving number 1 with rotation 0.
    /// </summary>
    public static MiniMapId? GetMiniMapFloorChipNo(int[] neighbors, char data) {
      var chipList = data == '~' ? _miniMapWater : _miniMapFloor;
      for (var i = 0; i < chipList.Count; i++) {
        var chip = chipList[i];
        bool isEnable = true;
        for (var j = 0; j < chip.neighbors.Length; j++) {
          if (chip.neighbors[j] == x || chip.neighbors[j] == neighbors[j]) {
            continue;
          }
          isEnable = false;
          break;
        }
        if (isEnable) {
          return chip.id;
        }
      }
      return null;
    }

    /// <summary>
    /// C# runs a static constructor before the first access to any static member, so the three
    /// lookup methods see filled tables.
    /// </summary>
    static MapChipUtils() {
      // Wall table. Positions left as x accept either value, so a match on 25 needs only position
      // 7 to be 0 with the top two rows all 1.
      _walls = new List<MapChip>() {
        new MapChip(24, new int[] {
          1, 1, 1,
          1, 1, 1,
          1, 1, 0,
        }),
        new MapChip(25, new int[] {
          1, 1, 1,
          1, 1, 1,
          x, 0, x,
        }),
        new MapChip(26, new int[] {
          1, 1, 1,
          1, 1, 1,
          0, 1, 1,
        }),
        new MapChip(36, new int[] {
          1, 1, x,
          1, 1, 0,
          1, 1, x,
        }),
        new MapChip(38, new int[] {
          x, 1, 1,
          0, 1, 1,
          x, 1, 1,
        }),
        new MapChip(48, new int[] {
          1, 1, 0,
          1, 1, 1,
          1, 1, 1,
        }),
        new MapChip(49, new int[] {
          x, 0, x,
          1, 1, 1,
          1, 1, 1,
        }),
        new MapChip(50, new int[] {
          0, 1, 1,
          1, 1, 1,
          1, 1, 1,
        }),
        new MapChip(61, new int[] {
          x, 0, 0,
          1, 1, 0,
          1, 1, x,
        }),
        new MapChip(60, new int[] {
          0, 0, x,
          0, 1, 1,
          x, 1, 1,
        }),
        new MapChip(73, new int[] {
          1, 1, x,
          1, 1, 0,
          x, 0, 0,
        }),
        new MapChip(72, new int[] {
          x, 1, 1,
          0, 1, 1,
          0, 0, x,
        }),
      };
      // Water table. An all-ones neighbourhood first fits entry 88, because every earlier entry
      // requires a 0 somewhere.
      _waters = new List<MapChip>() {
        new MapChip(3, new int[] {
          -1, 0, -1,
          0, 1, 0,
          -1, 0, -1,
        }),
        new MapChip(6, new int[] {
          0, 1, 1,
          1, 1, 1,
          1, 1, 0,
        }),
        new MapChip(7, new int[] {
          1, 1, 0,
          1, 1, 1,
          0, 1, 0,
        }),
        new MapChip(8, new int[] {
          0, 1, 1,
          1, 1, 1,
          0, 1, 0,
        }),
        new MapChip(15, new int[] {
          -1, 0, -1,
          0, 1, 0,
          -1, 1, -1,
        }),
        new MapChip(16, new int[] {
          -1, 0, -1,
          0, 1, 1,
          -1, 0, -1,
        }),
        new MapChip(17, new int[] {
          -1, 0, -1,
          1, 1, 0,
          -1, 0, -1,
        }),
        new MapChip(18, new int[] {
          1, 1, 0,
          1, 1, 1,
          0, 1, 1,
        }),
        new MapChip(19, new int[] {
          0, 1, 0,
          1, 1, 1,
          1, 1, 0,
        }),
        new MapChip(20, new int[] {
          0, 1, 0,
          1, 1, 1,
          0, 1, 1,
        }),
        new MapChip(27, new int[] {
          -1, 1, -1,
          0, 1, 0,
          -1, 0, -1,
        }),
        new MapChip(28, new int[] {
          -1, 1, -1,
          0, 1, 0,
          -1, 1, -1,
        }),
        new MapChip(29, new int[] {
          -1, 0, -1,
          1, 1, 1,
          -1, 0, -1,
        }),
        new MapChip(30, new int[] {
          1, 1, 1,
          1, 1, 1,
          1, 1, 0,
        }),
        new MapChip(31, new int[] {
          1, 1, 1,
          1, 1, 1,
          0, 1, 0,
        }),
        new MapChip(32, new int[] {
          1, 1, 1,
          1, 1, 1,
          0, 1, 1,
        }),
        new MapChip(39, new int[] {
          -1, 0, -1,
          0, 1, 1,
          -1, 1, 0,
        }),
        new MapChip(40, new int[] {
          -1, 0, -1,
          1, 1, 1,
          0, 1, 0,
        }),
        new MapChip(41, new int[] {
          -1, 0, -1,
          1, 1, 0,
          0, 1, -1,
        }),
        new MapChip(42, new int[] {
          1, 1, 0,
          1, 1, 1,
          1, 1, 0,
        }),
        new MapChip(44, new int[] {
          0, 1, 1,
          1, 1, 1,
          0, 1, 1,
        }),
        new MapChip(51, new int[] {
          -1, 1, 0,
          0, 1, 1,
          -1, 1, 0,
        }),
        new MapChip(52, new int[] {
          0, 1, 0,
          1, 1, 1,
          0, 1, 0,
        }),
        new MapChip(53, new int[] {
          0, 1, -1,
          1, 1, 0,
          0, 1, -1,
        }),
        new MapChip(54, new int[] {
          1, 1, 0,
          1, 1, 1,
          1, 1, 1,
        }),
        new MapChip(55, new int[] {
          0, 1, 0,
          1, 1, 1,
          1, 1, 1,
        }),
        new MapChip(56, new int[]{
          0, 1, 1,
          1, 1, 1,
          1, 1, 1,
        }),
        new MapChip(63, new int[] {
          -1, 1, 0,
          0, 1, 1,
          -1, 0, -1,
        }),
        new MapChip(64, new int[] {
          0, 1, 0,
          1, 1, 1,
          -1, 0, -1,
        }),
        new MapChip(65, new int[] {
          0, 1, -1,
          1, 1, 0,
          -1, 0, -1,
        }),
        new MapChip(75, new int[] {
          -1, 0, -1,
          0, 1, 1,
          -1, 1, 1,
        }),
        new MapChip(76, new int[] {
          -1, 0, -1,
          1, 1, 1,
          1, 1, 1,
        }),
        new MapChip(77, new int[] {
          -1, 0, -1,
          1, 1, 0,
          1, 1, -1,
        }),
        new MapChip(87, new int[] {
          -1, 1, 1,
          0, 1, 1,
          -1, 1, 1,
        }),
        new MapChip(88, new int[] {
          1, 1, 1,
          1, 1, 1,
          1, 1, 1,
        }),
        new MapChip(89, new int[]{
          1, 1, x,
          1, 1, 0,
          1, 1, x
        }),
        new MapChip(99, new int[] {
          -1, 1, 1,
          0, 1, 1,
          -1, 0, -1,
        }),
        new MapChip(100, new int[] {
          1, 1, 1,
          1, 1, 1,
          -1, 0, -1,
        }),
        new MapChip(101, new int[]{
          1, 1, -1,
          1, 1, 0,
          -1, 0, -1
        }),
        new MapChip(110, new int[] {
          -1, 0, -1,
          1, 1, 1,
          1, 1, 0,
        }),
        new MapChip(111, new int[] {
          -1, 0, -1,
          1, 1, 1,
          0, 1, 1,
        }),
        new MapChip(112, new int[] {
          -1, 1, 1,
          0, 1, 1,
          -1, 1, 0,
        }),
        new MapChip(113, new int[]{
          1, 1, -1,
          1, 1, 0,
          0, 1, -1
        }),
        new MapChip(122, new int[] {
          1, 1, 0,
          1, 1, 1,
          -1, 0, -1,
        }),
        new MapChip(123, new int[] {
          0, 1, 1,
          1, 1, 1,
          -1, 0, -1,
        }),
        new MapChip(124, new int[]{
          -1, 1, 0,
          0, 1, 1,
          -1, 1, 1
        }),
        new MapChip(125, new int[]{
          0, 1, -1,
          1, 1, 0,
          1, 1, -1
        })
      };

      // Floor mini-map table. Number 1 appears at 0, 90, 270 and 180 with its single required 1 on
      // the top, left, right and bottom side respectively. The final entry requires all four sides
      // to be 0, so it catches neighbourhoods with no orthogonal 1.
      _miniMapFloor = new List<MiniMapChip>() {
        new MiniMapChip(3, 90, new int[] {
            1, 1, x,
            1, 0, x,
            x, 0, x
        }),
        new MiniMapChip(1, 0, new int[] {
            x, 1, x,
            0, 0, 0,
            x, 0, x
        }),
        new MiniMapChip(3, 0, new int[] {
            x, 1, 1,
            0, 0, 1,
            x, 0, x
        }),
        new MiniMapChip(1, 90, new int[] {
            x, 0, x,
            1, 0, 0,
            x, 0, x
        }),
        new MiniMapChip(1, 270, new int[] {
            x, 0, x,
            0, 0, 1,
            x, 0, x
        }),
        new MiniMapChip(3, 180, new int[] {
            x, 0, x,
            1, 0, x,
            1, 1, x
        }),
        new MiniMapChip(1, 180, new int[] {
            x, 0, x,
            0, 0, 0,
            x, 1, x
        }),
        new MiniMapChip(3, 270, new int[] {
            x, 0, x,
            0, 0, 1,
            x, 1, 1
        }),
        new MiniMapChip(2, 0, new int[] {
            x, 1, x,
            0, 0, 0,
            x, 1, x
        }),
        new MiniMapChip(2, 90, new int[] {
            x, 0, x,
            1, 0, 1,
            x, 0, x
        }),
        new MiniMapChip(0, 0, new int[] {
            x, 1, x,
            1, 0, 1,
            x, 0, x
        }),
        new MiniMapChip(0, 90, new int[] {
            x, 1, x,
            1, 0, 0,
            x, 1, x
        }),
        new MiniMapChip(0, 180, new int[] {
            x, 0, x,
            1, 0, 1,
            x, 1, x
        }),
        new MiniMapChip(0, 270, new int[] {
            x, 1, x,
            0, 0, 1,
            x, 1, x
        }),
        new MiniMapChip(0, 0, new int[] {
            x, 0, x,
            0, 0, 0,
            x, 0, x
        }),
      };

      // Water mini-map table. Its first ten patterns repeat the floor table's first ten in the
      // same order, but yield numbers 1 to 10 instead of number-rotation pairs. The last five all
      // yield number 0 with rotation 0.
      _miniMapWater = new List<MiniMapChip>() {
        new MiniMapChip(1, 0, new int[] {
            1, 1, x,
            1, 0, x,
            x, 0, x
        }),
        new MiniMapChip(2, 0, new int[] {
            x, 1, x,
            0, 0, 0,
            x, 0, x
        }),
        new MiniMapChip(3, 0, new int[] {
            x, 1, 1,
            0, 0, 1,
            x, 0, x
        }),
        new MiniMapChip(4, 0, new int[] {
            x, 0, x,
            1, 0, 0,
            x, 0, x
        }),
        new MiniMapChip(5, 0, new int[] {
            x, 0, x,
            0, 0, 1,
            x, 0, x
        }),
        new MiniMapChip(6, 0, new int[] {
            x, 0, x,
            1, 0, x,
            1, 1, x
        }),
        new MiniMapChip(7, 0, new int[] {
            x, 0, x,
            0, 0, 0,
            x, 1, x
        }),
        new MiniMapChip(8, 0, new int[] {
            x, 0, x,
            0, 0, 1,
            x, 1, 1
        }),
        new MiniMapChip(9, 0, new int[] {
            x, 1, x,
            0, 0, 0,
            x, 1, x
        }),
        new MiniMapChip(10, 0, new int[] {
            x, 0, x,
            1, 0, 1,
            x, 0, x
        }),
        new MiniMapChip(0, 0, new int[] {
            x, 1, x,
            1, 0, 1,
            x, 0, x
        }),
        new MiniMapChip(0, 0, new int[] {
            x, 1, x,
            1, 0, 0,
            x, 1, x
        }),
        new MiniMapChip(0, 0, new int[] {
            x, 0, x,
            1, 0, 1,
            x, 1, x
        }),
        new MiniMapChip(0, 0, new int[] {
            x, 1, x,
            0, 0, 1,
            x, 1, x
        }),
        new MiniMapChip(0, 0, new int[] {
            x, 0, x,
            0, 0, 0,
            x, 0, x
        }),
      };
    }
  }
}
