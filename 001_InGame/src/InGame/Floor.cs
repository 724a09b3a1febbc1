/*
 * Answers questions about one dungeon floor by wrapping a MapModel. Most members pass straight
 * through to the map, while the movement, attack, placement and line-of-sight checks combine its
 * cell tests with the player, enemy, item and trap positions that callers pass in. Floor keeps no
 * state of its own beyond the map reference, so every answer reflects the map's current contents,
 * including the stairs visibility set through the Show and Hide methods. Quad characters are
 * handled by testing each cell returned by Quad() instead of a single location.
 */
using UnityEngine;
using BrateVo.DotRike;
using System.Collections.Generic;
using System.Linq;
using System;
using FieldItem = InGame.FieldItemContentModel;

namespace InGame
{
    public class Floor
    {
        // テキストで示されたマップ
        private MapModel _map;
        public MapModel Map { get => _map; }
        public int Rows { get => _map.Rows; }
        public int Cols { get => _map.Cols; }
        public Loc StairsLoc { get => _map.StairsLoc; }

        // 部屋リスト
        public Room[] Rooms { get => _map.Rooms; }

        public bool IsSpotlight { get => _map.IsSpotlight; }
        public int MapChipId { get => _map.MapChipId; }
        /// <summary>
        /// True for any state other than IsHidden, so IsCrystalHidden also counts as visible.
        /// </summary>
        public bool IsStairsVisible { get => _map.StairsVisible != MapModel.StairsVisibleState.IsHidden; }
        /// <summary>
        /// True once any room flagged as an enemy house has been entered; false when the floor has
        /// no such room.
        /// </summary>
        public bool IsEnteredEnemyHouse { get => Rooms.Any(e => e.IsEnemyHouse && e.IsEntered); }

        public Floor(MapModel map)
        {
            _map = map;
        }

        public void RevealMinimap()
        {
            _map.MappingModel.VisitAll();
        }

        // 指定座標が1キャラでもいたらtrue
        private bool ExistsEnemy(Loc loc, IList<Enemy> enemies)
        {
            // A quad enemy counts as present if any cell from its Loc.Quad() matches; otherwise
            // only its own Loc is compared. An empty list yields false.
            foreach (var enemy in enemies)
            {
                if (enemy.IsQuad)
                {
                    // 四方の座標のいずれかと一致
                    foreach (var l in enemy.Loc.Quad())
                    {
                        if (l == loc)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    if (enemy.Loc == loc)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // 方向指定で攻撃できるか
        public bool CanDirectAttack(Loc fm, Dir front)
        {
            Loc forward = fm.Forward(front);
            // Non-adjacent targets are rejected before any cell test.
            if (!fm.IsNeighbor(forward))
            {
                return false;
            }

            // The target must be a room, passage or water cell. Water is then allowed in
            // CanAdvance so a water target is accepted, but the diagonal corner rule still
            // applies: attacking from (5,5) to (4,6) fails if (5,6) or (4,5) is a wall.
            if (IsRoomCell(forward) || IsPassageCell(forward) || IsWaterCell(forward))
            {
                //攻撃判定。移動可能ならtrue(移動可能ならLocが変わっている)
                bool canMoveWater = true;
                return CanAdvance(fm, fm.Toward(forward), canMoveWater);
            }

            return false;
        }

        // 方向指定で移動可能か判定する。canMoveWater は水の上でも歩ける場合はtrue。
        public bool CanAdvance(Loc fm, Dir dir, bool canMoveWater = false)
        {
            Loc to = fm.Forward(dir);
            // Delegates to the Loc overload, which repeats the adjacency check.
            return CanAdvance(fm, to, canMoveWater);            
        }

        // 指定座標へ移動可能か判定する。canMoveWater は水の上でも歩ける場合はtrue。
        public bool CanAdvance(Loc fm, Loc to, bool canMoveWater = false)
        {
            // 隣接していなければ移動不可能
            if (!fm.IsNeighbor(to))
            {
                return false;
            }

            // A cell that is neither room nor passage is accepted only when it is water and
            // canMoveWater is true.
            if (!_map.IsRoomCell(to) && !_map.IsPassageCell(to))
            {
                // 通路でも部屋でもない
                if (!canMoveWater || !_map.IsWaterCell(to))
                {
                    // 水も歩けないか水の上でもない
                    return false;
                }
            }

            // A diagonal step needs both orthogonal corner cells free of walls: moving from (3,3)
            // to (4,4) checks (3,4) and (4,3), and either one being a wall blocks the move.
            if (fm.IsDiagonal(to))
            {
                // 斜めに移動しようとしている
                if (_map.IsWallCell(fm.Row, to.Col) || _map.IsWallCell(to.Row, fm.Col))
                {
                    // 2方向が塞がれているため移動不能
                    return false;
                }
            }

            return true;
        }

        public bool CanAdvanceQuad(Loc fm, Dir front, bool canMoveWater)
        {
            Room room = FindRoom(fm);
            // The caller must stand in a room; the whole shifted block has to stay within that
            // same room.
            Assert.IsNotNull(room);

            // Every cell of the block one step toward front must be inside the room and be a room
            // cell, or a water cell when canMoveWater is set (&& binds before ||). Unlike
            // CanAdvance, there is no adjacency or wall-corner test.
            if (!fm.Forward(front).Quad().All(e => room.IsInside(e) && (_map.IsRoomCell(e) || canMoveWater && _map.IsWaterCell(e))))
            {
                return false;
            }

            return true;
        }

        // 指定座標が含まれている部屋を返す。どの部屋にも含まれていなかったらnull。
        public Room FindRoom(Loc loc)
        {
            return _map.FindRoom(loc);
        }

        public Room FindRoomIncludingOuterEntrance(Loc loc)
        {
            return _map.FindRoomIncludingOuterEntrance(loc);
        }

        // 階段がある部屋か
        public bool IsStairsRoom(Room room)
        {
            // Uses the map's current StairsLoc whether or not the stairs are visible.
            return room.IsInside(StairsLoc);
        }

        // 同じ部屋にいるか。廊下にいる場合はfalse
        public bool IsSameRoom(Loc a, Loc b)
        {
            return _map.IsSameRoom(a, b);
        }

        public bool IsSameRoomIncludeingOuterEntrance(Loc a, Loc b)
        {
            return _map.IsSameRoomIncludingOuterEntrance(a, b);
        }

        // 同じ部屋にいて一定の距離以内にいるかどうか
        public bool IsSameRoomInRange(Loc playerLoc, Loc enemyLoc, bool isQuad, int range)
        {
            // Different rooms, or either position outside a room, end the check before any
            // distance is measured.
            if (!IsSameRoom(playerLoc, enemyLoc))
            {
                return false;
            }

            if (isQuad)
            {
                // For a quad enemy the distance is the smallest over its cells. With the player at
                // (2,2) and cells (5,5), (5,6), (6,5) and (6,6), the minimum Chebyshev distance is
                // 3, so a range of 3 passes.
                int dist = int.MaxValue;
                foreach (Loc loc in enemyLoc.Quad())
                {
                    dist = Math.Min(dist, loc.ChebyshevDistance(playerLoc));
                }
                return dist <= range;
            }
            
            return playerLoc.ChebyshevDistance(enemyLoc) <= range;
        }

        // 壁座標含め部屋内にいるかどうか
        public bool InRoom(Loc loc)
        {
            return _map.InRoom(loc);
        }

        public bool InRoomExcludeWallCell(Loc loc)
        {
            return _map.InRoomExcludeWallCell(loc);
        }

        public bool IsRoomCell(Loc loc)
        {
            return _map.IsRoomCell(loc);
        }

        public bool IsPassageCell(Loc loc)
        {
            return _map.IsPassageCell(loc);
        }

        public bool IsWaterCell(Loc loc)
        {
            return _map.IsWaterCell(loc);
        }

        public bool IsRoomCellOrPassageCell(Loc loc)
        {
            return _map.IsRoomCellOrPassageCell(loc);
        }

        public bool IsWallCell(Loc loc)
        {
            return _map.IsWallCell(loc);
        }

        public bool IsNotWallCell(Loc loc)
        {
            return _map.IsNotWallCell(loc);
        }

        public bool InFloor(Loc loc)
        {
            return !_map.OutOfMap(loc);
        }

        public char GetCell(Loc loc)
        {
            return _map.GetCell(loc);
        }

        public bool CanPlaceItem(Loc loc, IList<FieldItem> fieldItems, List<FieldTrap> fieldTraps)
        {
            // Checks run in order and the first failure returns false. The cell must be a room or
            // passage cell, must not be water or the stairs, and must not already hold an item or
            // trap. Enemies and the player are not considered.
            if (!IsRoomCellOrPassageCell(loc))
            {
                return false;
            }
            if (IsWaterCell(loc))
            {
                return false;
            }
            if (StairsLoc == loc)
            {
                return false;
            }
            for (int i = 0; i < fieldItems.Count; i++)
            {
                if (fieldItems[i].Loc == loc)
                {
                    return false;
                }
            }
            for (int i = 0; i < fieldTraps.Count; i++)
            {
                if (fieldTraps[i].Loc == loc)
                {
                    return false;
                }
            }
            return true;
        }

        // 座標とその上に乗ったことがある敵リストを指定して、キャラが配置できるか判定
        public bool CanPlaceCharacter(Loc loc, Loc playerLoc, IList<Enemy> enemies, bool disallowWaterCell)
        {
            // A cell is rejected only if it is a wall, holds the player, is water while
            // disallowWaterCell is set, or holds an enemy. Items, traps and stairs do not block a
            // character.
            if (IsWallCell(loc))
            {
                // 壁は配置不可
                return false;
            }
            if (loc == playerLoc)
            {
                // プレイヤーがいる座標には配置不可
                return false;
            }
            if (IsWaterCell(loc) && disallowWaterCell)
            {
                // 水は配置不可
                return false;
            }
            if (ExistsEnemy(loc, enemies))
            {
                // 誰かいる座標には配置不可
                return false;
            }
            return true;
        }

        public bool CanPlaceQuadCharacter(CharacterBase quadCharacter, Loc loc, Loc playerLoc, IList<Enemy> enemies)
        {
            // Callers must pass a quad character; its block is the cells of loc.Quad().
            Assert.IsTrue(quadCharacter.IsQuad);
            var locs = loc.Quad();
            
            // Every cell of the block must avoid the player and lie inside a room, excluding its
            // wall cells.
            if (locs.Any(e => e == playerLoc))
            {
                return false;
            }

            if (!locs.All(e => InRoomExcludeWallCell(e)))
            {
                return false;
            }

            for (int i = 0; i < enemies.Count; i++)
            {
                var enemy = enemies[i];
                // The character itself is skipped, so placing it again does not collide with its
                // own current cells.
                if (quadCharacter == enemy)
                {
                    continue;
                }
                // Quad enemies block through every cell in Locs and single-cell enemies only
                // through Loc; any overlap rejects the placement.
                if (enemy.IsQuad)
                {
                    foreach (var l in enemy.Locs)
                    {
                        for (int j = 0; j < locs.Length; j++)
                        {
                            if (locs[j] == l)
                            {
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < locs.Length; j++)
                    {
                        if (locs[j] == enemy.Loc)
                        {
                            return false;
                        }
                    }
                }
            }

            // Water is checked last. A single water cell in the block is enough to require
            // CanMoveWater.
            if (locs.Any(e => IsWaterCell(e)))
            {
                // 水等に設置した時
                if (!quadCharacter.CanMoveWater)
                {
                    return false;
                }
            }

            return true;
        }

        public bool InSight(Loc srcLoc, Dir srcDir, Loc dstLoc, int visibilityRangeOnPassage)
        {
            // Adjacent cells and anything in the same room are visible with no facing or distance
            // test.
            if (srcLoc.IsNeighbor(dstLoc))
            {
                return true;
            }
            if (IsSameRoom(srcLoc, dstLoc))
            {
                return true;
            }

            // From a passage, the target must lie within visibilityRangeOnPassage on both axes and
            // must not be behind the viewer. The dot product of the facing vector and the
            // (col,row) offset must be non-negative, so targets to the side count. For example, an
            // offset of (-2,1) against a facing of (1,0) gives -2 and is not seen.
            if (IsPassageCell(srcLoc))
            {
                // 通路にいる
                if (Math.Abs(srcLoc.Row - dstLoc.Row) <= visibilityRangeOnPassage &&
                    Math.Abs(srcLoc.Col - dstLoc.Col) <= visibilityRangeOnPassage)
                {
                    // 視認範囲より通路が短い
                    // キャラの向きと相手方向のベクトルの内積
                    Vector2Int dirVec = srcDir.ToVector2();
                    Vector2Int diff = new Vector2Int(dstLoc.Col, dstLoc.Row) - new Vector2Int(srcLoc.Col, srcLoc.Row);
                    if (Vector2.Dot(dirVec, diff) >= 0.0f)
                    {
                        // 見える
                        return true;
                    }
                }
            }
            else if (IsRoomCell(srcLoc))
            {
                // 部屋にいる
                Room room = FindRoom(srcLoc);
                Assert.IsNotNull(room);
                // From inside a room, the only addition to the same-room rule is the outer
                // entrance cells of the viewer's own room.
                if (room.IsOuterEntrance(dstLoc))
                {
                    //入口は見える
                    return true;
                }
            }

            // Reached when the passage or room tests fail, or when the viewer stands on any other
            // cell type.
            return false;
        }

        public int GetNumberOfPassages(Loc loc)
        {
            // ごり押しすでに廊下にいるとき廊下は+1して数えてしまうことに注意
            return _map.GetNumberOfPassages(loc);
        }

        public Loc[] CollectRoomCellLocs()
        {
            List<Loc> result = new List<Loc>();

            foreach (Room room in _map.Rooms)
            {
                // Range(false) is filtered to room cells, which leaves out walls and water; the
                // assertion below checks this.
                result.AddRange(room.Range(false).Where(e => IsRoomCell(e)));
            }

            Assert.IsFalse(result.Any(e => IsWallCell(e) || IsWaterCell(e)));

            return result.ToArray();
        }

        public Room GetEnemyHouseRoom()
        {
            // Returns the first enemy-house room, or null when there is none.
            return Rooms.FirstOrDefault(e => e.IsEnemyHouse);
        }

        public int[] GetMinimapInterruptionData()
        {
            return _map.MappingModel.ToInterruptionData();
        }

        /// <summary>
        /// Each setter only changes the map's StairsVisible state, which IsStairsVisible reads
        /// back.
        /// </summary>
        public void ShowStairs() => _map.SetStairsVisible(MapModel.StairsVisibleState.IsShowing);
        public void HideStairs() => _map.SetStairsVisible(MapModel.StairsVisibleState.IsHidden);
        public void ShowStairsCrystal() => _map.SetStairsVisible(MapModel.StairsVisibleState.IsShowing);
        public void ShowStairsCrystalPlate() => _map.SetStairsVisible(MapModel.StairsVisibleState.IsCrystalHidden);
        public void HideStairsCrystal() => _map.SetStairsVisible(MapModel.StairsVisibleState.IsCrystalHidden);
    }
}
