/*
 * Gameplay tests of MainSystem, each but the rendering-order one building its own DungeonRun on
 * seed 1 and disposing it, so no state passes between tests. A test steers the player with
 * DungeonRun's key presses, letting frames run through Idle after each one, then reads the live
 * system: floor cells, turn count, HP, exp, bag, dash stops, stairs, results and a replay. Some
 * set up state directly instead (removing enemies, placing items, moving the player, reaching a
 * private field) to reach a case without playing up to it.
 */
using System;
using System.Linq;
using System.Reflection;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Pages.Dungeon;
using InGame;
using UnityEngine;
using WelneLio.Randoms;
using Xunit;
using Loc = BrateVo.DotRike.Vector2<int>;
using Assert = Xunit.Assert;

namespace DotRike.Tests.InGameTests
{
    public class MainSystemTests
    {
        [Fact]
        public void AFloorIsBuiltWithThePlayerEnemiesAndItemsOnFloorCells()
        {
            // The seed goes to UnityEngine.Random.InitState before the dungeon task starts, so
            // what these asserts find on the floor comes from that fixed start.
            using (var run = new DungeonRun(1))
            {
                var floor = run.Sys.Floor;
                Assert.Equal(1, run.Sys.FloorNumber);
                Assert.True(floor.IsRoomCellOrPassageCell(run.Sys.Player.Loc));
                Assert.NotEmpty(run.Sys.GetEnemies());
                Assert.All(run.Sys.GetEnemies(), e => Assert.True(floor.IsRoomCellOrPassageCell(e.Loc)));
                var itemCells = run.Cells().Where(c => run.Sys.FindFieldItem(c) != null).ToArray();
                Assert.NotEmpty(itemCells);
                // Items are checked to avoid water too, while the enemies above are only checked
                // for room or passage cells.
                Assert.All(itemCells, c => Assert.True(floor.IsRoomCellOrPassageCell(c) && !floor.IsWaterCell(c)));
                // The dungeon task is still waiting for input; had it thrown, Idle inside the
                // constructor would already have rethrown the fault.
                Assert.False(run.Running.IsCompleted);
            }
        }

        [Fact]
        public void ThePlayerWalksAndAWallStopsHim()
        {
            using (var run = new DungeonRun(1))
            {
                var floor = run.Sys.Floor;
                var start = run.Sys.Player.Loc;
                // A direction must be open on the floor and free of characters, or the press would
                // be an attack instead of a step; Dirs.All's order decides which one is taken.
                var open = Dirs.All.First(d => floor.CanAdvance(start, d, false) && run.Sys.CanPlaceCharacter(start.Forward(d), true));
                var turn = run.Sys.FloorTurnCount;
                run.Press(open);
                Assert.Equal(start.Forward(open), run.Sys.Player.Loc);
                Assert.Equal(turn + 1, run.Sys.FloorTurnCount);

                // Walk on until a wall is straight ahead, then walk into it.
                var here = run.Sys.Player.Loc;
                // The first direction whose neighbour is a wall cell; First throws when none is,
                // so the test relies on the seeded layout putting a wall beside this cell.
                var wall = Dirs.All.First(d => floor.IsWallCell(here.Forward(d)));
                turn = run.Sys.FloorTurnCount;
                run.Press(wall);
                // Bumping a wall only turns the player to face it: he stays put and the turn count
                // does not move.
                Assert.Equal(here, run.Sys.Player.Loc);
                Assert.Equal(wall, run.Sys.Player.Dir);
                Assert.Equal(turn, run.Sys.FloorTurnCount);
            }
        }

        [Fact]
        public void AWalkerBetweenTwoRowsIsDrawnInFrontOfBoth()
        {
            // Same column, neighbouring rows 2 and 3, so only the row changes.
            var upper = new Loc(2, 3);
            var lower = new Loc(3, 3);
            // Both ways of moving are compared against the lower cell's resting z only.
            Assert.True(SSCharacter.GetMovingPositionZ(upper, lower) < lower.ToPosition().z);
            Assert.True(SSCharacter.GetMovingPositionZ(lower, upper) < lower.ToPosition().z);
        }

        [Fact]
        public void AnAttackLowersTheEnemysHpByTheCalculatedDamageAndItsDeathGivesExp()
        {
            using (var run = new DungeonRun(1))
            {
                var sys = run.Sys;
                // The nearest enemy in Chebyshev distance, so a diagonal neighbour counts as 1;
                // OrderBy is stable, so ties keep GetEnemies' order.
                var target = sys.GetEnemies().OrderBy(e => e.Loc.ChebyshevDistance(sys.Player.Loc)).First();
                // The path is recomputed each step because the enemy may move; Value throws if
                // StepToward finds no way, and the loop gives up after 200 presses.
                for (var i = 0; i < 200 && !sys.Player.Loc.IsNeighbor(target.Loc); i++)
                {
                    run.Press(DungeonRun.StepToward(sys.Floor, sys.Player.Loc, target.Loc).Value);
                }
                var expBefore = sys.Player.Exp;
                var targetExp = target.Exp;
                var hits = 0;
                for (var i = 0; i < 30 && target.Hp > 0; i++)
                {
                    Assert.True(sys.Player.Loc.IsNeighbor(target.Loc));
                    var dir = sys.Player.Loc.Toward(target.Loc);

                    // The blow's draws, made on a copy of the game-logic random as it stands before the blow.
                    var state = new byte[sys.Random.StateLength];
                    // SaveState writes StateLength bytes of the game's XorshiftRandom and the copy
                    // loads them, so the copy's next draws are the ones the blow is expected to
                    // make.
                    sys.Random.SaveState(state, 0);
                    var copy = new XorshiftRandom();
                    copy.LoadState(state, 0);
                    var setting = sys.DungeonSettingMaster;
                    // The expected value holds only if the game draws in this order: hit first,
                    // then critical and damage only when the blow lands.
                    var hit = ProcPlayerDirectAttack.DrawAttackHitProbability(sys.Player, setting.PlayerAttackHitProbability, copy);
                    var expected = target.Hp;
                    if (hit)
                    {
                        var critical = ProcPlayerDirectAttack.DrawCriticalHitProbability(sys.Player, setting.PlayerCriticalHitProbability, copy);
                        var damage = DamageCalculator.CalcEnemyDamage(sys.Player, target, critical, setting.PlayerCriticalDamageCoefficient, 1f, copy);
                        // Clamped at zero so an overkill still reads 0, e.g. Hp 5 and damage 8
                        // give 0.
                        expected = Math.Max(0, target.Hp - damage);
                        hits++;
                    }

                    run.Press(dir);
                    // Checked after Idle, so the enemy's own act that turn must not change its Hp
                    // either.
                    Assert.Equal(expected, target.Hp);
                }
                Assert.True(hits > 0);
                Assert.Equal(0, target.Hp);
                Assert.DoesNotContain(target, sys.GetEnemies());
                // Exp must grow by exactly the target's exp, so nothing else may give exp this
                // turn.
                Assert.Equal(expBefore + targetExp, sys.Player.Exp);
                // The kill is counted for the gallery (enemy id in the low byte, kills above it).
                Assert.Contains(sys.ToInterruptionData().EnemyAchievements, x => (x & 0xff) == target.Id && ((x >> 8) & 0xffff) == 1);
            }
        }

        [Fact]
        public void AnItemPickedUpGoesIntoTheBagAndAPotionUsedHeals()
        {
            using (var run = new DungeonRun(1))
            {
                var sys = run.Sys;
                // The item nearest the player in Chebyshev distance.
                var itemCell = run.Cells().Where(c => sys.FindFieldItem(c) != null).OrderBy(c => c.ChebyshevDistance(sys.Player.Loc)).First();
                var fieldItem = sys.FindFieldItem(itemCell);
                var bag = sys.Player.Items.Count();
                // WalkTo stops on arrival, on a floor change, when the run ends or after 200
                // presses.
                run.WalkTo(itemCell);
                Assert.Null(sys.FindFieldItem(itemCell));
                // For gold the searched sequence holds the item itself, so only the emptied cell
                // is checked; any other item must be in the bag.
                Assert.Contains(fieldItem.Item, fieldItem.Item.IsGold ? sys.Player.Items.Append(fieldItem.Item) : sys.Player.Items);

                // Item master 6 is fully identified here and is expected to heal 30, as the last
                // assert shows.
                var potion = DungeonItemFactory.CreateWithValue(sys.Masters.GetItem(6), 0, null, ItemIdentificationType.All);
                Assert.True(sys.AddPlayerItem(potion));
                // Hp 1 leaves room for the heal; with MaxHp 25 the expected Hp is Min(25, 31) =
                // 25.
                sys.Player.UpdateHp(1);
                // The request does not act at once: Idle lets the turn run the use.
                sys.RequestUseItem(potion);
                run.Idle();
                Assert.DoesNotContain(potion, sys.Player.Items);
                Assert.Equal(Math.Min(sys.Player.MaxHp, 1 + 30), sys.Player.Hp);
            }
        }

        [Fact]
        public void ADashKeepsSteppingUntilTheNavigatorArrivesOrAWallStopsIt_AndWithDashOffIsOneStep()
        {
            using (var run = new DungeonRun(1))
            {
                var sys = run.Sys;
                // ToArray copies the enemies first, since RemoveEnemy changes the collection being
                // walked.
                foreach (var enemy in sys.GetEnemies().ToArray())
                {
                    sys.RemoveEnemy(enemy, DeathCauseType.System);
                }
                // With no enemies or items left, only walls, placed items and the navigator can
                // stop a dash.
                sys.ClearFieldItems();
                // LeftControl plus a direction key starts a dash; the loop idles until two reads
                // in a row give the same cell, and the (-1, -1) start forces at least one Idle.
                Loc Dash(Dir d)
                {
                    Engine.PressKey(KeyCode.LeftControl);
                    Engine.PressKey(DungeonRun.Keys[d]);
                    for (var at = new Loc(-1, -1); at != sys.Player.Loc; run.Idle())
                    {
                        at = sys.Player.Loc;
                    }
                    return sys.Player.Loc;
                }
                // The last cell reachable straight ahead before a blocked step or a cell no
                // character may take.
                Loc WallAhead(Loc from, Dir d)
                {
                    while (sys.Floor.CanAdvance(from, d, false) && sys.CanPlaceCharacter(from.Forward(d), true))
                    {
                        from = from.Forward(d);
                    }
                    return from;
                }

                // The player stands in a room with a way ahead of four cells at least and no entrance or stairs near.
                var (start, dir) = sys.Floor.Rooms.SelectMany(r => r.RoomCellLocs, (r, c) => (r, c))
                    .SelectMany(x => new[] { Dir.North, Dir.East, Dir.South, Dir.West }, (x, d) => (x.r, x.c, d))
                    .Where(x => sys.CanPlaceCharacter(x.c, true) && WallAhead(x.c, x.d).ChebyshevDistance(x.c) >= 4 &&
                        x.r.InnerEntrances.Append(sys.Floor.StairsLoc).All(e => e.SquareDistance(x.c) > 4))
                    .Select(x => (x.c, x.d)).First();
                // The chosen start is a room cell facing one of four straight directions with at
                // least four free cells ahead and every inner entrance and the stairs at
                // SquareDistance above 4; First throws if the seeded floor has none. The player is
                // then set there directly.
                sys.Player.UpdateLoc(start);

                // Auto dash: the navigator steers to the item two cells ahead and stops there.
                var item = start.Forward(dir).Forward(dir);
                // Item master 8 is placed two cells along the way, as the navigator's target.
                sys.AddFieldItem(FieldItemFactory.CreateWithDiscovered(DungeonItemFactory.CreateWithValue(sys.Masters.GetItem(8), 0, null, ItemIdentificationType.All), item, false));
                sys.OptionModel.DefaultIsAutoDash = true;
                Assert.Equal(item, Dash(dir));

                // Plain dash: straight on until the wall.
                sys.OptionModel.DefaultIsAutoDash = false;
                // With auto dash off, the dash begins on the item cell and must run on to the same
                // wall that WallAhead finds from there.
                Assert.Equal(WallAhead(item, dir), Dash(dir));

                // Dash off: the same keys take one step.
                var here = sys.Player.Loc;
                sys.OptionModel.IsDashModeDisabled = true;
                // Dashing back the way just walked, whose first cell is known to be free, yields a
                // single step.
                Assert.Equal(here.Forward(dir.Opposite()), Dash(dir.Opposite()));
            }
        }

        [Fact]
        public void TakingTheStairsBuildsTheNextFloor()
        {
            using (var run = new DungeonRun(1))
            {
                var floor = run.Sys.Floor;
                // WalkTo returns once the floor number changes, before the new floor has settled.
                run.WalkTo(floor.StairsLoc);
                run.Idle();
                Assert.Equal(2, run.Sys.FloorNumber);
                Assert.NotSame(floor, run.Sys.Floor);
                Assert.True(run.Sys.Floor.IsRoomCellOrPassageCell(run.Sys.Player.Loc));
                // The turn count starts over at 1 on the new floor.
                Assert.Equal(1, run.Sys.FloorTurnCount);
            }
        }

        [Fact]
        public void TheLastFloorEndsTheRunWithAResult_WhoseReplayReachesTheSameEndState()
        {
            using (var run = new DungeonRun(1))
            {
                var checkpointLevel = 0;
                // The bag gets items out of order, which are sorted on the last floor (the one the replay plays).
                foreach (var masterId in new[] { 6, 2 })
                {
                    // The bool from AddPlayerItem is not checked here.
                    run.Sys.AddPlayerItem(DungeonItemFactory.CreateWithValue(run.Sys.Masters.GetItem(masterId), 0, null, ItemIdentificationType.All));
                }
                var floorCount = run.Game.Masters.GetDungeon(DungeonRun.DungeonId).FloorCount;
                // At most ten descents; the loop ends as soon as the dungeon task completes.
                for (var i = 0; i < 10 && !run.Running.IsCompleted; i++)
                {
                    if (run.Sys.FloorNumber == floorCount)
                    {
                        // After the floor's fade-in, when its snapshot is taken.
                        Engine.Frames(240);
                        // Sorting after the snapshot makes it a bag change the replay must
                        // reproduce, which the item order compared at the end checks.
                        run.Sys.Player.SortItems();
                    }
                    run.WalkTo(run.Sys.Floor.StairsLoc);
                    run.Idle();
                    if (checkpointLevel == 0 && run.Sys.FloorNumber == 3)
                    {
                        // Taken on the first arrival on floor 3, the level later compared with the
                        // checkpoint's start level.
                        checkpointLevel = run.Sys.Player.LevelValue;
                    }
                }
                Assert.True(run.Running.IsCompletedSuccessfully);
                Assert.False(run.Results.IsInterrupted);
                Assert.Equal(DungeonResultType.Win, run.Results.ResultData.ResultType);
                Assert.Equal(run.Game.Masters.GetDungeon(DungeonRun.DungeonId).FloorCount, run.Results.ResultData.FloorNumber);
                // A won run leaves no interruption data saved.
                Assert.False(run.Interruption.Exists());
                // The forest's checkpoint floor was reached: later runs may start there at the level the player had.
                Assert.True(run.Game.DungeonModel.TryStartFromCheckpoint(DungeonRun.DungeonId, out var checkpoint));
                Assert.Equal((3, checkpointLevel), (checkpoint.FloorNumber, checkpoint.StartPlayerLevel));

                var result = MainSystem.GetDungeonResult(run.Game.Masters, DungeonResultType.Win, run.Results,
                    run.Game.Masters.GetDungeon(DungeonRun.DungeonId));
                Assert.Equal(DungeonRun.DungeonId, result.AdventureResult.DungeonMasterId);
                // The result's baggage has one entry per item still in the bag.
                Assert.Equal(run.Sys.Player.Items.Count(), result.BaggageItems.Length);

                var recorded = run.Sys;
                // The recorded end state as a tuple; the joined item ids make bag order part of
                // the comparison.
                var end = (recorded.Player.Loc, recorded.Player.Hp, recorded.Player.Exp, recorded.Player.Satiety, recorded.FloorTurnCount, recorded.FloorNumber,
                    string.Join(",", recorded.Player.Items.Select(x => x.Id)));
                // The replay is cut to FloorReplayTurns from the settings master.
                var replay = run.Results.CreateReplayManager(run.Game.Masters.DungeonSettingMaster.FloorReplayTurns);
                // StartReplay replaces run.Sys with a new MainSystem, so recorded keeps the first
                // one.
                var replaying = run.StartReplay(replay);
                // The replay must finish within a bound of 20000 passed to RunUntil.
                Engine.RunUntil(() => replaying.IsCompleted, 20000);
                Assert.True(replaying.IsCompletedSuccessfully);
                var replayed = run.Sys;
                // A separate instance proves the end state came from replaying, not from the first
                // run.
                Assert.NotSame(recorded, replayed);
                Assert.Equal(end, (replayed.Player.Loc, replayed.Player.Hp, replayed.Player.Exp, replayed.Player.Satiety, replayed.FloorTurnCount, replayed.FloorNumber,
                    string.Join(",", replayed.Player.Items.Select(x => x.Id))));
            }
        }

        [Fact]
        public void AResistanceOrAProtectorLessensTheDamage()
        {
            using (var run = new DungeonRun(1))
            {
                var character = run.Sys.Masters.Characters.First();
                // A 50 DarknessResistance halves darkness damage: 100 comes out as 50.
                var resistant = PlayerFactory.Create(character, Loc.Zero, run.Sys.MasterGetter, boostAbility: new Ability(AbilityType.DarknessResistance, 50));
                Assert.Equal(50, SkillBossSkillAttack.DarknessReduction(resistant, 100));
                var guarded = PlayerFactory.Create(character, Loc.Zero, run.Sys.MasterGetter, boostAbility: new Ability(AbilityType.BeastProtector, 50));
                // A 50 BeastProtector halves damage from a Beast enemy: 100 comes out as 50.
                Assert.Equal(50, AbilityFactor.EnemyProtector(guarded, 100, EnemyType.Beast));
            }
        }

        [Fact]
        public void AContinuedRunKeepsItsSavedMaxPowerAndPlayTime()
        {
            using (var run = new DungeonRun(1))
            {
                var limit = run.Sys.DungeonSettingMaster.PlayerMaxPower;
                // The saved MaxPower lies 10 above the settings' PlayerMaxPower.
                var data = new PlayerInterruptionData { Hp = 10, MaxHp = 10, Satiety = 100, MaxSatiety = 100, Power = 5, MaxPower = limit + 10, IdentifiedItemMasterIds = new int[0] };
                var player = PlayerFactory.Create(data, run.Sys.Masters.Characters.First(), run.Sys.MasterGetter);
                player.IncreaseMaxPower(1);
                // Raising max power by 1 leaves the saved value as it was: it is neither clamped
                // to the limit nor raised past it.
                Assert.Equal(limit + 10, player.MaxPower);
                // The floor's banner shows the saved time before the timer starts.
                Assert.Equal(90, (int)new PlayTimer(90).ElapsedTime.TotalSeconds);
            }
        }

        [Fact]
        public void AReactionQueuedForAnEnemyThatDiesBeforeItStartsDoesNotHoldTheTurn()
        {
            using (var run = new DungeonRun(1))
            {
                var sys = run.Sys;
                var enemy = sys.GetEnemies().First();
                var turns = sys.FloorTurnCount;
                // Reads MainSystem's private _actUpdater by reflection, so renaming that field
                // breaks this test.
                var updater = (ActUpdater)typeof(MainSystem).GetField("_actUpdater", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sys);
                // Damage equal to its Hp kills the enemy without going through RemoveEnemy.
                enemy.DamageHp(enemy.Hp, default(DamageCause), sys.Random);
                updater.Add(new ActEnemyPassiveWarp(enemy), ActPriority.Highest);
                // The C key is expected to spend a turn, as the final assert shows.
                Engine.PressKey(KeyCode.C);
                run.Idle();
                // Exactly one turn passes: the warp queued for the dead enemy does not stall the
                // turn.
                Assert.Equal(turns + 1, sys.FloorTurnCount);
            }
        }
    }
}
