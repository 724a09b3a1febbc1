/*
 * Guides a dash that keeps moving until the player stops, handing out one step direction per
 * Navigate call. On the first call after a reset, Navigate builds a queue of locations. GetPath
 * aims at the nearest item, room entrance or visible stairs lying ahead in the player's room and
 * routes to it with the A* finder. If that gives nothing, GetStraightPath follows the last input
 * direction until the floor blocks it. Later calls dequeue one location each, and Clear resets
 * both the queue and the remembered direction.
 */
using BrateVo.DotRike;
using WelneLio.Graphs;
using System.Collections.Generic;
using System.Linq;
using System;

namespace InGame
{
    /// <summary>
    /// プレイヤーが止まるまで先に進むことを繰り返す移動方法の案内を行う。
    /// </summary>
    public class AIDashNavigator
    {
        public readonly struct AIDashResult
        {
            public Dir Dir { get; }
            public bool IsArrival { get; }

            internal AIDashResult(Dir dir, bool isArrival)
            {
                Dir = dir;
                IsArrival = isArrival;
            }
        }

        private readonly Player _player;
        private readonly Func<Floor> _getFloor;
        private readonly IEnumerable<FieldItemContentModel> _items;
        private readonly IEnumerable<FieldTrap> _traps;
        private readonly IEnumerable<Enemy> _enemies;
        private readonly AStarPathFinder _pathFinder;

        /// <summary>
        /// Remaining locations to step to; null means a new path is built on the next Navigate
        /// call.
        /// </summary>
        private Queue<Loc> _path;
        /// <summary>
        /// Most recent non-null input direction, used both to pick targets ahead and for the
        /// straight fallback.
        /// </summary>
        private Dir? _lastInputDir = null;

        /// <summary>
        /// ナビゲート途中？
        /// </summary>
        public bool IsNavigating => _path != null && _path.Any();

        public AIDashNavigator(AStarPathFinder pathFinder, Player player, Func<Floor> getFloor, IEnumerable<FieldItemContentModel> items, IEnumerable<FieldTrap> traps, IEnumerable<Enemy> enemies)
        {
            _player = player;
            _getFloor = getFloor;
            _items = items;
            _traps = traps;
            _enemies = enemies;
            _pathFinder = pathFinder;
        }

        /// <summary>
        /// 経路をクリアする。
        /// </summary>
        public void Clear()
        {
            _path = null;
            _lastInputDir = null;
        }

        /// <summary>
        /// Navigate時に指す方向、到着したかを返す
        /// </summary>
        /// <param name="inputDir"></param>
        /// <returns></returns>
        public AIDashResult? Navigate(Dir? inputDir)
        {
            // A null input keeps the earlier direction, so callers need not repeat it on every
            // step.
            _lastInputDir = inputDir ?? _lastInputDir;
            var playerLoc = _player.Loc;
            var floor = _getFloor();
            var room = floor.FindRoom(playerLoc);

            if (_path == null)
            {
                // A target path inside the room takes priority; the straight run is used only when
                // GetPath returns null.
                var reversalPath = GetPath(floor, room, playerLoc);
                if (reversalPath != null)
                {
                    _path = new Queue<Loc>(reversalPath);
                }
                else
                {
                    reversalPath = GetStraightPath(floor, playerLoc, _lastInputDir.GetValueOrDefault());
                    _path = new Queue<Loc>(reversalPath);
                }
            }

            if (_path.Count > 0)
            {
                var destination = _path.Dequeue();
                // Emptying the queue on the last step clears state at once, so IsNavigating is
                // false and the result below reports arrival.
                if (_path.Count == 0) Clear();

                // If the player is not next to the queued location, for example after being moved,
                // navigation ends through the Clear below.
                if (playerLoc.IsNeighbor(destination))
                {
                    return new AIDashResult(playerLoc.Toward(destination), !IsNavigating);
                }
            }

            // Reached with an empty path, such as a straight run blocked from the start, or with a
            // non-adjacent step; null tells the caller to stop.
            Clear();
            return null;
        }

        /// <summary>
        /// Returns null when the player is outside a room, when no candidate lies ahead, or when
        /// the finder finds no route.
        /// </summary>
        private IEnumerable<Loc> GetPath(Floor floor, Room room, Loc playerLoc)
        {
            if (room == null) return null;
            var itemsLocs = CreateFieldItemFinder().GetObjects(room.Id).Where(x => !x.IsChecked && x.Visible).SelectMany(x => x.GetLocs());
            itemsLocs = itemsLocs.Concat(room.InnerEntrances); //部屋の入口は不透明マップだと情報が分かるためここに含める
            if (floor.IsStairsVisible && floor.IsStairsRoom(room) && playerLoc != floor.StairsLoc)
            {
                //可視状態の階段部屋なら、階段を含める
                itemsLocs = itemsLocs.ConcatOrEmpty(floor.StairsLoc);
            }

            var dir = _lastInputDir.GetValueOrDefault();
            // Only an orthogonal direction can set isFrontWallOrWater, because a diagonal front
            // cell is excluded by the IsDiagonal check.
            var front = playerLoc.Forward(dir);
            //プレイヤーの正面の座標が壁か水タイル。左右に隣接したマスなら除外
            var isFrontWallOrWater = !playerLoc.IsDiagonal(front) && (floor.IsWallCell(front) || floor.IsWaterCell(front));
            var isDiagonal = dir.IsDiagonal();

            var destinations = itemsLocs
                .Where(x =>
                {
                    if (x == playerLoc) return false;
                    //方向3マス以内
                    var d = isFrontWallOrWater || isDiagonal ? playerLoc.Toward(x) : GetLongSideDirection(playerLoc, x);
                    // A blocked front widens the accepted cone from the facing direction and its
                    // two neighbours to also include left and right.
                    if (isFrontWallOrWater ? IsForward5(dir, d) : IsForward3(dir, d)) return true;
                    return false;
                })
                .OrderBy(x => playerLoc.SquareDistance(x))
                .ToArray();

            if (destinations.Length == 0) return null;

            var trapsLocs = CreateFieldTrapFinder().GetObjects(room.Id).Where(x => x.Visible).Select(x => x.Loc);
            //見えてる敵の座標
            var enemiesLocs = CreateEnemyFinder().GetObjects(room.Id).Where(x => x.Visible).SelectMany(x => x.Locs);
            // Visible traps and enemies of this room are given to PathFinderMap together with the
            // floor.
            var map = new PathFinderMap(floor, trapsLocs.Concat(enemiesLocs).ToArray());
            var path = _pathFinder.GetReversalPath(playerLoc.ToGraphPosition(), destinations.First().ToGraphPosition(), map);
            if (path == null) return null;
            // The finder's path is reversed and its first position skipped before it is converted
            // back to Loc values for the queue.
            return path.Reverse().Skip(1).Select(x => Loc.FromGraphPosition(x));
        }

        /// <summary>
        /// Lazy sequence of each cell ahead until CanAdvance fails; the Queue constructor in
        /// Navigate reads it at once, so an immediately blocked direction yields an empty queue.
        /// </summary>
        private IEnumerable<Loc> GetStraightPath(Floor floor, Loc playerLoc, Dir inputDir)
        {
            var loc = playerLoc;
            while (floor.CanAdvance(loc, inputDir))
            {
                loc = loc.Forward(inputDir);
                yield return loc;
            }
        }

        /// <summary>
        /// Example: an offset of row 1, column 3 becomes Loc(0, 3), a purely horizontal direction;
        /// equal absolute offsets keep the diagonal.
        /// </summary>
        private static Dir GetLongSideDirection(Loc origin, Loc destination)
        {
            var d = destination - origin;
            var dc = System.Math.Abs(d.Col);
            var dr = System.Math.Abs(d.Row);
            if (dc > dr) d = new Loc(0, d.Col);
            else if (dc < dr) d = new Loc(d.Row, 0);
            return d.ToDir();
        }

        private bool IsForward3(Dir current, Dir target)
        {
            if (current == target) return true;
            if (current.Clockwise(1) == target) return true;
            if (current.Anticlockwise(1) == target) return true;
            return false;
        }

        private bool IsForward5(Dir current, Dir target)
        {
            if (current == target) return true;
            if (current.Clockwise(1) == target) return true;
            if (current.Anticlockwise(1) == target) return true;
            if (current.Right() == target) return true;
            if (current.Left() == target) return true;
            return false;
        }

        /// <summary>
        /// Each call builds a fresh finder that keys objects by the id of the room containing them
        /// on the current floor, or by null outside rooms, so GetObjects(room.Id) returns only the
        /// player's room.
        /// </summary>
        private LocatableObjectFinder<FieldItemContentModel> CreateFieldItemFinder() => new LocatableObjectFinder<FieldItemContentModel>(_items, x =>
        {
            var room = _getFloor().FindRoom(x);
            if (room == null) return null;
            return room.Id;
        });

        private LocatableObjectFinder<FieldTrap> CreateFieldTrapFinder() => new LocatableObjectFinder<FieldTrap>(_traps, x =>
        {
            var room = _getFloor().FindRoom(x);
            if (room == null) return null;
            return room.Id;
        });

        private LocatableObjectFinder<Enemy> CreateEnemyFinder() => new LocatableObjectFinder<Enemy>(_enemies, x =>
        {
            var room = _getFloor().FindRoom(x);
            if (room == null) return null;
            return room.Id;
        });
    }
}
