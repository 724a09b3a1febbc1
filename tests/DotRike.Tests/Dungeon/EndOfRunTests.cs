using System;
using System.IO;
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.Pages.Dungeon;
using BrateVo.DotRike.Pages.Home;
using DotRike.Tests.Start;
using Xunit;
using TermDefinition = BrateVo.DotRike.TermDefinition;

namespace DotRike.Tests.Dungeon
{
    /// <summary>
    /// The end of a run: salvage, the salvaged items, the results and home.
    /// </summary>
    public class EndOfRunTests
    {
        /// <summary>A sword and a shield worn, and a potion.</summary>
        const string ArmedBag = "{\"IsTutorialCleared\":true,\"IsOpeningRead\":true,\"ItemIdCounter\":4," +
            "\"BaggageItems\":[{\"Id\":1,\"MasterId\":1,\"Value\":0},{\"Id\":2,\"MasterId\":3,\"Value\":0},{\"Id\":3,\"MasterId\":6,\"Value\":0}]," +
            "\"EquippedItemIds\":[1,2]}";

        [Fact]
        public void AFallenPlayersArmsComeBackForAnAdNotForUnpaidMoney_AndTheResultGoesHome()
        {
            using (var dungeon = new DungeonWorld(ArmedBag))
            {
                dungeon.EnterFromHome("Whispering Forest");
                var world = dungeon.World;
                // The run's clock is this machine's; it runs from the first turn the player can take.
                var turn = dungeon.System.FloorTurnCount;
                dungeon.Press(UnityEngine.KeyCode.C, () => dungeon.System.FloorTurnCount != turn);
                System.Threading.Thread.Sleep(1100);
                dungeon.Fall();

                world.WaitForDialog<DungeonItemRetrievalDialog>();
                world.Settle();
                world.Tap("_buyButton");
                world.WaitForDialog<PurchaseDialog>();
                world.Settle();
                world.Tap("_buyIAPButton");
                // The store answers that nothing was paid.
                Assert.Equal(TermDefinition.PurchaseDialog.PaymentDeclinedMessage, world.Message());
                world.Tap("_positiveButton");
                world.Close<PurchaseDialog>();
                world.WaitForDialog<DungeonItemRetrievalDialog>();
                world.Settle();

                // The video salvages the arms; none is ready here, which the game lets pass after
                // saying so.
                world.Tap("_freeButton");
                world.Message();
                world.Tap("_positiveButton");
                Assert.True(StartWorld.Until(() => world.Dialogs().Any(x => x is DungeonSalvagedItemDialog)), dungeon.Screen);
                world.Settle();
                var salvaged = world.Dialogs().OfType<DungeonSalvagedItemDialog>().Single().ViewModel.ContentModels.Select(x => x.DisplayName).ToArray();
                Assert.Equal(2, salvaged.Length);
                Assert.Contains(salvaged, x => x.Contains("Bronze Sword"));
                Assert.Contains(salvaged, x => x.Contains("Wooden Shield"));
                world.Tap("_closeButton");
                world.Close<AdventureResultDetailDialog>();
                world.Close<AdventureResultSelectionDialog>();

                world.WaitForHome();
                var game = world.Scene.Game;
                Assert.Equal(new[] { 1, 3 }, game.ItemModel.BaggageItems.Items.Select(x => x.MasterId).OrderBy(x => x));
                var record = game.DungeonModel.RankingStorage.GetHistory().Single();
                Assert.Equal(DungeonResultType.Save, record.ResultType);
                // The run's time is kept in its record and counted once in the play time.
                Assert.True(record.ElapsedSeconds >= 1);
                Assert.Equal(record.ElapsedSeconds, game.DungeonModel.TotalDungeonPlayTimeSeconds);
                Assert.Null(world.Read("Dungeon/result.json"));
            }
        }

        [Fact]
        public void ATimeAttackClearShowsItsLaps_AndGivesItsGiftWithinTheTargetTime()
        {
            var caveOpen = "{\"IsTutorialCleared\":true,\"IsOpeningRead\":true,\"Dungeons\":[{\"DungeonMasterId\":2,\"IsUnlocked\":true,\"ClearCount\":1}]}";
            using (var dungeon = new DungeonWorld(caveOpen))
            {
                // A player signed in to Play Games.
                dungeon.World.Write("clientconfig.json", "{\"LanguageCode\":\"English\",\"IsGdprAgreed\":true,\"IsSignin\":true}");
                dungeon.World.Boot();
                dungeon.EnterFromHome("Burning Cave");
                var world = dungeon.World;
                var turn = dungeon.System.FloorTurnCount;
                dungeon.Press(UnityEngine.KeyCode.C, () => dungeon.System.FloorTurnCount != turn);
                System.Threading.Thread.Sleep(1100);
                // The debug menu's instant clear.
                dungeon.System.Debug_CompleteDungeon();

                world.Close<AdventureResultLapRecordDialog>();
                // The run is kept from its record, before it is stored.
                world.TapIn(world.WaitForDialog<AdventureResultDetailDialog>(), "_protectButton");
                world.Close<AdventureResultDetailDialog>();
                world.Close<AdventureResultSelectionDialog>();
                world.Close<OneTimeGiftItemDialog>();
                // The goals newly reached (the clear and the target time) light up, then home.
                world.WaitForDialog<AchievementAnimationDialog>();

                world.WaitForPage<HomePage>();
                // Home asks for a review of the game; it is closed for now.
                world.Message();
                world.Tap("_negativeButton");
                var game = world.Scene.Game;
                Assert.True(game.DungeonModel.IsAchievedTimeAttack);
                Assert.Equal(20, game.ItemModel.Medal.Item);
                var record = game.DungeonModel.RankingStorage.GetHistory().Single();
                Assert.Equal(DungeonResultType.Win, record.ResultType);
                Assert.True(record.IsProtected);
                // The cleared floor's lap is the run's time.
                Assert.True(record.ElapsedSeconds >= 1);
                Assert.Equal(record.ElapsedSeconds, record.LapRecordsSeconds[0]);

                // Play Games' achievement and leaderboard screens (from the memories) show the clear.
                var screens = new StringWriter();
                var output = Console.Out;
                Console.SetOut(screens);
                try
                {
                    foreach (var row in new[] { "_contentButton#7", "_contentButton#8" })
                    {
                        world.Settle();
                        world.Tap("_rankingButton");
                        world.WaitForDialog<BrateVo.DotRike.Pages.MemoriesDialog>();
                        world.Settle();
                        world.Tap(row);
                    }
                    world.Settle();
                }
                finally
                {
                    Console.SetOut(output);
                }
                Assert.Contains("dotrike.achievement.cave 100%", screens.ToString());
                Assert.Contains("dotrike.leaderboard.cave " + record.ElapsedSeconds, screens.ToString());

                // The cave's detail lists all its goals.
                world.Settle();
                world.Tap("_dungeonButton");
                world.WaitForDialog<DungeonSelectionDialog>();
                world.Settle();
                world.Tap("DungeonSelectionContent(Clone)#3");
                world.WaitForDialog<DungeonDetailDialog>();
                world.Settle();
                world.Tap("_achivementButton");
                var goals = world.WaitForDialog<AchievementDetailDialog>();
                world.Settle();
                var texts = goals.GetComponentsInChildren<UnityEngine.UI.Text>().Select(x => x.text).ToArray();
                Assert.Contains(TermDefinition.DungeonAchievementType.Clear, texts);
                Assert.Contains(TermDefinition.DungeonDetailDialog.TargetTimeClearedCountLabel, texts);
            }
        }
    }
}
