/*
 * Records a short run in the forest and plays it back twice: once from the results shown when it
 * ends, and once from the memories' history at home. The player walks up to three cells in one
 * free direction, turns back without moving, drops to zero HP and uses the bag's only item. Both
 * playbacks must show the player at the start cell and later at the walked-to cell, and the first
 * must also show the final facing.
 */
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.Pages.Dungeon;
using BrateVo.DotRike.Pages.Home;
using DotRike.Tests.InGameTests;
using DotRike.Tests.Start;
using InGame;
using BrateVo.DotRike.Pages;
using DotRike.Host;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace DotRike.Tests.Dungeon
{
    /// <summary>
    /// Replays: a run is recorded and watched from its results and from the memories.
    /// </summary>
    public class ReplayTests
    {
        [Fact]
        public void ARunIsWatchedAgainFromItsResults_AndFromTheHistory()
        {
            using (var dungeon = new DungeonWorld("{\"IsTutorialCleared\":true,\"IsOpeningRead\":true,\"ItemIdCounter\":2," +
                "\"BaggageItems\":[{\"Id\":1,\"MasterId\":12,\"Value\":5}]}"))
            {
                dungeon.EnterFromHome("Whispering Forest");
                var world = dungeon.World;
                var sys = dungeon.System;
                // A few steps one way, recorded as the run goes.
                var start = sys.Player.Loc;
                // First throws when every neighbour is blocked or holds an enemy, so the test
                // fails at once instead of walking into a fight.
                var dir = new[] { Dir.North, Dir.East, Dir.South, Dir.West }.First(x => sys.Floor.CanAdvance(start, x) && sys.FindEnemy(start.Forward(x)) == null);
                // The loop stops at a wall, and walkedTo is read after it, so the expected end
                // matches however many steps were taken: with two open cells it is two cells from
                // start.
                for (var i = 0; i < 3 && sys.Floor.CanAdvance(sys.Player.Loc, dir); i++)
                {
                    // Copied per step so the target that WalkTo keeps re-reading stays one cell
                    // past where this step began, instead of moving along with the player.
                    var from = sys.Player.Loc;
                    dungeon.WalkTo(() => from.Forward(dir));
                }
                var walkedTo = sys.Player.Loc;
                // Turned back (Shift, not recorded), the player waves the wand that way, his last act before he falls.
                Engine.PressKey(KeyCode.LeftShift);
                Engine.PressKey(DungeonRun.Keys[dir.Opposite()]);
                Assert.True(StartWorld.Until(() => sys.Player.Dir == dir.Opposite()));
                // With HP at zero the player falls at the end of the next turn, which the item use
                // below supplies.
                sys.Player.UpdateHp(0);
                Assert.True(dungeon.Press(KeyCode.X, () => world.Dialogs().LastOrDefault() is DungeonItemSelectionDialog));
                world.TapIn(world.Dialogs().Last(), "DungeonItemSelectionContent(Clone)");
                world.TapIn(world.WaitForDialog<DungeonItemOperationDialog>(), "_useButton");
                world.WaitForDialog<AdventureResultDetailDialog>();
                world.Settle();

                world.Tap("_replayButton");
                world.Message();
                world.Tap("_negativeButton");
                // Facing is checked only in this replay; the history's replay below checks just
                // the two cells.
                Assert.True(dungeon.Replays(start, walkedTo, dir.Opposite()), "the replay did not walk and wave the wand as the run did");
                world.Close<AdventureResultDetailDialog>();
                world.Close<AdventureResultSelectionDialog>();
                world.WaitForHome();

                world.Tap("_rankingButton");
                world.Settle();
                var history = world.Dialogs().Last().GetComponentsInChildren<MemoriesContent>().Single(x => x.ViewModel.MemoriesDialogResult == MemoriesDialogResult.History);
                Assert.True(HostScreen.Tap(history.transform.Find("_contentButton")));
                world.WaitForDialog<AdventureResultSelectionDialog>();
                world.Settle();
                world.Tap("AdventureResultSelectionContent(Clone)");
                world.WaitForDialog<AdventureResultDetailDialog>();
                world.Settle();
                world.Tap("_replayButton");

                // The record is played back on the dungeon page, then home comes back.
                var page = world.WaitForPage<DungeonPage>();
                // Confirms the page opened in replay mode rather than as a new run.
                Assert.Equal(DungeonGroupModel.ExecMode.DungeonReplay, page.ViewModel.Mode);
                world.Message();
                world.Tap("_negativeButton");
                Assert.True(dungeon.Replays(start, walkedTo), "the history's replay did not walk as the run did");
                world.WaitForHome();
            }
        }
    }
}
