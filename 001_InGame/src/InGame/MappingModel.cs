/*
 * Records which passage cells and rooms have been seen, as one bit each in an int array, and
 * publishes changes through three Rx subjects. The constructor numbers every '+' cell in row-major
 * order. Passage n lives in _bits[n / 32] at bit n % 32, and all room flags share the last int,
 * one bit per room id. Visits set bits and publish the location or room id, while VisitAll and
 * Clear fill or empty the whole array. ToInterruptionData and the constructor's interruptionData
 * argument save and restore the raw array.
 */
using System.Linq;
using System.Reactive.Subjects;
using System;

namespace InGame {
  public class MappingModel {
    readonly MapModel _map;
    readonly int _maxRoomId;
    int[,] _passageIndexTable;
    int[] _bits;
    Subject<Loc> _visited = new Subject<Loc>();
    Subject<int> _roomVisited = new Subject<int>();
    Subject<Null> _cleared = new Subject<Null>();

    public IObservable<Loc> Visited { get { return _visited; } }
    public IObservable<int> RoomVisited { get { return _roomVisited; } }
    public IObservable<Null> Cleared { get { return _cleared; } }

    public MappingModel(MapModel map, int[] interruptionData) {
      _map = map;
      var mapData = _map.MapData;

      var rows = mapData.Rows;
      var cols = mapData.Cols;

      _passageIndexTable = new int[rows, cols];
      _passageIndexTable.Fill(-1);
      // Requires at least one room, since Last throws on an empty sequence. NotifyRoomVisits
      // counts up to this id.
      _maxRoomId = mapData.Rooms.Last().Id;

      var index = 0;
      for (var i = 0; i < rows; i++) {
        for (var k = 0; k < cols; k++) {
          if (mapData[i, k] == '+') {
            _passageIndexTable[i, k] = index;
            index++;
          }
        }
      }

      // Rounds the passage count up to whole ints, then adds one int for rooms. Example: 70
      // passages give 2 + 1 = 3 passage ints and a length of 4, with rooms in _bits[3]. Zero
      // passages give a length of 1.
      var count = index / 32 + (index % 32 == 0 ? 0 : 1);
      _bits = new int[count + 1];

      if (interruptionData != null) {
        // The saved array must have the same length as _bits, so it only fits a map with the same
        // number of passage cells.
        Restore(interruptionData);
      }
    }

    public bool IsVisitedPassage(Loc loc) {
      var passageIndex = _passageIndexTable[loc.Row, loc.Col];
      if (passageIndex < 0) {
        return false;
      }
      int index, flag;
      GetBitIndexAndFlagForPassage(passageIndex, out index, out flag);
      return IsVisited(index, flag);
    }

    public bool IsVisitedRoom(int roomId) {
      int index, flag;
      GetBitIndexAndFlagForRoom(roomId, out index, out flag);
      return IsVisited(index, flag);
    }

    bool IsVisited(int index, int flag) {
      return (_bits[index] & flag) != 0;
    }

    void Visit(int index, int flag) {
      _bits[index] |= flag;
    }

    static void GetBitIndexAndFlagForPassage(int passageIndex, out int bitIndex, out int flag) {
      bitIndex = passageIndex / 32;
      var flagIndex = passageIndex % 32;
      flag = 1 << flagIndex;
    }

    void GetBitIndexAndFlagForRoom(int roomId, out int index, out int flag) {
      index = _bits.Length - 1;
      // Room flags stay distinct only for ids 0 to 31, since C# uses just the low five bits of an
      // int shift count.
      flag = 1 << roomId;
    }

    /// <summary>
    /// Marks the passages in the 3x3 block around loc. Neighbours are read from the table without a
    /// bounds check, so loc must lie at least one cell inside the map edge.
    /// </summary>
    public void VisitPassage(Loc loc, bool isBlindness) {
      if (isBlindness) {
        return;
      }
      var x = loc.Row;
      var y = loc.Col;
      for (var i = -1; i <= 1; i++) {
        for (var k = -1; k <= 1; k++) {
          var row = x + i;
          var col = y + k;
          VisitPassageInternal(row, col);
        }
      }
    }

    void VisitPassageInternal(int row, int col) {
      var loc = new Loc(row, col);
      var passageIndex = _passageIndexTable[row, col];
      // Non-passage cells store nothing. A room cell is still announced on every call, while any
      // other cell is ignored.
      if (passageIndex < 0) {
        if (_map.FindRoom(loc) == null) {
          return;
        }
        _visited.OnNext(loc);
        return;
      }
      int index, flag;
      GetBitIndexAndFlagForPassage(passageIndex, out index, out flag);
      // Passages already seen are not announced again, so each passage fires at most once until
      // Clear.
      if (IsVisited(index, flag)) {
        return;
      }
      Visit(index, flag);
      _visited.OnNext(loc);
    }

    void NotifyPassageVisits(Func<int, bool> predicate) {
      for (var row = 0; row < _passageIndexTable.GetLength(0); row++) {
        for (var col = 0; col < _passageIndexTable.GetLength(1); col++) {
          var passageIndex = _passageIndexTable[row, col];
          if (passageIndex >= 0) {
            if (predicate == null || predicate(passageIndex)) {
              _visited.OnNext(new Loc(row, col));
            }
          }
        }
      }
    }

    public void VisitRoom(Room room, bool isBlindness) {
      if (isBlindness) {
        return;
      }
      int index, flag;
      GetBitIndexAndFlagForRoom(room.Id, out index, out flag);
      if (IsVisited(index, flag)) {
        return;
      }
      Visit(index, flag);
      _roomVisited.OnNext(room.Id);
      // Outer entrances are revealed together with the room, through the same path as passage
      // visits. An already-visited room returns earlier and skips them.
      foreach (var entrance in room.OuterEntrances) {
        VisitPassageInternal(entrance.Row, entrance.Col);
      }
    }

    void NotifyRoomVisits(Func<int, bool> predicate) {
      for (var roomId = 0; roomId <= _maxRoomId; roomId++) {
        if (predicate == null || predicate(roomId)) {
          _roomVisited.OnNext(roomId);
        }
      }
    }

    public void VisitAll() {
      for (var index = 0; index < _bits.Length; index++) {
        _bits[index] = -1; // 全て探索済みにする
      }
      // Announces every passage and every room id up to _maxRoomId, whether or not it was visited
      // before.
      NotifyPassageVisits(null);
      NotifyRoomVisits(null);
    }

    void Restore(int[] interruptionData) {
      Assert.IsTrue(_bits.Length == interruptionData.Length);
      Array.Copy(interruptionData, _bits, _bits.Length);
    }

    public void Clear() {
      Array.Clear(_bits, 0, _bits.Length);
      // Publishes null as the only payload, so subscribers learn only that everything was reset.
      _cleared.OnNext(null);
    }

    public int[] ToInterruptionData() {
      // Returns a copy, so later visits do not change saved data.
      return _bits.ToArray();
    }
  }
}
