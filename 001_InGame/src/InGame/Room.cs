using System.Collections.Generic;
using System.Linq;
using WelneLio.Randoms;

namespace InGame
{
    /// <summary>
    /// A room of a finished floor: the bounding box of one connected area of room cells, its part of the map
    /// ('.' room, '~' water) and its doors. An inner entrance is the room cell beside a passage, the outer
    /// entrance the passage cell itself.
    /// </summary>
    public class Room
    {
        /// <summary>The room's index in the floor's room array.</summary>
        public int Id { get; private set; }
        public int Row { get; private set; }
        public int Col { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int EndRow => Row + Height - 1;
        public int EndCol => Col + Width - 1;
        public Loc[] InnerEntrances { get; private set; }
        public Loc[] OuterEntrances { get; private set; }

        /// <summary>A monster house: the floor fills it with sleeping enemies.</summary>
        public bool IsEnemyHouse { get; set; }

        /// <summary>Whether the player has stepped in on this floor.</summary>
        public bool IsEntered { get; set; }

        /// <summary>The dry room cells, row by row.</summary>
        public List<Loc> RoomCellLocs { get; private set; }

        readonly char[,] _mapData;

        public Room(int id, int row, int col, char[,] mapData, Loc[] innerEntrances, Loc[] outerEntrances)
        {
            Id = id;
            Row = row;
            Col = col;
            Height = mapData.GetLength(0);
            Width = mapData.GetLength(1);
            _mapData = mapData;
            InnerEntrances = innerEntrances;
            OuterEntrances = outerEntrances;
            RoomCellLocs = Range().Where(e => _mapData[e.Row - Row, e.Col - Col] == '.').ToList();
        }

        public bool IsInside(Loc loc)
        {
            return Row <= loc.Row && loc.Row <= EndRow && Col <= loc.Col && loc.Col <= EndCol;
        }

        public bool IsInnerEntrance(Loc loc)
        {
            return InnerEntrances.Contains(loc);
        }

        public bool IsOuterEntrance(Loc loc)
        {
            return OuterEntrances.Contains(loc);
        }

        public bool IsCorner(Loc loc)
        {
            return (loc.Row == Row || loc.Row == EndRow) && (loc.Col == Col || loc.Col == EndCol);
        }

        /// <summary>
        /// Every cell of the bounding box row by row, or with the surrounding ring of walls too.
        /// </summary>
        public IEnumerable<Loc> Range(bool withSurroundingWalls = false)
        {
            var margin = withSurroundingWalls ? 1 : 0;
            for (var r = Row - margin; r <= EndRow + margin; r++)
                for (var c = Col - margin; c <= EndCol + margin; c++)
                    yield return new Loc(r, c);
        }

        public Loc RandomRoomCellLoc(RandomBase random)
        {
            return RoomCellLocs.Choose(random);
        }
    }
}
