using System.Linq;
using BrateVo.DotRike.Pages.Dungeon;
using DotRike.Tests.Start;
using UnityEngine;
using Xunit;

namespace DotRike.Tests.Dungeon
{
    /// <summary>
    /// Playing floors (J9): the page's keys and the in-dungeon dialogs.
    /// </summary>
    public class PlayTests
    {
        const string BagOfPotionAndBread = "{\"IsTutorialCleared\":true,\"IsOpeningRead\":true,\"ItemIdCounter\":3," +
            "\"BaggageItems\":[{\"Id\":1,\"MasterId\":6,\"Value\":0},{\"Id\":2,\"MasterId\":8,\"Value\":0}]}";

        [Fact]
        public void FromHomeThePlayerWalksAttacksUsesAndThrowsItems_AndTakesTheStairs()
        {
            using (var dungeon = new DungeonWorld(BagOfPotionAndBread))
            {
                dungeon.EnterFromHome("Whispering Forest");
                var sys = dungeon.System;
                var world = dungeon.World;
                Assert.Equal(1, sys.FloorNumber);
                Assert.Equal(2, sys.Player.Items.Count());

                var turn = sys.FloorTurnCount;
                Assert.True(dungeon.Press(KeyCode.Z, () => sys.FloorTurnCount > turn), "the attack took no turn");

                Assert.True(dungeon.Press(KeyCode.Escape, () => world.Dialogs().LastOrDefault() is DungeonMenuDialog));
                world.Settle();
                world.Tap("_closeButton");
                world.WaitUntilNoDialog();

                // The potion is drunk from the bag.
                Assert.True(dungeon.Press(KeyCode.X, () => world.Dialogs().LastOrDefault() is DungeonItemSelectionDialog));
                world.Settle();
                world.Tap("DungeonItemSelectionContent(Clone)");
                world.WaitForDialog<DungeonItemOperationDialog>();
                world.Settle();
                world.Tap("_useButton");
                Assert.True(StartWorld.Until(() => sys.Player.Items.Count() == 1), "the potion was not used");

                // The bread is thrown ahead.
                Assert.True(dungeon.Press(KeyCode.X, () => world.Dialogs().LastOrDefault() is DungeonItemSelectionDialog));
                world.Settle();
                world.Tap("DungeonItemSelectionContent(Clone)");
                world.WaitForDialog<DungeonItemOperationDialog>();
                world.Settle();
                world.Tap("_throwButton");
                Assert.True(StartWorld.Until(() => !sys.Player.Items.Any()), "the bread was not thrown");

                Assert.True(dungeon.WalkTo(() => sys.Floor.StairsLoc), "the stairs were not reached");
                Assert.True(StartWorld.Until(() => sys.FloorNumber == 2), "the stairs did not lead down");
            }
        }
    }
}
