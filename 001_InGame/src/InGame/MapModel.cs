/*
 * Wraps a MapData with per-cell queries: cell kind by character, room membership, and counts of
 * adjacent passage cells. The constructor precomputes three map-sized grids so that later queries
 * are single array reads: room id per cell, room id including outer entrances, and the number of
 * orthogonal '+' neighbours. Exploration state is delegated to a MappingModel created for this
 * map. Stair visibility is a bindable property raised through the base class's SetProperty.
 * Out-of-map coordinates read as '#', so they behave as walls in every cell-kind check.
 */
using WelneLio.ComponentModel;
using System.ComponentModel;
using System;

namespace InGame {
  public class MapModel : DisposeOnDetachingBindableBase {
    /// <summary>
    /// Marker in both room grids for cells that belong to no room.
    /// </summary>
    private const int NoRoom = -1;

    /// <summary>
    /// Both room grids store room.Id, and FindRoom uses that value directly as an index into Rooms,
    /// so each room's Id must equal its position in that array.
    /// </summary>
    readonly int[,] _roomMap;
    readonly int[,] _roomIncludingOuterEntranceMap;
    /// <summary>
    /// For '+' cells, how many of the four orthogonal neighbours are also '+'. All other cells hold
    /// 0.
    /// </summary>
    readonly int[,] _passageCountMap;

    /// <summary>
    /// Backing store for the bindable values. Because it is a field, its members can be passed by
    /// ref to SetProperty.
    /// </summary>
    NotifyRecord _value;

    /// <summary>
    /// Cached event args, reused for every StairsVisible change instead of allocating new args on
    /// each set.
    /// </summary>
    static readonly PropertyChangedEventArgs StairsVisibleProperty = new PropertyChangedEventArgs(nameof(StairsVisible));

    struct NotifyRecord {
      public StairsVisibleState StairsVisible;
    }

    /// <summary>マップデータ</summary>
    public MapData MapData { get; private set; }
    /// <summary>魔法等で探索されているかどうかを扱う</summary>
    public MappingModel MappingModel { get; private set; }
    /// <summary>マップ行数</summary>
    public int Rows { get { return MapData.Rows; } }
    /// <summary>マップ列数</summary>
    public int Cols { get { return MapData.Cols; } }

    /// <summary>false のときスポットライトを効かせない</summary>
    public bool IsSpotlight { get { return true; } }

    public Room[] Rooms { get { return MapData.Rooms; } }
    public Loc StairsLoc { get { return MapData.StairsLoc; } }
    public int MapChipId { get; private set; }
    public bool IsBottomFloor { get; private set; }

    public MapModel(MapData mapData, bool isSpotlight, int mapChipId, bool isBottomFloor, int[] interruptionData = null) {
      this.MapData = mapData;
      // Created before the room grids below are filled. Its constructor reads only MapData and its
      // rooms, not these grids.
      this.MappingModel = new MappingModel(this, interruptionData);
      this.MapChipId = mapChipId;
      this.IsBottomFloor = isBottomFloor;

      // Every new map starts with the stairs shown.
      SetStairsVisible(StairsVisibleState.IsShowing);

      var rows = mapData.Rows;
      var cols = mapData.Cols;

      _roomMap = Utils.CreateArray2D<int>(rows, cols, NoRoom);
      _roomIncludingOuterEntranceMap = Utils.CreateArray2D<int>(rows, cols, NoRoom);

      // Rooms are written in array order, so where rectangles overlap, the later room's id wins.
      // Outer entrances are written only into the inclusive grid, after that room's interior.
      foreach (var room in Rooms) {
        for (var i = 0; i < room.Height; i++) {
          for (var k = 0; k < room.Width; k++) {
            _roomMap[room.Row + i, room.Col + k] = room.Id;
            _roomIncludingOuterEntranceMap[room.Row + i, room.Col + k] = room.Id;
          }
        }
        foreach (var entrance in room.OuterEntrances) {
          _roomIncludingOuterEntranceMap[entrance.Row, entrance.Col] = room.Id;
        }
      }

      _passageCountMap = new int[rows, cols];

      for (var i = 0; i < rows; i++) {
        for (var k = 0; k < cols; k++) {
          if (mapData[i, k] == '+') {
            // Of the nine offsets, Math.Abs(m)+Math.Abs(n)==1 keeps only up, down, left and right.
            // Example: a '+' with '+' above it and to its right, and other characters on the
            // remaining two sides, gets 2.
            for (var m = -1; m <= 1; m++) {
              for (var n = -1; n <= 1; n++) {
                if (Math.Abs(m) + Math.Abs(n) == 1) {
                  var row1 = i + m;
                  var col1 = k + n;
                  // Neighbours that fall off the map are skipped, so edge cells count only their
                  // in-map neighbours.
                  if ((0 <= row1 && row1 < rows) && 0 <= col1 && col1 < cols) {
                    if (mapData[row1, col1] == '+') {
                      _passageCountMap[i, k]++;
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    char GetMapChar(Loc loc) {
      return GetMapChar(loc.Row, loc.Col);
    }

    char GetMapChar(int row, int col) {
      if (OutOfMap(row, col)) {
        // Anything outside the map counts as wall.
        return '#';
      }
      return MapData[row, col];
    }

    public bool OutOfMap(Loc loc) {
      return OutOfMap(loc.Row, loc.Col);
    }

    public bool OutOfMap(int row, int col) {
      return (row < 0 || row >= Rows || col < 0 || col >= Cols);
    }

    public char GetCell(Loc loc) {
      return GetMapChar(loc.Row, loc.Col);
    }

    public bool IsWallCell(Loc loc) {
      return IsWallCell(loc.Row, loc.Col);
    }

    public bool IsWallCell(int row, int col) {
      return GetMapChar(row, col) == '#';
    }

    public bool IsRoomCellOrPassageCell(Loc loc) {
      return IsRoomCellOrPassageCell(loc.Row, loc.Col);
    }

    public bool IsRoomCellOrPassageCell(int row, int col) {
      return IsRoomCell(row, col) || IsPassageCell(row, col);
    }

    public bool IsRoomCell(Loc loc) {
      return IsRoomCell(loc.Row, loc.Col);
    }

    public bool IsRoomCell(int row, int col) {
      return GetMapChar(row, col) == '.';
    }

    public bool IsPassageCell(Loc loc) {
      return IsPassageCell(loc.Row, loc.Col);
    }

    public bool IsPassageCell(int row, int col) {
      return GetMapChar(row, col) == '+';
    }

    public bool IsWaterCell(Loc loc) {
      return IsWaterCell(loc.Row, loc.Col);
    }

    public bool IsWaterCell(int row, int col) {
      return GetMapChar(row, col) == '~';
    }

    public bool IsNotWallCell(Loc loc) {
      return IsNotWallCell(loc.Row, loc.Col);
    }

    public bool IsNotWallCell(int row, int col) {
      return GetMapChar(row, col) != '#';
    }

    public bool InRoom(Loc loc) {
      if (OutOfMap(loc.Row, loc.Col)) {
        return false;
      }
      return _roomMap[loc.Row, loc.Col] != NoRoom;
    }

    public bool InRoomExcludeWallCell(Loc loc) {
      if (OutOfMap(loc.Row, loc.Col)) {
        return false;
      }
      // A cell can lie inside a room rectangle and still be '#'. This variant excludes such cells,
      // while InRoom does not.
      return _roomMap[loc.Row, loc.Col] != NoRoom && MapData[loc.Row, loc.Col] != '#';
    }

    public bool IsSameRoom(Loc a, Loc b) {
      var roomA = FindRoom(a);
      var roomB = FindRoom(b);
      // Returns false when either location is outside every room, even if both are.
      return roomA != null && roomB != null && roomA.Id == roomB.Id;
    }

    /// <summary>
    /// 入口を含めて、部屋が同じかどうかを判定する場合に利用する。
    /// 主に、マップボードの上を左クリックしたとき、仲間をその位置に移動するため使われる。
    /// マップボードを右クリックしたときは、仲間が影響を受けないので、このメソッドは利用されない。（代わりに IsSameRoom が使われる）
    /// </summary>
    /// <returns>The same room including outer entrance.</returns>
    public bool IsSameRoomIncludingOuterEntrance(Loc a, Loc b) {
      var roomA = FindRoomIncludingOuterEntrance(a);
      var roomB = FindRoomIncludingOuterEntrance(b);
      return roomA != null && roomB != null && roomA.Id == roomB.Id;
    }

    public bool IsInnerEntrance(Loc loc) {
      var room = FindRoom(loc);
      return room != null ? room.IsInnerEntrance(loc) : false;
    }

    /// <summary>
    /// Room cells answer with their room's shared visited flag. Any other cell asks for its own
    /// passage bit, which is false for cells that are not '+'.
    /// </summary>
    public bool IsVisited(Loc loc) {
      var room = FindRoom(loc);
      if (room != null) {
        return MappingModel.IsVisitedRoom(room.Id);
      }
      return MappingModel.IsVisitedPassage(loc);
    }

    public int GetNumberOfPassages(Loc loc) {
      if (OutOfMap(loc)) {
        return 0;
      }
      return _passageCountMap[loc.Row, loc.Col];
    }

    public Room FindRoom(Loc loc) {
      if (OutOfMap(loc)) {
        return null;
      }
      var index = _roomMap[loc.Row, loc.Col];
      if (index != NoRoom) {
        return Rooms[index];
      }
      return null;
    }

    /// <summary>
    /// Like FindRoom, but outer entrance cells also resolve to their room.
    /// </summary>
    public Room FindRoomIncludingOuterEntrance(Loc loc) {
      if (OutOfMap(loc)) {
        return null;
      }
      var index = _roomIncludingOuterEntranceMap[loc.Row, loc.Col];
      if (index != NoRoom) {
        return Rooms[index];
      }
      return null;
    }

    public enum StairsVisibleState {
      IsShowing,        // 後から見つける類の > は表示されている。
      IsHidden,         // 表示状態が、IsShowing でも IsCrystalHidden でもないとき。
      IsCrystalHidden,  // 結晶の魔法により隠されている。
    }

    /// <summary>
    /// > の表示状態を設定する。
    /// </summary>
    public void SetStairsVisible(StairsVisibleState value) {
      StairsVisible = value;
    }

    /// <summary>> の表示状態。</summary>
    public StairsVisibleState StairsVisible {
      get { return _value.StairsVisible; }
      set { SetProperty(ref _value.StairsVisible, value, StairsVisibleProperty); }
    }
  }
}
