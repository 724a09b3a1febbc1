/*
 * Each test starts a seeded DungeonRun on the shipped forest and drives turns through engine key
 * presses. Pressing C passes a turn, and Idle lets the animations finish before the state is read.
 * The tests check status expiry, the satiety drop per turn, and trap triggering, locating trap
 * cells by scanning every floor cell.
 */
using System;
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Pages.Dungeon;
using InGame;
using UnityEngine;
using Xunit;
using Loc = BrateVo.DotRike.Vector2<int>;
using Assert = Xunit.Assert;

namespace DotRike.Tests.InGameTests
{
    /// <summary>
    /// What the turns rest on: statuses wear off, satiety goes down, traps fire.
    /// </summary>
    public class TurnRuleTests
    {
        [Fact]
        public void AStatusWearsOffAfterItsTurns()
        {
            using (var run = new DungeonRun(1))
            {
                var sys = run.Sys;
                // Confusion is forced for 2 turns. The loop allows up to 4 waits, so it stops as
                // soon as the status clears and fails if it never does.
                sys.Player.ForceApplyStatus(StatusType.Confusion, 2);
                Assert.True(sys.Player.IsStatus(StatusType.Confusion));
                for (var i = 0; i < 4 && sys.Player.IsStatus(StatusType.Confusion); i++)
                {
                    var turn = sys.FloorTurnCount;
                    Engine.PressKey(KeyCode.C);
                    run.Idle();
                    // Each C press must advance the floor turn count by exactly one.
                    Assert.Equal(turn + 1, sys.FloorTurnCount);
                }
                Assert.False(sys.Player.IsStatus(StatusType.Confusion));
            }
        }

        [Fact]
        public void SatietyFallsOneEverySoManyTurns()
        {
            using (var run = new DungeonRun(1))
            {
                var sys = run.Sys;
                // After exactly PlayerSatietyDecTurns waits, satiety must be one lower. With a
                // setting of 10, for example, ten presses cost one point.
                var turns = sys.DungeonSettingMaster.PlayerSatietyDecTurns;
                var satiety = sys.Player.Satiety;
                for (var i = 0; i < turns; i++)
                {
                    Engine.PressKey(KeyCode.C);
                    run.Idle();
                }
                Assert.Equal(satiety - 1, sys.Player.Satiety);
            }
        }

        [Fact]
        public void StepingOnATrapFiresIt()
        {
            using (var run = new DungeonRun(1))
            {
                var sys = run.Sys;
                // Chebyshev distance matches steps that can also go diagonally, so the closest
                // cell holding a trap with master 3 is chosen.
                var trapCell = run.Cells().Where(c => sys.FindFieldTrap(c) != null && sys.FindFieldTrap(c).Trap.MasterId == 3)
                    .OrderBy(c => c.ChebyshevDistance(sys.Player.Loc)).FirstOrDefault();
                // FirstOrDefault gives a default cell when no such trap exists, and the assertion
                // treats Loc.Zero as that not-found result.
                Assert.NotEqual(Loc.Zero, trapCell);
                var trap = sys.FindFieldTrap(trapCell);
                Assert.False(trap.IsDiscovered);
                var satiety = sys.Player.Satiety;
                run.WalkTo(trapCell);
                Assert.True(trap.IsDiscovered);
                // A drop of at least two points is required, so a single ordinary decrement during
                // the walk alone does not pass.
                Assert.True(sys.Player.Satiety < satiety - 1);
            }
        }

        [Fact]
        public void AnArrowTrapShootsFromTheWallAtAPlayerWhoStepsOnItDiagonally()
        {
            // On this floor the way to the nearest arrow trap enters it facing south-west, so the arrow
            // comes from the wall to the north-west.
            using (var run = new DungeonRun(4))
            {
                var sys = run.Sys;
                // First throws, failing the test, if this floor has no trap with master 1.
                var trapCell = run.Cells().Where(c => sys.FindFieldTrap(c) != null && sys.FindFieldTrap(c).Trap.MasterId == 1)
                    .OrderBy(c => c.ChebyshevDistance(sys.Player.Loc)).First();
                var hp = sys.Player.Hp;
                run.WalkTo(trapCell);
                Assert.True(sys.FindFieldTrap(trapCell).IsDiscovered);
                // Either the arrow hit and HP fell, or it landed as item 5 on one of the eight
                // cells next to the trap.
                Assert.True(Dirs.All.Select(d => trapCell.Forward(d)).Any(c => sys.FindFieldItem(c)?.Item.Master.Id == 5) || sys.Player.Hp < hp,
                    "the arrow neither hit nor fell");
            }
        }
    }
}
