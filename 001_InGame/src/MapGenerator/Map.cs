/*
 * Builds a random dungeon layout on a character grid in stages that run in order. Divide
 * recursively splits a rectangle with one-cell-wide borders and places one room per leaf area.
 * GenerateDegaultPassages joins rooms that share a border through three-part passages recorded as
 * edges. ValidateReachability then drops rooms that the edges cannot reach from the first room,
 * Dig optionally adds dead-end passages onto borders an edge already crosses, and Fill renders the
 * result. Rooms, borders, passages and edges are kept in four lists and are also linked to each
 * other through their own lists, and all random choices draw on the Random given to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MapGenerator
{
    /// <summary>
    /// Holds the state of one generation attempt; every stage appends to the shared lists, so each
    /// attempt needs a fresh Map.
    /// </summary>
    public class Map
    {
        /// <summary>
        /// Shared by every random draw in this class, including the closures returned by
        /// BernoulliDist.
        /// </summary>
        private Random _random;

        private List<Room> _rooms = new List<Room>();
        private List<Border> _borders = new List<Border>();
        private List<Passage> _passages = new List<Passage>();
        /// <summary>
        /// Each edge joins two rooms through three passages: one from each room to the shared
        /// border, and a third running along the border.
        /// </summary>
        private List<Edge> _edges = new List<Edge>();
        private const int MinDistance = 2;

        /// <summary>
        /// Smallest room side in cells; an area that cannot hold a 3 by 3 room after its border
        /// margins produces no room.
        /// </summary>
        private const int MinLengthOfSide = 3;

        /// <summary>
        /// Target chance that a pair of neighbouring rooms gets no connection attempt at all; 0
        /// gives every pair an attempt.
        /// </summary>
        public float PassageDisappearanceRate = 0.05f;

        public Map(Random random)
        {
            _random = random;
        }

        /// <summary>
        /// Returns a shuffled copy and leaves xs unchanged; each position is swapped with a random
        /// position anywhere in the array.
        /// </summary>
        public T[] Shuffle<T>(T[] xs)
        {
            T[] ys = (T[])xs.Clone();
            for (int i = 0; i < ys.Length; i++)
            {
                int j = _random.Next(ys.Length);
                T tmp = ys[i];
                ys[i] = ys[j];
                ys[j] = tmp;
            }
            return ys;
        }

        /// <summary>
        /// Expects g sized as [rows, columns]. Every cell is set to wall '#' first, then rooms draw
        /// over it and passages after them, so passages come out on top where the two overlap.
        /// </summary>
        public void Fill(char[,] g)
        {
            int height = g.GetLength(0);
            int width = g.GetLength(1);
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    g[i, j] = '#';
                }
            }
            foreach (Room room in _rooms)
            {
                room.Fill(g);
            }
            foreach (Passage passage in _passages)
            {
                passage.Fill(g);
            }
        }

        /// <summary>
        /// Registers a room with the given bounds. It takes part in the later stages like rooms
        /// made by Divide, but gets no adjacent borders here.
        /// </summary>
        public Room AddRoom(Rectangle rect)
        {
            Room room = new Room();
            room.Bounds = rect;
            _rooms.Add(room);
            return room;
        }

        /// <summary>
        /// Registers a border directly; Divide adds the borders it creates to _borders by itself.
        /// </summary>
        public Border AddBorder(Rectangle rect)
        {
            Border border = new Border();
            border.Bounds = rect;
            _borders.Add(border);
            return border;
        }

        /// <summary>
        /// After ValidateReachability this counts only the rooms that remain, so it can be below
        /// the count passed to Divide.
        /// </summary>
        public int GetRoomCount()
        {
            return _rooms.Count;
        }

        /// <summary>
        /// The closure is true with probability p because NextDouble lies in [0, 1). With p 0 it is
        /// never true, and with p 1 it is always true.
        /// </summary>
        private Func<bool> BernoulliDist(double p)
        {
            return () => p > _random.NextDouble();
        }

        /// <summary>
        /// The result is the integer midpoint of low and high shifted by a random offset from -3 to
        /// 3, then clamped into [low, high]. For low 7 and high 20 the midpoint is 13, so the
        /// result lies between 10 and 16.
        /// </summary>
        private int NormalDist(int low, int high, double a, double b)
        {
            int offset = _random.Next(0, 7) - 3;
            int adjusted_avg = (low + high) / 2 + offset;
            if (adjusted_avg < low)
            {
                adjusted_avg = low;
            }
            if (adjusted_avg > high)
            {
                adjusted_avg = high;
            }
            return adjusted_avg;
        }

        /// <summary>
        /// Inclusive on both ends, because Random.Next excludes its upper bound. IntDist(5, 4)
        /// still returns 5, while a low more than one above high makes Random.Next throw.
        /// </summary>
        private int IntDist(int low, int high)
        {
            return _random.Next(low, high + 1);
        }

        private enum DivisionDirection
        {
            HORIZONTAL,
            VERTICAL,
            IMPOSSIBLE
        }

        /// <summary>
        /// Splits bounds recursively until remainingNumberOfDivisions leaf areas exist, each of
        /// which receives one room. The borders argument holds the dividing lines that touch
        /// bounds. Width here means Right minus Left, and height means Bottom minus Top.
        /// </summary>
        public void Divide(Rectangle bounds, List<Border> borders, int remainingNumberOfDivisions)
        {
            var probability = BernoulliDist(0.5);
            DivisionDirection tate_yoko = DivisionDirection.IMPOSSIBLE;
            // An area taller than wide gets a horizontal border, one wider than tall gets a
            // vertical border, and a square one gets either at random. In every case, a shorter
            // side under 15 cells makes splitting impossible.
            if (bounds.Right - bounds.Left < bounds.Bottom - bounds.Top)
            {
                if (bounds.Right - bounds.Left < 15)
                {
                    tate_yoko = DivisionDirection.IMPOSSIBLE;
                }
                else
                {
                    tate_yoko = DivisionDirection.HORIZONTAL;
                }
            }
            else if (bounds.Right - bounds.Left > bounds.Bottom - bounds.Top)
            {
                if (bounds.Bottom - bounds.Top < 15)
                {
                    tate_yoko = DivisionDirection.IMPOSSIBLE;
                }
                else
                {
                    tate_yoko = DivisionDirection.VERTICAL;
                }
            }
            else // 十分縦長でも横長でもない場合
            {
                if (bounds.Right - bounds.Left < 15)
                {
                    tate_yoko = DivisionDirection.IMPOSSIBLE;
                }
                else
                {
                    tate_yoko = probability() ? DivisionDirection.HORIZONTAL : DivisionDirection.VERTICAL;
                }
            }
            // A single division, or an area that cannot be split, becomes one room. With more
            // divisions left, this area then yields fewer rooms than asked for, and GenerateRoom
            // may return no room at all.
            if (remainingNumberOfDivisions == 1 || tate_yoko == DivisionDirection.IMPOSSIBLE)
            {
                GenerateRoom(bounds, borders);
            }
            else
            {
                // The new border is stored before recursing, so it is already in _borders when the
                // rooms of both halves are built.
                Border newBorder = new Border();
                _borders.Add(newBorder);
                if (tate_yoko == DivisionDirection.HORIZONTAL)
                {
                    // The border row lies at least 7 cells from the area's top and bottom edges,
                    // and NormalDist places it near the middle.
                    int xMin = bounds.Top + 7;
                    int xMax = bounds.Bottom - 7;
                    newBorder.Bounds.Bottom = newBorder.Bounds.Top = NormalDist(xMin, xMax, xMin + (xMax - xMin) * 0.5, (xMax - xMin) / 6.0);
                    // The border extends one cell past each side, so its ends fall on the columns
                    // Left - 1 and Right + 1 where enclosing vertical borders lie.
                    newBorder.Bounds.Left = bounds.Left - 1;
                    newBorder.Bounds.Right = bounds.Right + 1;
                    int rn0 = 0, rn1 = 0;
                    // With an odd count, the extra division goes to the taller half, or to a
                    // random half on a tie. Example: 5 divisions over rows 0 to 39 with the border
                    // at row 19 give 19 above against 20 below, so the upper half gets 2 and the
                    // lower half gets 3.
                    if (remainingNumberOfDivisions % 2 != 0)
                    {
                        if (newBorder.Bounds.Top - bounds.Top > bounds.Bottom - newBorder.Bounds.Bottom)
                        {
                            rn0 = 1;
                        }
                        else if (newBorder.Bounds.Top - bounds.Top < bounds.Bottom - newBorder.Bounds.Bottom)
                        {
                            rn1 = 1;
                        }
                        else
                        {
                            if (probability())
                            {
                                rn0 = 1;
                            }
                            else
                            {
                                rn1 = 1;
                            }
                        }
                    }
                    // The upper half inherits only the borders whose Top lies above the new line,
                    // plus the new line itself, which becomes its bottom edge.
                    List<Border> borders0 = new List<Border>();
                    foreach (Border border in borders)
                    {
                        if (border.Bounds.Top < newBorder.Bounds.Top)
                        {
                            borders0.Add(border);
                        }
                    }
                    borders0.Add(newBorder);
                    {
                        var rect0 = new Rectangle();
                        rect0.Left = bounds.Left;
                        rect0.Right = bounds.Right;
                        rect0.Top = bounds.Top;
                        // Each half stops one cell short of the border row, so that row is never
                        // part of a room area.
                        rect0.Bottom = newBorder.Bounds.Top - 1;
                        Divide(rect0, borders0, remainingNumberOfDivisions / 2 + rn0);
                    }
                    // The lower half keeps the borders whose Bottom lies below the new line, plus
                    // the new line.
                    List<Border> borders1 = new List<Border>();
                    foreach (Border border in borders)
                    {
                        if (border.Bounds.Bottom > newBorder.Bounds.Bottom)
                        {
                            borders1.Add(border);
                        }
                    }
                    borders1.Add(newBorder);
                    {
                        var rect1 = new Rectangle();
                        rect1.Left = bounds.Left;
                        rect1.Right = bounds.Right;
                        rect1.Top = newBorder.Bounds.Bottom + 1;
                        rect1.Bottom = bounds.Bottom;
                        Divide(rect1, borders1, remainingNumberOfDivisions / 2 + rn1);
                    }
                }
                else
                {
                    // Vertical split, mirrored: the border column lies at least 7 cells from both
                    // sides and extends one row beyond the top and bottom.
                    int xMin = bounds.Left + 7;
                    int xMax = bounds.Right - 7;
                    newBorder.Bounds.Right = newBorder.Bounds.Left = NormalDist(xMin, xMax, xMin + (xMax - xMin) * 0.5, (xMax - xMin) / 6.0);
                    newBorder.Bounds.Top = bounds.Top - 1;
                    newBorder.Bounds.Bottom = bounds.Bottom + 1;
                    int rn0 = 0, rn1 = 0;
                    // The same odd-count rule applies, comparing the widths of the left and right
                    // halves.
                    if (remainingNumberOfDivisions % 2 != 0)
                    {
                        if (newBorder.Bounds.Left - bounds.Left > bounds.Right - newBorder.Bounds.Right)
                        {
                            rn0 = 1;
                        }
                        else if (newBorder.Bounds.Left - bounds.Left < bounds.Right - newBorder.Bounds.Right)
                        {
                            rn1 = 1;
                        }
                        else
                        {
                            if (probability())
                            {
                                rn0 = 1;
                            }
                            else
                            {
                                rn1 = 1;
                            }
                        }
                    }
                    // The left half keeps borders that start left of the new column and the right
                    // half keeps those that end right of it; both halves also get the new border.
                    List<Border> borders0 = new List<Border>();
                    foreach (Border border in borders)
                    {
                        if (border.Bounds.Left < newBorder.Bounds.Left)
                        {
                            borders0.Add(border);
                        }
                    }
                    borders0.Add(newBorder);
                    {
                        var rect0 = new Rectangle();
                        rect0.Left = bounds.Left;
                        rect0.Right = newBorder.Bounds.Left - 1;
                        rect0.Top = bounds.Top;
                        rect0.Bottom = bounds.Bottom;
                        Divide(rect0, borders0, remainingNumberOfDivisions / 2 + rn0);
                    }
                    List<Border> borders1 = new List<Border>();
                    foreach (Border border in borders)
                    {
                        if (border.Bounds.Right > newBorder.Bounds.Right)
                        {
                            borders1.Add(border);
                        }
                    }
                    borders1.Add(newBorder);
                    {
                        var rect1 = new Rectangle();
                        rect1.Left = newBorder.Bounds.Left + 1;
                        rect1.Right = bounds.Right;
                        rect1.Top = bounds.Top;
                        rect1.Bottom = bounds.Bottom;
                        Divide(rect1, borders1, remainingNumberOfDivisions / 2 + rn1);
                    }
                }
            }
        }

        /// <summary>
        /// Holds a neighbouring room and the border it shares, for GetAdjacentRooms.
        /// </summary>
        private struct Pair<T, U>
        {
            public T first;
            public U second;
        }

        /// <summary>
        /// Each pair of rooms that shares a border is listed once from each side for that border,
        /// and each attempt is skipped with probability sqrt(rate). A pair therefore gets no
        /// attempt with probability equal to the rate: for 0.05, each skip has a chance of about
        /// 0.224. GenerateEdge can still refuse an attempt that is made.
        /// </summary>
        public void GenerateDegaultPassages()
        {
            var probability = BernoulliDist(Math.Sqrt(PassageDisappearanceRate));
            foreach (Room room in _rooms)
            {
                foreach (Pair<Room, Border> p in GetAdjacentRooms(room))
                {
                    if (!probability())
                    {
                        GenerateEdge(room, p.first, p.second);
                    }
                }
            }
        }

        /// <summary>
        /// Needs at least one room, since _rooms[0] is the start. A depth-first walk over the edges
        /// marks the reachable rooms, then each unmarked room is removed together with every edge
        /// that touches it.
        /// </summary>
        public void ValidateReachability()
        {
            Dictionary<Room, bool> rooms = new Dictionary<Room, bool>();
            foreach (Room room in _rooms)
            {
                rooms[room] = false;
            }
            Visit(_rooms[0], rooms);
            bool changed = true;
            while (changed)
            {
                changed = false;
                // The scan restarts after every removal because RemoveAt shifts the indices after
                // i. Visit need not run again, since removed rooms were never reachable.
                for (int i = 0; i < _rooms.Count; i++)
                {
                    Room room = _rooms[i];
                    if (!rooms[room])
                    {
                        bool f = true;
                        // RemoveEdge replaces _edges with a new list, so this search restarts from
                        // the beginning after each removal until no edge touches the room.
                        while (f)
                        {
                            f = false;
                            for (int j = 0; j < _edges.Count; j++)
                            {
                                Edge e = _edges[j];
                                if (e.prevNode.Equals(room) || e.nextNode.Equals(room))
                                {
                                    RemoveEdge(e);
                                    f = true;
                                    break;
                                }
                            }
                        }
                        _rooms.RemoveAt(i);
                        changed = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Tries rooms, and each room's borders, in random order and stops at the first private Dig
        /// that succeeds. One call therefore adds at most one dead-end passage plus its extension
        /// along the border.
        /// </summary>
        public void Dig()
        {
            foreach (Room r in Shuffle(_rooms.ToArray()))
            {
                foreach (Border border in Shuffle(r.adjacentBorders.ToArray()))
                {
                    if (Dig(r, border))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Prints rows by cols cells with a space after each symbol; any character other than the
        /// four mapped ones throws.
        /// </summary>
        public void Dump(int rows, int cols)
        {
            char[,] map = new char[rows, cols];
            this.Fill(map);
            for (int i = 0; i < rows; ++i)
            {
                for (int j = 0; j < cols; ++j)
                {
                    switch (map[i, j])
                    {
                        case '#': Console.Write("x"); break;
                        case '.': Console.Write(" "); break;
                        case '+': Console.Write("_"); break;
                        case '~': Console.Write("+"); break;
                        default: throw new Exception();
                    }
                    Console.Write(" ");
                }
                Console.WriteLine();
            }
            Console.WriteLine();
        }

        /// <summary>
        /// Each edge of the area that sits right next to a border is pulled in by 2 cells, leaving
        /// a gap between the room and the border. Every border given is recorded as adjacent,
        /// whether or not it touched the area.
        /// </summary>
        private Room GenerateRoom(Rectangle bounds, List<Border> borders)
        {
            Room room = new Room();
            foreach (Border border in borders)
            {
                if (bounds.Left == border.Bounds.Right + 1)
                {
                    bounds.Left += 2;
                }
                if (bounds.Right == border.Bounds.Left - 1)
                {
                    bounds.Right -= 2;
                }
                if (bounds.Top == border.Bounds.Bottom + 1)
                {
                    bounds.Top += 2;
                }
                if (bounds.Bottom == border.Bounds.Top - 1)
                {
                    bounds.Bottom -= 2;
                }
                room.adjacentBorders.Add(border);
            }
            // Sides shorter than MinLengthOfSide produce no room: null is returned and nothing is
            // added. Example: an area from Left 2 to Right 17 is 16 wide, so NormalDist(3, 16)
            // gives 9 plus or minus 3, that is 6 to 12. With width 9, the room's Left is drawn
            // from 2 to 9.
            int xLen = bounds.Right - bounds.Left + 1;
            int yLen = bounds.Bottom - bounds.Top + 1;
            if (xLen < MinLengthOfSide || yLen < MinLengthOfSide)
            {
                return null;
            }
            int w = NormalDist(MinLengthOfSide, xLen, MinLengthOfSide + (xLen - MinLengthOfSide) * 0.5, (xLen - MinLengthOfSide) * 0.25);
            int h = NormalDist(MinLengthOfSide, yLen, MinLengthOfSide + (yLen - MinLengthOfSide) * 0.5, (yLen - MinLengthOfSide) * 0.25);
            // The position is uniform among the placements that keep the room inside the shrunk
            // area.
            room.Bounds.Top = IntDist(bounds.Top, bounds.Bottom - h + 1);
            room.Bounds.Bottom = room.Bounds.Top + h - 1;
            room.Bounds.Left = IntDist(bounds.Left, bounds.Right - w + 1);
            room.Bounds.Right = room.Bounds.Left + w - 1;
            _rooms.Add(room);
            return room;
        }

        private int Max(int a, int b)
        {
            return Math.Max(a, b);
        }

        private int Min(int a, int b)
        {
            return Math.Min(a, b);
        }

        /// <summary>
        /// Same inclusive draw as IntDist.
        /// </summary>
        private int Rand(int fm, int to)
        {
            return _random.Next(fm, to + 1);
        }

        /// <summary>
        /// Tries to connect src and dst across border and returns false without changing anything
        /// when it cannot. On success it records the edge and its three passages in both rooms, the
        /// border and the map's lists.
        /// </summary>
        public bool GenerateEdge(Room src, Room dst, Border border)
        {
            bool generatable = false;
            // Along the border, the rooms must overlap or be at most one cell apart. For a
            // horizontal border, src columns 5 to 10 and dst columns 11 to 20 pass, since 4 <= 20
            // and 11 >= 11.
            if (border.IsHorizontal())
            {
                if (src.Bounds.Left - 1 <= dst.Bounds.Right && src.Bounds.Right + 1 >= dst.Bounds.Left)
                {
                    generatable = true;
                }
            }
            else
            {
                if (src.Bounds.Top - 1 <= dst.Bounds.Bottom && src.Bounds.Bottom + 1 >= dst.Bounds.Top)
                {
                    generatable = true;
                }
            }
            if (!generatable)
            {
                return false;
            }
            Edge edge = new Edge();
            edge.prevNode = src;
            edge.nextNode = dst;
            // A new edge that IsEquivalentTo reports as already present is refused.
            foreach (var e in _edges)
            {
                if (edge.IsEquivalentTo(e))
                {
                    return false;
                }
            }
            Passage p0 = new Passage();
            Passage p1 = new Passage();
            // The branch depends on which side of the border src lies. p0 leaves src at a row
            // strictly inside src and within 2 rows of dst's span, and p1 does the same from dst.
            // Each passage runs from the cell next to the border to the cell next to its room.
            if (src.Bounds.Left > border.Bounds.Right)
            {
                p0.Bounds.Left = border.Bounds.Right + 1;
                p0.Bounds.Right = src.Bounds.Left - 1;
                p0.Bounds.Bottom = p0.Bounds.Top = IntDist(Max(src.Bounds.Top + 1, dst.Bounds.Top - 2), Min(src.Bounds.Bottom - 1, dst.Bounds.Bottom + 2));
                p1.Bounds.Left = dst.Bounds.Right + 1;
                p1.Bounds.Right = border.Bounds.Left - 1;
                p1.Bounds.Bottom = p1.Bounds.Top = IntDist(Max(src.Bounds.Top - 2, dst.Bounds.Top + 1), Min(src.Bounds.Bottom + 2, dst.Bounds.Bottom - 1));
            }
            else if (src.Bounds.Right < border.Bounds.Left)
            {
                p0.Bounds.Left = src.Bounds.Right + 1;
                p0.Bounds.Right = border.Bounds.Left - 1;
                p0.Bounds.Bottom = p0.Bounds.Top = IntDist(Max(src.Bounds.Top + 1, dst.Bounds.Top - 2), Min(src.Bounds.Bottom - 1, dst.Bounds.Bottom + 2));
                p1.Bounds.Left = border.Bounds.Right + 1;
                p1.Bounds.Right = dst.Bounds.Left - 1;
                p1.Bounds.Bottom = p1.Bounds.Top = IntDist(Max(src.Bounds.Top - 2, dst.Bounds.Top + 1), Min(src.Bounds.Bottom + 2, dst.Bounds.Bottom - 1));
            }
            else if (src.Bounds.Top > border.Bounds.Bottom)
            {
                p0.Bounds.Right = p0.Bounds.Left = IntDist(Max(src.Bounds.Left + 1, dst.Bounds.Left - 2), Min(src.Bounds.Right - 1, dst.Bounds.Right + 2));
                p0.Bounds.Top = border.Bounds.Bottom + 1;
                p0.Bounds.Bottom = src.Bounds.Top - 1;
                p1.Bounds.Right = p1.Bounds.Left = IntDist(Max(src.Bounds.Left - 2, dst.Bounds.Left + 1), Min(src.Bounds.Right + 2, dst.Bounds.Right - 1));
                p1.Bounds.Top = dst.Bounds.Bottom + 1;
                p1.Bounds.Bottom = border.Bounds.Top - 1;
            }
            else if (src.Bounds.Bottom < border.Bounds.Top)
            {
                p0.Bounds.Right = p0.Bounds.Left = IntDist(Max(src.Bounds.Left + 1, dst.Bounds.Left - 2), Min(src.Bounds.Right - 1, dst.Bounds.Right + 2));
                p0.Bounds.Top = src.Bounds.Bottom + 1;
                p0.Bounds.Bottom = border.Bounds.Top - 1;
                p1.Bounds.Right = p1.Bounds.Left = IntDist(Max(src.Bounds.Left - 2, dst.Bounds.Left + 1), Min(src.Bounds.Right + 2, dst.Bounds.Right - 1));
                p1.Bounds.Top = border.Bounds.Bottom + 1;
                p1.Bounds.Bottom = dst.Bounds.Top - 1;
            }
            else
            {
                // Reached when src is not strictly on any one side of the border.
                throw new Exception();
            }
            // Each new passage, widened by 2 cells across its direction, must not intersect any
            // passage its room already has, which keeps passages from one room from running within
            // 2 cells of each other.
            Rectangle rect0 = new Rectangle(p0.Bounds);
            if (p0.IsHorizontal())
            {
                rect0.Top -= 2;
                rect0.Bottom += 2;
            }
            else
            {
                rect0.Left -= 2;
                rect0.Right += 2;
            }
            foreach (Passage p in src.connectedPassages)
            {
                if (rect0.GetIntersectionWith(p.Bounds) != null)
                {
                    return false;
                }
            }
            Rectangle rect1 = new Rectangle(p1.Bounds);
            if (p1.IsHorizontal())
            {
                rect1.Top -= 2;
                rect1.Bottom += 2;
            }
            else
            {
                rect1.Left -= 2;
                rect1.Right += 2;
            }
            foreach (Passage p in dst.connectedPassages)
            {
                if (rect1.GetIntersectionWith(p.Bounds) != null)
                {
                    return false;
                }
            }
            // p2 lies on the border line between the points where p0 and p1 meet it. For a
            // horizontal border, it covers the columns from the smaller to the larger of theirs.
            Passage p2 = new Passage();
            if (border.IsHorizontal())
            {
                p2.Bounds.Left = Min(p0.Bounds.Left, p1.Bounds.Left);
                p2.Bounds.Right = Max(p0.Bounds.Right, p1.Bounds.Right);
                p2.Bounds.Top = p2.Bounds.Bottom = border.Bounds.Top;
            }
            else
            {
                p2.Bounds.Left = p2.Bounds.Right = border.Bounds.Left;
                p2.Bounds.Top = Min(p0.Bounds.Top, p1.Bounds.Top);
                p2.Bounds.Bottom = Max(p0.Bounds.Bottom, p1.Bounds.Bottom);
            }
            edge.prevPassage = p0;
            edge.nextPassage = p1;
            edge.connectingPassage = p2;
            edge.border = border;
            // Only p0 and p1 go into the border's list, which the private Dig later uses to size
            // its extension along the border.
            src.connectedBorders.Add(border);
            src.connectedPassages.Add(p0);
            dst.connectedBorders.Add(border);
            dst.connectedPassages.Add(p1);
            border.connectedPassages.Add(p0);
            border.connectedPassages.Add(p1);
            _passages.Add(p0);
            _passages.Add(p1);
            _passages.Add(p2);
            _edges.Add(edge);
            return true;
        }

        /// <summary>
        /// A room counts as a neighbour when it lists the same border. Each (room, border)
        /// combination appears once, so two rooms that share two borders appear twice.
        /// </summary>
        private List<Pair<Room, Border>> GetAdjacentRooms(Room room)
        {
            var list = new List<Pair<Room, Border>>();
            foreach (Border border in room.adjacentBorders)
            {
                foreach (Room r in _rooms)
                {
                    if (!r.Equals(room))
                    {
                        if (r.adjacentBorders.Find(e => e.Equals(border)) != null)
                        {
                            var p = new Pair<Room, Border>() { first = r, second = border };
                            if (list.FindIndex(e => e.first.Equals(p.first) && e.second.Equals(p.second)) == -1)
                            {
                                list.Add(p);
                            }
                        }
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// Recursive depth-first search that treats edges as undirected. Every edge is scanned at
        /// each visited room, recursion can go as deep as the room count, and every room reached
        /// must be a key in nodes.
        /// </summary>
        private void Visit(Room start, Dictionary<Room, bool> nodes)
        {
            nodes[start] = true;
            foreach (Edge edge in _edges)
            {
                if (start.Equals(edge.prevNode))
                {
                    if (!nodes[edge.nextNode])
                    {
                        Visit(edge.nextNode, nodes);
                    }
                }
                else if (start.Equals(edge.nextNode))
                {
                    if (!nodes[edge.prevNode])
                    {
                        Visit(edge.prevNode, nodes);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the edge's three passages from the map, its two room-side passages from every
        /// border, and then the edge itself. A removal count other than one throws
        /// InvalidOperationException.
        /// </summary>
        private void RemoveEdge(Edge it)
        {
            Passage prev = it.prevPassage;
            Passage next = it.nextPassage;
            Passage conn = it.connectingPassage;
            _passages = _passages.Where(e => !e.Equals(prev) && !e.Equals(next) && !e.Equals(conn)).ToList();
            foreach (Border border in _borders)
            {
                List<Passage> p = border.connectedPassages;
                p = p.Where(e => !e.Equals(prev) && !e.Equals(next)).ToList();
                border.connectedPassages = p;
            }
            int w = _edges.Count;
            _edges = _edges.Where(e => !e.Equals(it)).ToList();
            if (w != _edges.Count + 1)
            {
                throw new InvalidOperationException();
            }
            return;
        }

        /// <summary>
        /// Builds a passage from the room to the border the same way GenerateEdge builds p0, but at
        /// any row or column strictly inside the room. The passage is kept only if it clears the
        /// room's existing passages and some edge already crosses this border.
        /// </summary>
        private bool Dig(Room room, Border border)
        {
            Passage p = new Passage();
            if (room.Bounds.Left > border.Bounds.Right)
            {
                p.Bounds.Left = border.Bounds.Right + 1;
                p.Bounds.Right = room.Bounds.Left - 1;
                p.Bounds.Bottom = p.Bounds.Top = IntDist(room.Bounds.Top + 1, room.Bounds.Bottom - 1);
            }
            else if (room.Bounds.Right < border.Bounds.Left)
            {
                p.Bounds.Left = room.Bounds.Right + 1;
                p.Bounds.Right = border.Bounds.Left - 1;
                p.Bounds.Bottom = p.Bounds.Top = IntDist(room.Bounds.Top + 1, room.Bounds.Bottom - 1);
            }
            else if (room.Bounds.Top > border.Bounds.Bottom)
            {
                p.Bounds.Right = p.Bounds.Left = IntDist(room.Bounds.Left + 1, room.Bounds.Right - 1);
                p.Bounds.Top = border.Bounds.Bottom + 1;
                p.Bounds.Bottom = room.Bounds.Top - 1;
            }
            else if (room.Bounds.Bottom < border.Bounds.Top)
            {
                p.Bounds.Right = p.Bounds.Left = IntDist(room.Bounds.Left + 1, room.Bounds.Right - 1);
                p.Bounds.Top = room.Bounds.Bottom + 1;
                p.Bounds.Bottom = border.Bounds.Top - 1;
            }
            else
            {
                throw new InvalidOperationException();
            }
            Rectangle r = new Rectangle(p.Bounds);
            if (p.IsHorizontal())
            {
                r.Top -= 2;
                r.Bottom += 2;
            }
            else
            {
                r.Left -= 2;
                r.Right += 2;
            }
            foreach (Passage c in room.connectedPassages)
            {
                if (r.GetIntersectionWith(c.Bounds) != null)
                {
                    return false;
                }
            }
            // The border is compared by reference; if no edge uses it, nothing is recorded and
            // false is returned.
            foreach (Edge e in _edges)
            {
                if (e.border == border)
                {
                    room.connectedBorders.Add(border);
                    room.connectedPassages.Add(p);
                    border.connectedPassages.Add(p);
                    _passages.Add(p);
                    // p is already in border.connectedPassages, so the new line along the border
                    // spans the outermost passages meeting it, p included. For example, passages
                    // meeting a horizontal border at columns 12, 20 and 31 give a line from 12 to
                    // 31. Older along-border passages stay in _passages and are overlapped.
                    Passage newPassage = new Passage();
                    if (border.IsHorizontal())
                    {
                        Passage smallestPassage = border.connectedPassages.MinBy(it => it.Bounds.Left);
                        Passage largestPassage = border.connectedPassages.MaxBy(it => it.Bounds.Right);
                        newPassage.Bounds.Left = smallestPassage.Bounds.Left;
                        newPassage.Bounds.Right = largestPassage.Bounds.Right;
                        newPassage.Bounds.Bottom = newPassage.Bounds.Top = border.Bounds.Top;
                    }
                    else
                    {
                        Passage smallestPassage = border.connectedPassages.MinBy(it => it.Bounds.Top);
                        Passage largestPassage = border.connectedPassages.MaxBy(it => it.Bounds.Bottom);
                        newPassage.Bounds.Right = newPassage.Bounds.Left = border.Bounds.Left;
                        newPassage.Bounds.Top = smallestPassage.Bounds.Top;
                        newPassage.Bounds.Bottom = largestPassage.Bounds.Bottom;
                    }
                    _passages.Add(newPassage);
                    return true;
                }
            }
            return false;
        }
    }
}
