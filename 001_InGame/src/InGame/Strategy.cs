/*
 * Plans every enemy's actions for one turn and returns them as a list of Act objects. Decide
 * resets the shared occupancy map with the player's expected next cell and every enemy's cell,
 * then sorts the enemies by squared distance to that cell. It then runs Logic_Decide again and
 * again for each undecided enemy until a full pass decides nothing. Logic_Decide picks a Logic_*
 * routine from the enemy's status and StrategyType, and those routines rely on shared movement and
 * attack helpers. A helper that commits an action appends to _acts, and a move also updates _cmap
 * at once, so enemies decided later see the new positions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WelneLio.Graphs;
using WelneLio.Randoms;
using BrateVo.DotRike;
using StatusType = BrateVo.DotRike.StatusType;

namespace InGame
{
    public class Strategy
    {
        /// <summary>
        /// Set at the start of each Decide call and read by almost every helper, so the helpers
        /// only work inside a Decide call.
        /// </summary>
        Floor _floor;
        RandomBase _random;
        AStarPathFinder _pathFinder;
        /// <summary>
        /// Indexed by position in the sorted enemies list, not by enemy id; true means the enemy
        /// needs no more decisions this turn. It starts with 128 slots and is replaced by an array
        /// twice the enemy count when there are more enemies than slots.
        /// </summary>
        bool[] _actDecided = new bool[128];
        /// <summary>
        /// Tracks which character holds which cell for the turn being planned. Decide fills it, and
        /// every committed move updates it, so two enemies never claim the same cell and no enemy
        /// enters the player's next cell.
        /// </summary>
        CharacterMap _cmap = new CharacterMap();
        /// <summary>
        /// Reused across calls: Decide clears this list and returns the same instance, so a caller
        /// that keeps the result sees it emptied by the next Decide.
        /// </summary>
        List<Act> _acts = new List<Act>();

        public Strategy(AStarPathFinder pathFinder)
        {
            // The path finder is the only state kept from one Decide call to the next.
            _pathFinder = pathFinder;
        }

        /// <summary>
        /// Returns the Forwards5 cells around the direction from fm toward to, sorted so the cell
        /// with the smallest SquareDistance to the target comes first. Callers try them in that
        /// order and stop at the first accepted move. Array.Sort is not stable, so cells at equal
        /// distance keep no fixed order.
        /// </summary>
        Loc[] Approach(Loc fm, Loc to)
        {
            var dir = fm.Toward(to);
            var locs = fm.Forwards5(dir);
            Array.Sort(locs, (a, b) =>
            {
                var a2 = a.SquareDistance(to);
                var b2 = b.SquareDistance(to);
                return a2.CompareTo(b2);
            });
            return locs;
        }

        /// <summary>
        /// Fallback order used by TryAdvance: straight ahead, one step clockwise and then
        /// anticlockwise, two steps each way, and the opposite direction last.
        /// </summary>
        Dir[] AdvanceDirs(Dir dir)
        {
            return new[]
            {
                dir,
                dir.Clockwise(1),
                dir.Anticlockwise(1),
                dir.Clockwise(2),
                dir.Anticlockwise(2),
                dir.Opposite(),
            };
        }

        /// <summary>
        /// Moves one step to the first Approach cell that TryMoveTo accepts. When it returns false,
        /// _acts and _cmap are left unchanged.
        /// </summary>
        bool TryApproach(Enemy enemy, Loc enemyLoc, Loc dest, Loc playerNextLoc)
        {
            foreach (var loc in Approach(enemyLoc, dest))
            {
                if (TryMoveTo(enemy, enemyLoc, loc, playerNextLoc))
                    return true;
            }
            return false;
        }

        /// <summary>接敵できない場合のために、敵の向きを基準に前進する処理</summary>
        bool TryAdvance(Enemy enemy, Loc enemyLoc, Loc playerNextLoc)
        {
            // On a first act enemyLoc equals the stored position, so the stored facing is used. On
            // a second act enemyLoc is where the first move ends, so the front becomes the
            // direction of that first move.
            var front = enemy.Loc == enemyLoc ? enemy.Dir : enemy.Loc.Toward(enemyLoc);
            var dirs = AdvanceDirs(front);

            for (int i = 0; i < dirs.Length; i++)
            {
                if (TryMoveDir(enemy, enemyLoc, dirs[i], playerNextLoc)) return true;
            }
            return false;
        }

        /// <summary>プレイヤーの位置を考慮して移動する (正方形は考えない)</summary>
        bool TryMoveTo(Enemy enemy, Loc enemyLoc, Loc to, Loc playerNextLoc)
        {
            // Handles only single-cell enemies taking one step to a neighbouring cell; quad
            // enemies move through TryMoveQuadDir instead.
            Assert.IsTrue(enemyLoc.IsNeighbor(to) && !enemy.IsQuad);

            // A stunned enemy cannot step, so every move helper built on this one fails for it.
            if (enemy.IsStatus(StatusType.Stun)) return false;
            // _cmap also holds the player's expected next cell, so this check keeps enemies from
            // stepping onto the player.
            if (_cmap.IsOccupied(to)) return false;

            // An enemy standing in a passage may not step into an enemy-house room that has not
            // been entered yet. From a room cell this check is skipped, and a target cell with no
            // room is allowed.
            if (_floor.IsPassageCell(enemyLoc))
            {
                var room = _floor.FindRoom(to);
                if (room != null && room.IsEnemyHouse && !room.IsEntered) return false;
            }

            var dir = enemyLoc.Toward(to);
            // The floor decides passability from the current cell along the step direction, with
            // the enemy's CanMoveWater flag passed through.
            if (_floor.CanAdvance(enemyLoc, dir, enemy.CanMoveWater))
            {
                _acts.Add(new ActEnemyMove(enemy, to, playerNextLoc));
                // Updating _cmap right away reserves the destination and frees the old cell for
                // enemies decided later in this call.
                _cmap.Move(enemyLoc, to, enemy);
                return true;
            }
            return false;
        }

        /// <summary>プレイヤーの位置を考慮して移動する (軽量)</summary>
        bool TryMoveDir(Enemy enemy, Loc enemyLoc, Dir front, Loc playerNextLoc)
        {
            if (enemy.IsQuad)
            {
                return TryMoveQuadDir(enemy, enemyLoc, front, playerNextLoc);
            }
            else
            {
                return TryMoveTo(enemy, enemyLoc, enemyLoc.Forward(front), playerNextLoc);
            }
        }

        bool TryMoveQuadDir(Enemy enemy, Loc enemyLoc, Dir front, Loc playerNextLoc)
        {
            Assert.IsTrue(enemy.IsQuad);

            if (enemy.IsStatus(StatusType.Stun))
                return false;

            // A quad enemy shifts its anchor cell by one step. The floor must allow the whole
            // block to advance, and _cmap, asked with the enemy itself, must allow the block at
            // the new anchor.
            var advLoc = enemyLoc.Forward(front);
            if (_floor.CanAdvanceQuad(enemyLoc, front, enemy.CanMoveWater) && _cmap.CanOccupyQuad(advLoc, enemy))
            {
                _acts.Add(new ActEnemyMove(enemy, advLoc, playerNextLoc));
                _cmap.Move(enemyLoc, advLoc, enemy);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The character found by CanDirectAttack and the cell it stands on; a null result means
        /// nothing can be struck.
        /// </summary>
        struct DirectAttackSearchResult
        {
            public CharacterBase Target;
            public Loc TargetLoc;
        }

        /// <summary>
        /// For a single-cell enemy only the cell straight ahead is checked, and the floor must
        /// allow an attack from enemyLoc toward front. For a quad enemy the FrontQuad cells are
        /// checked, plus two more for diagonal fronts, each from the target's cell toward the
        /// enemy. The first match in cell order wins.
        /// </summary>
        DirectAttackSearchResult? CanDirectAttack(Enemy enemy, Loc enemyLoc, Dir front)
        {
            if (enemy.IsQuad)
            {
                var locs = enemyLoc.FrontQuad(front);
                if (front.IsDiagonal())
                {
                    // basePoint is the first front cell stepped back once. The two added cells are
                    // its neighbours one step clockwise and one step anticlockwise of front, which
                    // widens a diagonal quad's reach.
                    var basePoint = locs[0].Forward(front.Opposite());

                    locs = locs.Concat(new[]
                    {
                        basePoint.Forward(front.Clockwise(1)),
                        basePoint.Forward(front.Anticlockwise(1))
                    }).ToArray();
                }

                foreach (var loc in locs)
                {
                    if (_cmap.IsOccupied(loc) && _floor.CanDirectAttack(loc, front.Opposite()))
                    {
                        var target = _cmap.GetCharacter(loc);
                        // A quad target found only on one of the two added diagonal cells does not
                        // count. It must sit on a FrontQuad cell, and otherwise the search moves
                        // on to the next cell.
                        if (target.IsQuad)
                        {
                            var locsT = enemyLoc.FrontQuad(front);
                            if (locsT.Contains(loc))
                                return new DirectAttackSearchResult { Target = target, TargetLoc = loc };
                        }
                        else
                        {
                            return new DirectAttackSearchResult { Target = target, TargetLoc = loc };
                        }
                    }
                }
                return null;
            }
            else
            {
                var loc = enemyLoc.Forward(front);
                if (_cmap.IsOccupied(loc) && _floor.CanDirectAttack(enemyLoc, front))
                {
                    var target = _cmap.GetCharacter(loc);
                    return new DirectAttackSearchResult { Target = target, TargetLoc = loc };
                }
                return null;
            }
        }

        bool TryDirectAttack(Enemy enemy, Loc enemyLoc, Dir front)
        {
            // Enemies with DirectAttackEnabled off never melee through this helper, even when
            // adjacent.
            if (!enemy.DirectAttackEnabled) return false;

            var target = CanDirectAttack(enemy, enemyLoc, front);
            if (target != null)
            {
                // The attack goes to whatever character stands in the cell, not only the player,
                // so a random front, as under confusion, can hit another enemy.
                _acts.Add(enemy.CreateActAttack(target.Value.Target, target.Value.TargetLoc, _random));
                return true;
            }
            return false;
        }


        /// <summary>
        /// What ends a straight scan: the player's next cell, any other occupied cell, or a wall.
        /// </summary>
        enum HitResultType { Player = 0, Enemy, Wall };
        struct HitResult
        {
            public HitResultType Type;
            public int Distance;
        }

        /// <summary>
        /// Scans from the cell after src along dir until it reaches a wall. Distance counts cells
        /// from src: the player directly ahead gives Player 1, and a wall directly ahead gives Wall
        /// 1. The player check comes before the occupancy check because _cmap also marks the
        /// player's cell.
        /// </summary>
        HitResult FindHitTarget(Loc src, Dir dir, Loc playerLoc)
        {
            var loc = src.Forward(dir);
            var i = 1; //numbering
            while (!_floor.IsWallCell(loc))
            {
                if (loc == playerLoc) return new HitResult { Type = HitResultType.Player, Distance = i };
                if (_cmap.IsOccupied(loc)) return new HitResult { Type = HitResultType.Enemy, Distance = i };

                loc = loc.Forward(dir);
                i += 1;
            }
            return new HitResult { Type = HitResultType.Wall, Distance = i };
        }

        bool PositionRelation_StraightLine(Enemy enemy, Loc enemyLoc, Loc playerNextLoc, int range)
        {
            //敵が隣に居る場合
            if (IsNeighborEnemyTo(enemy, enemyLoc, playerNextLoc)) return true;

            // Outside adjacency, the enemy must stand in a room, and the player must be in the
            // same room or on its outer entrance; a passage cell gives false here.
            var i1 = _floor.FindRoom(enemyLoc);
            if (i1 == null) return false;
            var i2 = _floor.FindRoomIncludingOuterEntrance(playerNextLoc);
            if (i1 != i2) return false;

            if (enemy.IsQuad)
            {
                // For a quad enemy every front lane is scanned. The player must be hit in some
                // lane, and no lane may stop earlier. Example: lanes giving Player at 3 and Enemy
                // at 2 make min 2, so the answer is false even with range 5.
                var frontQuad = Utils.CalcFrontQuad(enemyLoc, playerNextLoc);
                var locs = frontQuad.Item1;
                var front = frontQuad.Item2;
                var hits = locs.Select(e => FindHitTarget(e, front, playerNextLoc)).ToArray();
                var k = Array.FindIndex(hits, _ => _.Type == HitResultType.Player);
                if (k != -1)
                {
                    var hit = hits[k];
                    var min = hits.Min(_ => _.Distance);
                    return hit.Distance == min && hit.Distance <= range;
                }
                return false;
            }
            else
            {
                // The single line along Toward finds the player only when the player lies on that
                // line from enemyLoc; anything else along the way, or a wall, gives a non-Player
                // result.
                var hit = FindHitTarget(enemyLoc, enemyLoc.Toward(playerNextLoc), playerNextLoc);
                return hit.Type == HitResultType.Player && hit.Distance <= range;
            }
        }

        /// <summary>
        /// For quad enemies in the same room only. All front lanes slide forward together one cell
        /// per loop, and the answer is true at the first step where a lane lands on the player and
        /// no lane lands on a wall.
        /// </summary>
        bool IsStraightLineInRoom(Enemy enemy, Loc enemyLoc, Loc playerNextLoc)
        {
            if (!enemy.IsQuad) return false;

            if (!_floor.IsSameRoom(enemyLoc, playerNextLoc)) return false;

            var frontQuad = Utils.CalcFrontQuad(enemyLoc, playerNextLoc);
            var locs = frontQuad.Item1;
            var front = frontQuad.Item2;

            //少なくとも1つの座標が一致していなければ、条件を満たしえない
            if (!locs.Any(_ => _.IsLine(playerNextLoc))) return false;

            // The loop ends once any lane reached a wall in the last step. So if the player is met
            // in the same step that another lane hits a wall, walls is 1, nothing is returned, and
            // the result is false.
            while (locs.All(e => !_floor.IsWallCell(e)))
            {
                var walls = 0;
                var hit = false;
                for (var i = 0; i < locs.Length; i++)
                {
                    locs[i] = locs[i].Forward(front);

                    if (_floor.IsWallCell(locs[i])) walls += 1;
                    if (locs[i] == playerNextLoc) hit = true;
                }
                if (hit && walls == 0)
                {
                    return true;
                }
            }
            return false;
        }

        bool IsNeighborEnemyTo(Enemy enemy, Loc enemyLoc, Loc to)
        {
            if (enemy.IsQuad)
            {
                // For a quad enemy, adjacency is measured from each cell of its Quad, so any
                // touching cell counts.
                return enemyLoc.Quad().Any(e => e.IsNeighbor(to));
            }
            else
            {
                return enemyLoc.IsNeighbor(to);
            }
        }

        /// <summary>
        /// True when the enemy touches the player's next cell and the floor allows a direct attack
        /// between them. The quad branch checks from the player's cell toward the touching enemy
        /// cell; the single branch checks from the enemy toward the player.
        /// </summary>
        bool IsMatchSkillCondition_CanDirectAttack(Enemy enemy, Loc enemyLoc, Loc playerNextLoc)
        {
            if (enemy.IsQuad)
            {
                if (enemyLoc.Quad().Any(e => e.IsNeighbor(playerNextLoc) &&
                                        _floor.CanDirectAttack(playerNextLoc, playerNextLoc.Toward(e))))
                {
                    return true;
                }
            }
            else
            {
                return IsNeighborEnemyTo(enemy, enemyLoc, playerNextLoc) &&
                       _floor.CanDirectAttack(enemyLoc, enemyLoc.Toward(playerNextLoc));
            }
            return false;
        }

        /// <summary>invokeskillするか？</summary>
        bool IsMatchSkillCondition(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc)
        {
            // Maps SkillConditionType to a position test; SkillConditionValue supplies the range
            // where one is needed. Types not listed return false.
            var sct = enemy.SkillConditionType;
            switch (sct)
            {
                case SkillConditionType.None:
                    return false;
                case SkillConditionType.DirectLine:
                    return IsMatchSkillCondition_CanDirectAttack(enemy, enemyLoc, playerNextLoc);
                case SkillConditionType.OneBlockAway:
                    return IsNeighborEnemyTo(enemy, enemyLoc, playerNextLoc);
                case SkillConditionType.InRoomOrOneBlockAway:
                    // Adjacency is enough; otherwise sharing a room at any distance passes.
                    return IsNeighborEnemyTo(enemy, enemyLoc, playerNextLoc) || _floor.IsSameRoom(enemyLoc, playerNextLoc);
                case SkillConditionType.StraightLineInRange:
                    return PositionRelation_StraightLine(enemy, enemyLoc, playerNextLoc, enemy.SkillConditionValue);
                case SkillConditionType.Always:
                    return true;
                case SkillConditionType.InRoomWithRange:
                    return _floor.IsSameRoomInRange(playerNextLoc, enemyLoc, enemy.IsQuad, enemy.SkillConditionValue);
                case SkillConditionType.StraightLineInRoom:
                {
                    return IsStraightLineInRoom(enemy, enemyLoc, playerNextLoc);
                }
                // Adjacency passes at once; otherwise the player must be in the same room within
                // SkillConditionValue.
                case SkillConditionType.OneBlockAwayOrInRoomWithRange:
                    if (IsNeighborEnemyTo(enemy, enemyLoc, playerNextLoc)) return true;
                    if (_floor.IsSameRoomInRange(playerNextLoc, enemyLoc, enemy.IsQuad, enemy.SkillConditionValue))
                        return true;
                    return false;
                case SkillConditionType.DirectLinePlayerPoison:
                    return IsMatchSkillCondition_CanDirectAttack(enemy, enemyLoc, playerNextLoc) &&
                           player.IsStatus(StatusType.Poison);
                case SkillConditionType.DirectLinePlayerSmackDowned:
                    return IsMatchSkillCondition_CanDirectAttack(enemy, enemyLoc, playerNextLoc) &&
                           player.IsStatus(StatusType.SmackDowned);
                // Both bread-pursuer conditions share one test: the enemy must be in Stasis and
                // the player in the same room within range.
                case SkillConditionType.SkillBreadPursuerPoison:
                case SkillConditionType.SkillBreadPursuerSmackDowned:
                    return enemy.IsStatus(StatusType.Stasis) &&
                           _floor.IsSameRoomInRange(playerNextLoc, enemyLoc, enemy.IsQuad, enemy.SkillConditionValue);
            }
            return false;
        }

        /// <summary>敵の意図として使いたいかどうか (確率も込）</summary>
        bool ShouldInvokeSkillAttack(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc)
        {
            // The caller must have checked CanInvokeSkill. The && stops early, so the probability
            // roll happens only after the position test passes.
            Assert.IsTrue(enemy.CanInvokeSkill());
            return IsMatchSkillCondition(enemy, enemyLoc, player, playerNextLoc) &&
                   Utils.IsFire(enemy.SkillInvokeProbability, _random);
        }

        /// <summary>
        /// The RangeHealOneAttack skill targets the player when the player is cursed, and otherwise
        /// the hurt enemy with the lowest Hp. In a passage both choices need the player adjacent.
        /// In a room the player must share the room, and the range comes from Skill.Value1.
        /// </summary>
        bool Logic_Healer(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc, List<Enemy> enemies)
        {
            Assert.IsTrue(enemy.SkillId == SkillType.RangeHealOneAttack);
            Assert.IsTrue(enemy.CanInvokeSkill());

            var isPlayerCursed = player.IsStatus(StatusType.Curse);
            if (_floor.IsPassageCell(enemyLoc))
            {
                if (isPlayerCursed)
                {
                    // Against a cursed player adjacency alone fires the skill, with no probability
                    // roll.
                    if (enemyLoc.IsNeighbor(playerNextLoc))
                    {
                        _acts.Add(enemy.CreateActSkillAttack(player));
                        return true;
                    }
                }
                else
                {
                    if (enemyLoc.IsNeighbor(playerNextLoc))
                    {
                        Enemy lowHpEnemy = null;
                        int minHp = int.MaxValue;
                        // Keeps the neighbouring enemy with the lowest Hp among those not at full
                        // Hp. Because the test is strict, the first one in list order wins on
                        // equal Hp.
                        foreach (var en in enemies)
                        {
                            if (en.IsNeighbor(enemyLoc))
                            {
                                if (!en.IsFullHp && minHp > en.Hp)
                                {
                                    minHp = en.Hp;
                                    lowHpEnemy = en;
                                }
                            }
                        }
                        if (lowHpEnemy != null && Utils.IsFire(enemy.SkillInvokeProbability, _random))
                        {
                            _acts.Add(enemy.CreateActSkillAttack(lowHpEnemy));
                            return true;
                        }
                    }
                }
                return false;
            }
            else
            {
                Assert.IsTrue(_floor.InRoom(enemyLoc));
                // The range is compared with Chebyshev distance, in both the cursed and the
                // healing branch.
                var range = enemy.Skill.Value1;
                if (isPlayerCursed)
                {
                    // A cursed player standing on the room's outer entrance still counts as in the
                    // room here.
                    if (_floor.IsSameRoomIncludeingOuterEntrance(enemyLoc, playerNextLoc) &&
                        enemyLoc.ChebyshevDistance(playerNextLoc) <= range)
                    {
                        _acts.Add(enemy.CreateActSkillAttack(player));
                        return true;
                    }
                }
                else
                {
                    if (_floor.IsSameRoom(enemyLoc, playerNextLoc))
                    {
                        var room = _floor.FindRoom(enemyLoc);
                        Enemy lowHpEnemy = null;
                        int minHp = int.MaxValue;
                        foreach (var en in enemies)
                        {
                            // Candidates must be inside the healer's room and between 1 and range
                            // cells away. Distance 0 excludes anything on the healer's own cell.
                            if (room.IsInside(en.Loc))
                            {
                                if (!en.IsFullHp && minHp > en.Hp)
                                {
                                    var distance = en.ChebyshevDistance(enemyLoc);
                                    if (0 < distance && distance <= range)
                                    {
                                        minHp = en.Hp;
                                        lowHpEnemy = en;
                                    }
                                }
                            }
                        }

                        if (lowHpEnemy != null && Utils.IsFire(enemy.SkillInvokeProbability, _random))
                        {
                            // A target cell is passed only when range is 1; with a longer range
                            // null is passed instead.
                            _acts.Add(enemy.CreateActSkillAttack(lowHpEnemy, range == 1 ? new Loc?(lowHpEnemy.Loc) : null));
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Fuses with a partner whose Id is in StrategyRestValues. Nothing happens when the
        /// player's next cell is 4 or more Chebyshev cells away. The partner's NextLoc must be
        /// adjacent and attackable. If the player is also adjacent and attackable, that NextLoc
        /// must touch the player too.
        /// </summary>
        bool Logic_SkillSwordSlimeFusion(
            Enemy enemy, Loc enemyLoc,
            Player player, Loc playerNextLoc,
            List<Enemy> enemies)
        {
            Assert.IsTrue(enemy.SkillId == SkillType.NearSwordSlimeFusion);
            if (enemyLoc.ChebyshevDistance(playerNextLoc) >= 4) return false;
            var restEnemyIds = enemy.StrategyRestValues;

            //素早く近づき、剣で攻撃し、大剣スライムと会うで手一杯。
            var playerNearEnemy = (enemyLoc.IsNeighbor(playerNextLoc) &&
                                   _floor.CanDirectAttack(enemyLoc, enemyLoc.Toward(playerNextLoc)));

            foreach (var en in enemies)
            {
                if (en != enemy && Array.IndexOf(restEnemyIds, en.Id) != -1)
                {
                    if (enemyLoc.IsNeighbor(en.NextLoc) &&
                        _floor.CanDirectAttack(enemyLoc, enemyLoc.Toward(en.NextLoc)))
                    {
                        var invoke = false;
                        if (playerNearEnemy)
                        {
                            //プレイヤーが隣接しているなら、次の位置も隣接していて欲しい。
                            if (en.NextLoc.IsNeighbor(playerNextLoc)) invoke = true;
                        }
                        else
                        {
                            invoke = true;
                        }

                        // A failed roll does not end the search: later partners in the list get
                        // their own roll.
                        if (invoke && Utils.IsFire(enemy.SkillInvokeProbability, _random))
                        {
                            _acts.Add(enemy.CreateActSkillAttack(en));
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>直接問題なければ、1ターン分として、true</summary>
        bool Logic_SkillAttack(Enemy enemy, Loc enemyLoc,
            Player player, Loc playerNextLoc,
            List<Enemy> enemies)
        {
            // Special skill ids and strategies are checked first and return as soon as they act.
            // For BreadPursuer and BossCrownSlime a failed special case falls through to the
            // general test at the end, which needs the condition, the probability roll and
            // IsValidApply.
            if (!enemy.CanInvokeSkill()) return false;

            if (enemy.SkillId == SkillType.RangeHealOneAttack)
                return Logic_Healer(enemy, enemyLoc, player, playerNextLoc, enemies);
            else if (enemy.SkillId == SkillType.NearSwordSlimeFusion)
                return Logic_SkillSwordSlimeFusion(enemy, enemyLoc, player, playerNextLoc, enemies);
            else if (enemy.StrategyType == StrategyType.BreadPursuer)
            {
                // Builds a one-off skill that dispels the given status. The enemy's master is used
                // as owner data, and the skill type is fixed.
                Func<StatusType, EnemyMaster, SkillBase> skillFactory = (aStatusType, anEnemyMaster) =>
                {
                    var skillType = SkillType.StasisSmackDownBreadPursuer;
                    var owner = new SkillOwner(SkillOwnerType.Enemy, skillType, anEnemyMaster, null, null);
                    return new SkillBreadPursuerDispelStatus(new BrateVo.DotRike.Skill(skillType), owner, aStatusType);
                };
                switch (enemy.SkillConditionType)
                {
                    // The bread-pursuer special cases fire without a probability roll whenever the
                    // player touches the enemy and has the matching status.
                    case SkillConditionType.SkillBreadPursuerPoison:
                        if (IsMatchSkillCondition_CanDirectAttack(enemy, enemyLoc, playerNextLoc) &&
                            player.IsStatus(StatusType.Poison))
                        {
                            _acts.Add(new ActEnemySkillAttack(enemy, player, playerNextLoc,
                                skillFactory(StatusType.Poison, enemy.Master)));
                            return true;
                        }
                        break;
                    case SkillConditionType.SkillBreadPursuerSmackDowned:
                        if (IsMatchSkillCondition_CanDirectAttack(enemy, enemyLoc, playerNextLoc) &&
                            player.IsStatus(StatusType.SmackDowned))
                        {
                            _acts.Add(new ActEnemySkillAttack(enemy, player, playerNextLoc,
                                skillFactory(StatusType.SmackDowned, enemy.Master)));
                            return true;
                        }
                        break;
                }
            }
            else if (enemy.StrategyType == StrategyType.BossCrownSlime)
            {
                switch (enemy.SkillId)
                {
                    case SkillType.BeholderEyeOfStrife:
                        if (player.IsStatus(StatusType.Poison) &&
                             IsMatchSkillCondition_CanDirectAttack(enemy, enemyLoc, playerNextLoc))
                        {
                            // While the player is poisoned, the Beholder skill is replaced by a
                            // CyclopsSmasher thrust built from the enemy's skill values with the
                            // first two skipped. No probability roll is made.
                            var skltp = SkillType.CyclopsSmasher;
                            var owner = new SkillOwner(SkillOwnerType.Enemy, skltp, enemy.Master);
                            var skillCyclopsSmasher = new SkillThrust(new BrateVo.DotRike.Skill(skltp, enemy.Skill.Values.Skip(2).ToArray()), owner);
                            _acts.Add(new ActEnemySkillAttack(enemy, player, playerNextLoc, skillCyclopsSmasher));
                            return true;
                        }
                        break;
                    case SkillType.BeholderGazeOfConfusion:
                        if (player.IsStatus(StatusType.SmackDowned) &&
                             IsMatchSkillCondition_CanDirectAttack(enemy, enemyLoc, playerNextLoc))
                        {
                            // While the player is SmackDowned, the Beholder gaze is replaced by a
                            // pink queen slime attack built the same way from the skill values
                            // after the first two.
                            var skltp = SkillType.QueenSlimePinkAttack;
                            var owner = new SkillOwner(SkillOwnerType.Enemy, skltp, enemy.Master);
                            var skillPinkQueenSlime = new SkillPinkQueenSlime(new BrateVo.DotRike.Skill(skltp, enemy.Skill.Values.Skip(2).ToArray()), owner);
                            _acts.Add(new ActEnemySkillAttack(enemy, player, playerNextLoc, skillPinkQueenSlime));
                            return true;
                        }
                        break;
                }
            }

            if (ShouldInvokeSkillAttack(enemy, enemyLoc, player, playerNextLoc) && //発動すべき状況
                enemy.Skill.IsValidApply(player, playerNextLoc)) //ちゃんと効果があるか
            {
                _acts.Add(enemy.CreateActSkillAttack(player, playerNextLoc));
                return true;
            }
            return false;
        }

        bool Logic_ShootArrowAttack(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc, bool isPlayerStealth)
        {
            // Only ShootArrow enemies come here, and a stealthed player is never shot.
            Assert.IsTrue(enemy.StrategyType == StrategyType.ShootArrow);
            if (isPlayerStealth) return false;

            // StrategyValue1 is the arrow range. The same straight-line test as
            // StraightLineInRange skills is used, so an adjacent player is always shot.
            if (PositionRelation_StraightLine(enemy, enemyLoc, playerNextLoc, enemy.StrategyValue1))
            {
                _acts.Add(enemy.CreateActAttack(player, playerNextLoc, _random));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks one random direction and always returns true. A stunned enemy attacks that way or
        /// stays facing it. Otherwise it tries to move there, then to attack there, and else swings
        /// in that direction.
        /// </summary>
        bool Logic_Confusion(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc)
        {
            var r = Dirs.RandomDir(_random);

            if (enemy.IsStatus(StatusType.Stun))
            {
                if (TryDirectAttack(enemy, enemyLoc, r)) return true;
                _acts.Add(new ActEnemyStay(enemy, r));
                return true;
            }

            if (TryMoveDir(enemy, enemyLoc, r, playerNextLoc)) return true;
            if (TryDirectAttack(enemy, enemyLoc, r)) return true;

            _acts.Add(new ActEnemyConfusionSwing(enemy, r));
            return true;
        }

        /// <summary>
        /// Attacking first means a character ahead is struck instead of only blocking the step.
        /// </summary>
        bool Logic_BlindnessForward(Enemy enemy, Loc enemyLoc, Dir front, Loc playerNextLoc)
        {
            if (TryDirectAttack(enemy, enemyLoc, front)) return true; //相手に対面してから、攻撃する。
            if (!enemy.IsStatus(StatusType.Stun) && TryMoveDir(enemy, enemyLoc, front, playerNextLoc))
                return true; //敵の向いている方向を優先し、前進を試みる
            return false;
        }

        bool Logic_Blindness(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc)
        {
            // Uses the same facing rule as TryAdvance: the stored Dir on a first act, and the
            // direction of the first move on a second act.
            Dir front = (enemy.Loc == enemyLoc) ? enemy.Dir : enemy.Loc.Toward(enemyLoc);

            if (Logic_BlindnessForward(enemy, enemyLoc, front, playerNextLoc)) return true;

            if (!enemy.IsStatus(StatusType.Stun))
            {
                // The remaining directions are tried in random order, with the stored Dir left out
                // of this pass.
                var checkHarder = Dirs.RandomDirs(_random).Where(e => !(e == enemy.Dir));
                foreach (var dir in checkHarder)
                {
                    if (Logic_BlindnessForward(enemy, enemyLoc, dir, playerNextLoc)) return true;
                }
            }
            // A blind enemy always uses up its act, staying in place when nothing worked.
            _acts.Add(new ActEnemyStay(enemy, null));
            return true;
        }

        /// <summary>
        /// Returns false when every direction is blocked; Logic_Decide then goes on to the default
        /// movement.
        /// </summary>
        bool Logic_MoveRandom(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc)
        {
            if (enemy.IsStatus(StatusType.Stun))
            {
                _acts.Add(new ActEnemyStay(enemy, null));
                return true;
            }

            var dirs = Dirs.RandomDirs(_random);
            foreach (var dir in dirs)
            {
                if (TryMoveDir(enemy, enemyLoc, dir, playerNextLoc)) return true;
            }
            return false;
        }

        bool Logic_RunawayInRoom(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc, bool isPlayerStealth)
        {
            // Three flee patterns are tried in order, and the routine ends with a stay, so it
            // always returns true.
            var room = _floor.FindRoom(enemyLoc);

            if (room != null && room.OuterEntrances.Length > 0)
            {
                //パターン1: 敵が出口の方へ進む
                var currentDist = enemyLoc.SquareDistance(playerNextLoc);
                foreach(var entranceLoc in room.OuterEntrances.OrderBy(e=>e.SquareDistance(enemyLoc)))
                {
                    //大抵は出口の手前で終わる場合が多い。
                    var dir = enemyLoc.Toward(entranceLoc);
                    var cells = enemyLoc.Forwards3(dir);
                    foreach (var l in cells.OrderBy(e => e.SquareDistance(entranceLoc)))
                    {
                        // A room cell next to the player is skipped; a passage cell next to the
                        // player is still allowed.
                        if (_floor.IsRoomCell(l) && l.IsNeighbor(playerNextLoc))
                            continue;

                        // Example: a cell nearer to the player than the current squared distance
                        // and 2 Chebyshev cells from the player is skipped; at 3 or more it is
                        // allowed.
                        if (l.SquareDistance(playerNextLoc) < currentDist &&
                            l.ChebyshevDistance(playerNextLoc) < 3) //出口を目指してプレイヤーから离れると、突然狩られて困る。
                            continue;

                        //角付近に行っても、その後また真っ直ぐ戻ってくるので動かないのと同じ
                        if (!room.IsCorner(l) && TryMoveTo(enemy, enemyLoc, l, playerNextLoc))
                        {
                            return true;
                        }
                    }
                }
            }

            //パターン2: プレイヤーと逆に進む (考えたくないので適当感)
            var front = enemyLoc.Toward(playerNextLoc).Opposite();
            // Pattern 2 tries the Forwards8 cells facing away from the player.
            var rewardCells = enemyLoc.Forwards8(front);
            foreach (var loc in rewardCells)
            {
                //プレイヤーが隣の場合、部屋が前で塞がっているか、曲がり角では向こう側が通路で続いている場合は移動を許可する。
                if (loc.IsNeighbor(playerNextLoc))
                {
                    // x and y are the two cells that share a row or column with both loc and the
                    // player. When neither is a wall, a cell next to the player is skipped; at
                    // least one wall must stand between them.
                    var x = new Loc(loc.Row, playerNextLoc.Col);
                    var y = new Loc(playerNextLoc.Row, loc.Col);
                    if (!_floor.IsWallCell(x) && !_floor.IsWallCell(y))
                    {
                        continue;
                    }
                }

                if (TryMoveTo(enemy, enemyLoc, loc, playerNextLoc))
                {
                    return true;
                }
            }

            //パターン3: 出口に行く
            if (room != null && room.OuterEntrances.Length > 0)
            {
                // Pattern 3 heads for the nearest outer entrance even if that leads toward the
                // player. With no room or no entrance, any neighbouring cell that accepts the move
                // is used.
                var loc = enemyLoc.NearestLoc(room.OuterEntrances);
                foreach (var l in Approach(enemyLoc, loc))
                {
                    if (TryMoveTo(enemy, enemyLoc, l, playerNextLoc)) return true;
                }
            }
            else
            {
                foreach (var loc in enemyLoc.Neighbors())
                {
                    if (TryMoveTo(enemy, enemyLoc, loc, playerNextLoc)) return true;
                }
            }

            _acts.Add(new ActEnemyStay(enemy));
            return true;
        }

        /// <summary>
        /// Stunned enemies stay, and a stealthed or unseen player gets default movement. In a
        /// passage the enemy flees to a cell facing away, skipping cells next to the player from
        /// which a step toward the player is passable, and returns false if none fits. In a room it
        /// uses the room flee routine.
        /// </summary>
        bool Logic_Runaway(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc, bool isPlayerStealth)
        {
            if (enemy.IsStatus(StatusType.Stun))
            {
                _acts.Add(new ActEnemyStay(enemy));
                return true;
            }

            if (isPlayerStealth || !enemy.InSight(playerNextLoc, _floor))
            {
                return Logic_MoveDefault(enemy, enemyLoc, player, playerNextLoc, isPlayerStealth);
            }

            if (_floor.IsPassageCell(enemyLoc))
            {
                var front = enemyLoc.Toward(playerNextLoc).Opposite();
                var cells = enemyLoc.Forwards8(front);
                foreach (var l in cells)
                {
                    if (l.IsNeighbor(playerNextLoc) &&
                        _floor.CanAdvance(l, l.Toward(playerNextLoc), enemy.CanMoveWater))
                    {
                        continue;
                    }

                    if (TryMoveTo(enemy, enemyLoc, l, playerNextLoc)) return true;
                }
            }
            else
            {
                return Logic_RunawayInRoom(enemy, enemyLoc, player, playerNextLoc, isPlayerStealth);
            }
            return false;
        }

        /// <summary>
        /// Uses the same gate as Logic_Runaway. In a passage it flees only while IsNeighborCross
        /// holds; otherwise it walks along its own stored Dir using Forwards5AndBackward.
        /// </summary>
        bool Logic_NaiveRunaway(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc, bool isPlayerStealth)
        {
            if (enemy.IsStatus(StatusType.Stun))
            {
                _acts.Add(new ActEnemyStay(enemy));
                return true;
            }

            if (isPlayerStealth || !enemy.InSight(playerNextLoc, _floor))
            {
                return Logic_MoveDefault(enemy, enemyLoc, player, playerNextLoc, isPlayerStealth);
            }

            if (_floor.IsPassageCell(enemyLoc))
            {
                if (enemyLoc.IsNeighborCross(playerNextLoc))
                {
                    var front = enemyLoc.Toward(playerNextLoc).Opposite();
                    var cells = enemyLoc.Forwards8(front);
                    foreach (var l in cells)
                    {
                        if (TryMoveTo(enemy, enemyLoc, l, playerNextLoc)) return true;
                    }
                    return false;
                }
                
                foreach (var l in enemyLoc.Forwards5AndBackward(enemy.Dir))
                {
                    if (TryMoveTo(enemy, enemyLoc, l, playerNextLoc)) return true;
                }
            }
            else
            {
                return Logic_RunawayInRoom(enemy, enemyLoc, player, playerNextLoc, isPlayerStealth);
            }
            return false;
        }

        /// <summary>
        /// Returns true only after committing a take or a move. False lets Logic_Decide go on to
        /// skills and normal movement. Bread lying on the player's next cell is never chosen.
        /// </summary>
        bool Logic_BreadPursuer(Enemy enemy, Loc enemyLoc, Loc playerNextLoc, List<Enemy> enemies,
            IList<FieldItemContentModel> fieldItems, Floor floor)
        {
            Assert.IsTrue(enemy.StrategyType == BrateVo.DotRike.StrategyType.BreadPursuer);
            if (_floor.IsPassageCell(enemyLoc))
            {
                // In a passage only bread on or next to the enemy counts, and FirstOrDefault takes
                // the first one in fieldItems order.
                var item = fieldItems.FirstOrDefault(e =>
                {
                    if (e.Item.Type == ItemCategoryType.Bread)
                    {
                        if (e.Loc == playerNextLoc) return false;
                        if (e.Loc == enemyLoc || e.Loc.IsNeighbor(enemyLoc)) return true;
                    }
                    return false;
                });

                if (item != null)
                {
                    if (item.Loc == enemyLoc)
                    {
                        _acts.Add(new ActEnemyTakeBread(enemy, item));
                        return true;
                    }
                    else
                    {
                        var dir = enemyLoc.Toward(item.Loc);
                        // Moving toward bread tries the Forwards5 cells in their given order, not
                        // sorted by distance as Approach does.
                        var cand = enemyLoc.Forwards5(dir);
                        foreach (var loc in cand)
                        {
                            if (TryMoveTo(enemy, enemyLoc, loc, playerNextLoc)) return true;
                        }
                    }
                }
            }
            else
            {
                Assert.IsNotNull(_floor.FindRoom(enemyLoc));

                var items = fieldItems.Where(e => e.Item.Type == ItemCategoryType.Bread).ToArray();
                if (items.Length > 0)
                {
                    // In a room the bread must be in the same room or on its outer entrance; with
                    // none, the routine returns false.
                    var itemsOfSameRoom = items.Where(e => e.Loc != playerNextLoc && _floor.IsSameRoomIncludeingOuterEntrance(e.Loc, enemyLoc)).ToArray();
                    if (itemsOfSameRoom.Length == 0) return false;

                    // MinBy picks the bread with the smallest squared distance to the enemy.
                    var wall = itemsOfSameRoom.MinBy(e => e.Loc.SquareDistance(enemyLoc));
                    if (wall.Loc == enemyLoc)
                    {
                        _acts.Add(new ActEnemyTakeBread(enemy, wall));
                        return true;
                    }

                    //床以外は歩かない。つまり得られるパンがある場合だけ扉を経由する
                    var pm = new PathFinderMap(floor, null);
                    // The path is read from its end: path[Length-2] is taken as the step after the
                    // enemy's cell. A missing path or one shorter than 2 gives no step, so the
                    // routine returns false.
                    var path = _pathFinder.GetReversalPath(enemyLoc.ToGraphPosition(), wall.Loc.ToGraphPosition(), pm);
                    if (path == null || path.Length < 2) return false; //panic!

                    var nextLoc = Loc.FromGraphPosition(path[path.Length - 2]);
                    var dir = enemyLoc.Toward(nextLoc);
                    // The path step only sets a direction. The move tries the Forwards5 cells
                    // around it, so a blocked step can be sidestepped.
                    var locs = enemyLoc.Forwards5(dir);

                    foreach (var loc in locs)
                    {
                        if (TryMoveTo(enemy, enemyLoc, loc, playerNextLoc)) return true;
                    }
                }
            }
            return false;
        }

        /// <summary>AsumeNotStasis</summary>
        bool Logic_MovePassage(Enemy enemy, Loc enemyLoc, Loc playerNextLoc)
        {
            Assert.IsTrue(_floor.IsPassageCell(enemyLoc));

            // Where more than two passages meet, front, left and right are tried in shuffled
            // order. Otherwise, or if all three fail, TryAdvance's fixed order is used.
            if (_floor.GetNumberOfPassages(enemyLoc) > 2) //分岐点っぽいところなら、思考の余地あり
            {
                var front = enemy.Dir;
                var dirs = new[] { front, front.Left(), front.Right() };
                dirs.InplaceShuffle(_random);
                foreach (var dir in dirs)
                {
                    if (TryMoveDir(enemy, enemyLoc, dir, playerNextLoc)) return true;
                }
            }
            return TryAdvance(enemy, enemyLoc, playerNextLoc); //通路のときは前.
        }


        /// <summary>自室の出口は選ばず</summary>
        bool Logic_MoveRoom(Enemy enemy, Loc enemyLoc, Loc playerNextLoc)
        {
            // Chooses a random outer entrance of the current room, stores it with Follow, and
            // steps toward it. A room without entrances makes the enemy stay.
            var currentRoom = _floor.FindRoom(enemyLoc);
            Assert.IsNotNull(currentRoom);
            var outers = currentRoom.OuterEntrances;
            if (outers.Length == 0)
            {
                _acts.Add(new ActEnemyStay(enemy)); //cornered!?
                return true;
            }
            if (outers.Length > 1)
            {
                // Example: entrances at Manhattan distance 1 and 5 leave only the far one. With a
                // single entrance no filtering happens, so an adjacent one can still be chosen.
                outers = outers.Where(e => !(e.ManhattanDistance(enemyLoc) == 1)).ToArray(); //自室の出入口に重なったままでは、外に行くことはできないので除外しておく
                if (outers.Length == 0)
                { //2方向とも部屋にいるので動けない
                    _acts.Add(new ActEnemyStay(enemy));
                    return true;
                }
            }

            var wall = outers.Choose(_random);
            // Follow is set before the step and stays set even if TryApproach fails, so later
            // turns keep heading there through Logic_MoveDefault.
            enemy.Follow(wall);

            return TryApproach(enemy, enemyLoc, wall, playerNextLoc);
        }


        /// <summary>
        /// Quad movement happens only when the player is in the same room. It tries the direction
        /// toward the player, then two steps to each side, and never the opposite direction.
        /// </summary>
        bool Logic_MoveQuad(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc)
        {
            Assert.IsTrue(enemy.IsQuad);
            if (_floor.IsSameRoom(enemyLoc, playerNextLoc))
            {
                var front = enemy.Toward(playerNextLoc);
                var dirs = new[] { front, front.Clockwise(1), front.Anticlockwise(1), front.Clockwise(2), front.Anticlockwise(2) };
                foreach (var dir in dirs)
                {
                    if (TryMoveDir(enemy, enemyLoc, dir, playerNextLoc)) return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Returns false when nothing was committed, for example a blocked approach; Decide then
        /// retries the enemy in a later pass.
        /// </summary>
        bool Logic_MoveDefault(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc, bool isPlayerStealth)
        {
            // This also holds on a second act, because the first move already placed the enemy at
            // enemyLoc in _cmap.
            Assert.IsTrue(_cmap.IsOccupied(enemyLoc));
            if (enemy.IsStatus(StatusType.Stun))
            {
                _acts.Add(new ActEnemyStay(enemy));
                return true;
            }

            if (!isPlayerStealth && enemy.InSight(playerNextLoc, _floor))
            {
                var room = _floor.FindRoom(enemyLoc);
                // Follow is kept only when the player's next cell is an outer entrance of the
                // enemy's room. After losing sight, the enemy then still heads for that entrance.
                if (room != null && room.IsOuterEntrance(playerNextLoc))
                {
                    enemy.Follow(playerNextLoc);
                }
                else
                {
                    //追撃後1ターンだとプレイヤーを見失ったときにしょんぼりしないので、
                    //敵が自室にいるとき、相手が自室の出口にいない場合は追跡を解除する。
                    enemy.CancelFollow();
                }

                //攻撃対象を見失っておらず、かつ隣接していないので追撃します
                if (TryApproach(enemy, enemyLoc, playerNextLoc, playerNextLoc)) return true;
            }
            else
            {
                if (_floor.IsPassageCell(enemyLoc))
                {
                    // Entering a passage drops any stored target, so wandering in passages never
                    // resumes an old chase.
                    enemy.CancelFollow();
                    return Logic_MovePassage(enemy, enemyLoc, playerNextLoc);
                }
                else
                {
                    if (enemy.IsFollow)
                    {
                        if (TryApproach(enemy, enemyLoc, enemy.FollowLoc, playerNextLoc)) return true;
                    }
                    else //AssumeInRoomだが、出口から通路の方にいるなら何かやってはいけない。
                    {
                        // When not following and enemyLoc is not a room cell, nothing is committed
                        // and false is returned.
                        if (_floor.IsRoomCell(enemyLoc))
                            return Logic_MoveRoom(enemy, enemyLoc, playerNextLoc);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Boss melee needs any cell of the boss's quad to touch the player, and a direct attack
        /// allowed from the player's cell back toward the boss.
        /// </summary>
        bool TryDirectBossAttack(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc)
        {
            if (enemyLoc.Quad().Any(e => e.IsNeighbor(playerNextLoc)))
            {
                var dir = enemy.Toward(playerNextLoc);
                if (_floor.CanDirectAttack(playerNextLoc, dir.Opposite()))
                {
                    _acts.Add(enemy.CreateActAttack(player, playerNextLoc, _random));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks that the boss is a quad and holds its quad cells in _cmap before the boss logic
        /// runs.
        /// </summary>
        void AssertBossPresence(Enemy enemy, Loc enemyLoc)
        {
            Assert.IsTrue(enemy.IsBoss);
            Assert.IsTrue(enemy.IsQuad);
            Assert.IsTrue(_cmap.IsOccupiedQuad(enemyLoc, enemy));
        }

        /// <summary>
        /// Stealth makes the boss stay. Otherwise it tries melee, then quad movement unless
        /// stunned, and else stays, so it always returns true.
        /// </summary>
        bool Logic_DevilOrDevilDragon(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc, bool isPlayerStealth)
        {
            Assert.IsTrue(enemy.StrategyType == StrategyType.BossDevilOrDevilDragon);
            AssertBossPresence(enemy, enemyLoc);

            if (isPlayerStealth)
            {
                _acts.Add(new ActEnemyStay(enemy));
                return true;
            }

            //直接攻撃
            if (TryDirectBossAttack(enemy, enemyLoc, player, playerNextLoc)) return true;

            //移動
            if (!enemy.IsStatus(StatusType.Stun))
            {
                if (Logic_MoveQuad(enemy, enemyLoc, player, playerNextLoc)) return true;
            }

            _acts.Add(new ActEnemyStay(enemy, null));
            return true;
        }

        /// <summary>
        /// Same flow as Logic_DevilOrDevilDragon, for BossQueenSlime.
        /// </summary>
        bool Logic_QueenSlime(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc, bool isPlayerStealth)
        {
            Assert.IsTrue(enemy.StrategyType == StrategyType.BossQueenSlime);
            AssertBossPresence(enemy, enemyLoc);

            if (isPlayerStealth)
            {
                _acts.Add(new ActEnemyStay(enemy));
                return true;
            }

            //直接攻撃
            if (TryDirectBossAttack(enemy, enemyLoc, player, playerNextLoc)) return true;

            //移動
            if (!enemy.IsStatus(StatusType.Stun))
            {
                if (Logic_MoveQuad(enemy, enemyLoc, player, playerNextLoc)) return true;
            }

            _acts.Add(new ActEnemyStay(enemy, null));
            return true;
        }

        /// <summary>
        /// One node of the crown slime search: steps taken so far, the direction of the first step,
        /// and the anchor cell reached.
        /// </summary>
        struct CrownSlimeSarchCell
        {
            public int Step;
            public Dir Dir; //左右どちらに向かうか
            public Loc Loc;
        }
        /// <summary>
        /// Breadth-first search over quad anchor cells, up to 10 steps from the enemy. A cell
        /// scores by the squared distance from the player to the nearest cell of its quad. Only
        /// cells whose quad touches the player, and toward which the floor allows a step from the
        /// player, can win. Returns the winner's first-step direction, or null.
        /// </summary>
        Dir? Logic_CrownSlime_Search(Enemy enemy, Loc enemyLoc, Loc playerNextLoc)
        {
            //5x5範囲の中でスライムとプレイヤーの距離がもっとも近づく方向へ
            if (enemyLoc.ChebyshevDistance(playerNextLoc) > 5) return null;

            var bestScore = int.MaxValue;
            Dir? result = null;
            var visited = new HashSet<Loc>();
            var queue = new Queue<CrownSlimeSarchCell>();
            queue.Enqueue(new CrownSlimeSarchCell { Step = 0, Loc = enemyLoc});
            while (queue.Count > 0)
            {
                var seed = queue.Dequeue();
                // A cell can be queued more than once before it is dequeued, so Add filters out
                // repeat visits.
                if (visited.Add(seed.Loc))
                {
                    var nearestQuad = playerNextLoc.NearestLoc(seed.Loc.Quad());
                    var score = nearestQuad.SquareDistance(playerNextLoc);
                    // Step 0 is the current cell and never counts. The strict < keeps the first
                    // cell found with the best score, and breadth-first order tries fewer steps
                    // first.
                    if (score < bestScore && seed.Step > 0 &&
                        nearestQuad.IsNeighbor(playerNextLoc) &&
                        _floor.CanAdvance(playerNextLoc, playerNextLoc.Toward(nearestQuad), false))
                    {
                        bestScore = score;
                        result = seed.Dir;
                    }

                    // Expansion stops at step 10 or once a cell is 6 or more Chebyshev cells from
                    // the player, but such cells are still scored.
                    if(seed.Step != 10 &&
                       seed.Loc.ChebyshevDistance(playerNextLoc) < 6)
                    {
                        // Expansion directions are the Forwards8 of the direction from the nearest
                        // quad cell toward the player.
                        var dirs = nearestQuad.Toward(playerNextLoc).Forwards8();
                        foreach (var dir in dirs)
                        {
                            var loc = seed.Loc.Forward(dir);
                            if (_floor.CanAdvanceQuad(seed.Loc, dir, enemy.CanMoveWater) && _cmap.CanOccupyQuad(loc, enemy))
                            {
                                // The first step's direction is copied to every later step, so the
                                // result is the direction to move now.
                                queue.Enqueue(new CrownSlimeSarchCell{Step=seed.Step+1, Loc=loc, Dir = (seed.Step == 0 ? dir : seed.Dir)});
                            }
                        }
                    }
                }
            }
            return result;
        }
        bool Logic_CrownSlime(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc, bool isPlayerStealth)
        {
            Assert.IsTrue(enemy.StrategyType == StrategyType.BossCrownSlime);
            AssertBossPresence(enemy, enemyLoc);

            if (isPlayerStealth)
            {
                _acts.Add(new ActEnemyStay(enemy));
                return true;
            }

            //直接攻撃
            if (TryDirectBossAttack(enemy, enemyLoc, player, playerNextLoc)) return true;

            if (!enemy.IsStatus(StatusType.Stun))
            {
                //5x5の探索範囲で動く
                if (_floor.IsSameRoom(enemyLoc, playerNextLoc))
                {
                    var dir = Logic_CrownSlime_Search(enemy, enemyLoc, playerNextLoc);
                    if(dir != null)
                    {
                        // The found direction and its Forwards5 neighbours are tried. With no
                        // result, the generic quad move is used instead.
                        foreach (var d in dir.Value.Forwards5())
                        {
                            if (TryMoveDir(enemy, enemyLoc, d, playerNextLoc)) return true;
                        }
                    }else if (Logic_MoveQuad(enemy, enemyLoc, player, playerNextLoc))
                    {
                        return true;
                    }
                }
            }

            _acts.Add(new ActEnemyStay(enemy, null));
            return true;
        }

        /// <summary>
        /// Same flow as Logic_DevilOrDevilDragon, for BossKnight.
        /// </summary>
        bool Logic_BossKnight(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc, bool isPlayerStealth)
        {
            Assert.IsTrue(enemy.StrategyType == StrategyType.BossKnight);
            AssertBossPresence(enemy, enemyLoc);

            if (isPlayerStealth)
            {
                _acts.Add(new ActEnemyStay(enemy));
                return true;
            }

            //直接攻撃
            if (TryDirectBossAttack(enemy, enemyLoc, player, playerNextLoc)) return true;

            if (!enemy.IsStatus(StatusType.Stun))
            {
                if (Logic_MoveQuad(enemy, enemyLoc, player, playerNextLoc)) return true;
            }

            _acts.Add(new ActEnemyStay(enemy, null));
            return true;
        }

        bool Logic_Blocker(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc, List<Enemy> enemies, Floor floor)
        {
            Assert.IsTrue(enemy.StrategyType == StrategyType.Blocker);

            // A blind blocker never acts and only stays.
            if (enemy.IsStatus(StatusType.Blindness))
            {
                _acts.Add(new ActEnemyStay(enemy));
                return true;
            }

            if (enemy.IsStatus(StatusType.Confusion))
            {
                bool invoked = false;
                if (enemy.CanInvokeSkill()) //武器の残り使用回数がある
                {
                    // A confused blocker gathers the player and every other enemy that is neither
                    // boss nor quad when it passes the skill test. Each enemy is tested as if the
                    // player stood at that enemy's cell, and every test includes its own
                    // probability roll.
                    var newList = new List<CharacterBase>();

                    if (ShouldInvokeSkillAttack(enemy, enemyLoc, player, playerNextLoc))
                        newList.Add(player);

                    foreach (var en in enemies)
                    {
                        if (en != enemy && !en.IsBoss && !en.IsQuad)
                        {
                            if (ShouldInvokeSkillAttack(enemy, enemyLoc, player, en.Loc))
                                newList.Add(en);
                        }
                    }

                    if (newList.Count > 0)
                    {
                        invoked = true;
                        // One target is drawn at random from the candidates; with none, the
                        // blocker stays.
                        var target = newList.Choose(_random);
                        _acts.Add(enemy.CreateActSkillAttack(target));
                    }
                }

                if (!invoked)
                {
                    _acts.Add(new ActEnemyStay(enemy));
                }
                return true;
            }

            // Unless the player has Assassination, the blocker tries its skill; otherwise, or on
            // failure, it stays facing the player.
            if (!player.IsStatus(StatusType.Assassination) && Logic_SkillAttack(enemy, enemyLoc, player, playerNextLoc, enemies))
                return true;

            _acts.Add(new ActEnemyStay(enemy, enemyLoc.Toward(playerNextLoc)));
            return true;
        }

        /// <summary>ここで実際の行動の実態が決まる</summary>
        bool Logic_Decide(Enemy enemy, Loc enemyLoc, Player player, Loc playerNextLoc, List<Enemy> enemies, IList<FieldItemContentModel> fieldItems, Floor floor)
        {
            // Assassination counts as stealth for all logic below. The order of the checks decides
            // priority: Decoy and Blocker, then Confusion and Blindness, fleeing, bread, skills,
            // bosses, melee, arrows, random walk, and default movement.
            bool isPlayerStealth = player.IsStatus(StatusType.Assassination);

            if (enemy.StrategyType == StrategyType.Decoy)
            {
                // A Decoy next to the player only stays; otherwise it moves by default or stays,
                // so it always returns true.
                if (enemyLoc.IsNeighbor(playerNextLoc))
                {
                    _acts.Add(new ActEnemyStay(enemy));
                    return true;
                }
                else
                {
                    if (Logic_MoveDefault(enemy, enemyLoc, player, playerNextLoc, isPlayerStealth)) return true;
                    _acts.Add(new ActEnemyStay(enemy));
                    return true;
                }
            }

            if (enemy.StrategyType == StrategyType.Blocker)
            {
                return Logic_Blocker(enemy, enemyLoc, player, playerNextLoc, enemies, floor);
            }

            // Confusion and Blindness override every strategy checked below, bosses included.
            if (enemy.IsStatus(StatusType.Confusion)) return Logic_Confusion(enemy, enemyLoc, player, playerNextLoc);
            if (enemy.IsStatus(StatusType.Blindness)) return Logic_Blindness(enemy, enemyLoc, player, playerNextLoc);
            
            if(enemy.StrategyType == StrategyType.Runaway ||
               enemy.StrategyType == StrategyType.HeavyRunaway)
            {
                return Logic_Runaway(enemy, enemyLoc, player, playerNextLoc, isPlayerStealth);
            }

            // A cursed NaiveRunaway enemy skips fleeing and behaves like an ordinary enemy.
            if(enemy.StrategyType == StrategyType.NaiveRunaway &&
                !enemy.IsStatus(StatusType.Curse))
            {
                return Logic_NaiveRunaway(enemy, enemyLoc, player, playerNextLoc, isPlayerStealth);                
            }
            if (enemy.StrategyType == StrategyType.BreadPursuer && Logic_BreadPursuer(enemy, enemyLoc, playerNextLoc, enemies, fieldItems, floor)) return true;

            if (!isPlayerStealth)
            {
                // Skills are tried before the boss routines, so a boss with a usable skill may use
                // it before its own logic runs.
                if (Logic_SkillAttack(enemy, enemyLoc, player, playerNextLoc, enemies)) return true;
            }


            if (enemy.StrategyType == StrategyType.BossDevilOrDevilDragon)
            {
                return Logic_DevilOrDevilDragon(enemy, enemyLoc, player, playerNextLoc, isPlayerStealth);
            }
            if (enemy.StrategyType == StrategyType.BossQueenSlime)
            {
                return Logic_QueenSlime(enemy, enemyLoc, player, playerNextLoc, isPlayerStealth);
            }
            if (enemy.StrategyType == StrategyType.BossCrownSlime)
            {
                return Logic_CrownSlime(enemy, enemyLoc, player, playerNextLoc, isPlayerStealth);
            }
            if (enemy.StrategyType == StrategyType.BossKnight)
            {
                return Logic_BossKnight(enemy, enemyLoc, player, playerNextLoc, isPlayerStealth);
            }

            // Ordinary melee happens only when the player's next cell is adjacent and the player
            // is not stealthed.
            if (!isPlayerStealth && enemyLoc.IsNeighbor(playerNextLoc) && TryDirectAttack(enemy, enemyLoc, enemyLoc.Toward(playerNextLoc))) return true;

            if (enemy.StrategyType == StrategyType.ShootArrow && Logic_ShootArrowAttack(enemy, enemyLoc, player, playerNextLoc, isPlayerStealth)) return true;
            if (enemy.StrategyType == StrategyType.MoveRandom && Logic_MoveRandom(enemy, enemyLoc, player, playerNextLoc)) return true;
            // When default movement also fails, false makes Decide retry this enemy in a later
            // pass.
            if (Logic_MoveDefault(enemy, enemyLoc, player, playerNextLoc, isPlayerStealth)) return true;

            return false;
        }

        /// <summary>敵の行動を決める</summary>
        public List<Act> Decide(List<Enemy> enemies, IList<FieldItemContentModel> fieldItems, Player player, Loc playerNextLoc, Floor floor, RandomBase random)
        {
            // Every piece of per-turn state is reset here, and floor and random are stored for the
            // helpers.
            _cmap.Reset();
            _floor = floor;
            _random = random;
            _acts.Clear();

            //メモ, コンフィケーションを除いて、座標が重なっていることはありえない。
            //整数ベースで、数の少ないほうから進んでいく。
            if (enemies.Count > _actDecided.Length) _actDecided = new bool[enemies.Count * 2];
            // Sorting changes the caller's list. Nearer enemies are decided first, and equal
            // squared distances put the larger Row first. Example: distances 4, 1, 4 at rows 2, 5,
            // 7 order as distance 1, then row 7, then row 2.
            enemies.Sort((a, b) =>
            {
                var x = a.Loc.SquareDistance(playerNextLoc);
                var y = b.Loc.SquareDistance(playerNextLoc);
                if (x == y)
                    return b.Row.CompareTo(a.Row); //左から走るなら、最後尾から動く
                else
                    return x.CompareTo(y);
            });
            // Cleared after sorting so each index matches the sorted order.
            Array.Clear(_actDecided, 0, _actDecided.Length);

            //プレイヤー含めて、占有座標を設定する
            _cmap.Occupy(playerNextLoc, player);
            // Enemies that cannot act are marked as decided but still occupy their cells, so the
            // others route around them.
            for (var i = 0; i < enemies.Count; i++)
            {
                var en = enemies[i];
                if (en.ActCount <= 0 || en.Hp <= 0 || en.CannotAct())
                {
                    _actDecided[i] = true;
                }
                _cmap.Occupy(en.Loc, en);
            }

            // Enemies whose logic returned false are retried in later passes, since moves by
            // others can free cells. The loop ends after a pass that decides nobody, and the
            // enemies still undecided get no act.
            var progress = true;
            while (progress)
            {
                //毎回回しているので、速度的にmなことは避けたいが、いまのところそれは現実の問題ではない。
                progress = false;
                for (var i = 0; i < enemies.Count; i++)
                {
                    if (!_actDecided[i])
                    {
                        var enemy = enemies[i];
                        Assert.IsTrue(enemy.ActCount > 0);

                        //射線の謎の仕様について
                        //敵は相手を見つけたとき、これから移動する座標を基準に射撃の判定をする。
                        //プレイヤーを追跡するタイプの敵もまた、プレイヤーのコマンド入力を推測して、プレイヤーに近づく。
                        //プレイヤーのコマンド入力に応じて判定が変わってよいのか分からないが、すごくそんな感じになっている。

                        if (Logic_Decide(enemy, enemy.Loc, player, playerNextLoc, enemies, fieldItems, floor))
                        {
                            // The second act starts from the first move's destination when the
                            // last act was a move, and otherwise from the current cell.
                            if (enemy.ActCount > 1)
                            {
                                var lastAct = _acts.Last();
                                Assert.IsTrue(lastAct.Actor == enemy);
                                var nextLoc = enemy.Loc;
                                if (lastAct is ActEnemyMove) nextLoc = ((ActEnemyMove)lastAct).NextLoc;

                                if (Logic_Decide(enemy, nextLoc, player, playerNextLoc, enemies, fieldItems, floor))
                                {
                                    //とりあえず2動作以上していたら、移動と見なす
                                    var n = _acts.Count;
                                    Assert.IsTrue(_acts[n - 1].Actor == enemy);
                                    Assert.IsTrue(_acts[n - 2].Actor == enemy);
                                    Assert.IsTrue(n >= 2);

                                    // Two moves in a row become one double move act that carries
                                    // both destinations and the walking duration.
                                    if (_acts[n - 2] is ActEnemyMove && _acts[n - 1] is ActEnemyMove)
                                    {
                                        //足を踏み出してから、さらに足を踏み出していた場合はアニメーション用のactを生成。
                                        var a1 = (ActEnemyMove)_acts.Pop();
                                        var a0 = (ActEnemyMove)_acts.Pop();
                                        _acts.Add(new ActEnemyDoubleMove(enemy, a0.NextLoc, a1.NextLoc, playerNextLoc, Config.WalkingDuration));
                                    }
                                    else if(!(_acts[n - 2] is ActEnemySkillAttack) && !(_acts[n - 2] is ActEnemyMove) && _acts[n - 1] is ActEnemyMove)
                                    {
                                        //歩く前に攻撃していたなら、無用な歩行をしない、玉のような仕様。筋力増強はこのケースに該当しない。
                                        var move = _acts.Pop();
                                        _acts.Pop();
                                        enemy.ConsumeActCount(1);
                                        _acts.Add(move);
                                    }
                                }
                            }

                            // The enemy is marked as decided even if its second act failed; its
                            // first act then stands alone.
                            _actDecided[i] = true;
                            progress = true;
                        }
                    }

                }
            }
            // This is the shared _acts list, which the next Decide call clears.
            return _acts;
        }
    }
}
