/*
 * Plays the home hub through StartWorld, tapping screen objects by name as the host does and
 * checking both the screen's texts and the game models behind them. Most tests boot through AtHome
 * a returning, tutorial-cleared save that lists gift 1 as opened and the daily gift as given
 * today, plus fields of their own. Rows are addressed by clone names, some with a #n suffix, and
 * tapped through TapRow, which settles on both sides. Tests that change an environment variable
 * (the game pad, the time server) put it back in finally.
 */
using System;
using System.Linq;
using System.Threading;
using BrateVo.DotRike;
using BrateVo.DotRike.Pages;
using BrateVo.DotRike.Pages.Dungeon;
using BrateVo.DotRike.Pages.Home;
using BrateVo.DotRike.Pages.Startup;
using BrateVo.DotRike.UI;
using DotRike.Host;
using DotRike.Tests.Start;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using CommonDialog = TaskNavigation.Navigatables.Dialogs.CommonDialog;
using TermDefinition = BrateVo.DotRike.TermDefinition;

namespace DotRike.Tests.Home
{
    /// <summary>
    /// The home jobs, played as the host plays them: taps on the screen's objects.
    /// </summary>
    public class HomeTests
    {
        /// <summary>
        /// Save fields shared by every AtHome save. Callers append more fields, each starting with
        /// a comma.
        /// </summary>
        const string Cleared = "\"IsTutorialCleared\":true,\"IsOpeningRead\":true";

        /// <summary>
        /// Boots a returning player who has had today's gifts, with the rest of the save, and goes
        /// home, closing what opens there.
        /// </summary>
        static StartWorld AtHome(string save)
        {
            // Gift 1 is listed as opened, and the daily gift date is the current UTC time in
            // round-trip format, so the game sees today's gift as given.
            var gifts = ",\"OpenedOneTimeGiftIds\":[1],\"LastDailyGiftDate\":\"" + DateTimeOffset.UtcNow.ToString("o") + "\"";
            // The braces close the JSON object. An empty save string still gives valid JSON, since
            // the gifts part supplies the last field.
            var world = new StartWorld().Returning("{" + Cleared + gifts + save + "}").Boot();
            world.Home();
            return world;
        }

        /// <summary>
        /// Returns the first Transform among root and its descendants whose name matches exactly.
        /// GetComponentsInChildren without arguments skips inactive objects, so a hidden one counts
        /// as missing, and a miss fails the test with the root's name.
        /// </summary>
        static Transform Find(Component root, string name)
        {
            var found = root.GetComponentsInChildren<Transform>().FirstOrDefault(x => x.name == name);
            Assert.True(found != null, "no " + name + " in " + root.name);
            return found;
        }

        static string TextOf(Component root, string name)
        {
            // Reads the Text component on the found object; the object must carry a Text.
            return Find(root, name).GetComponent<Text>().text;
        }

        /// <summary>
        /// Settles before the tap so the row is built, and after it so the tap's result is on
        /// screen.
        /// </summary>
        static void TapRow(StartWorld world, string row)
        {
            world.Settle();
            world.Tap(row);
            world.Settle();
        }

        /// <summary>
        /// A first start closes a tips dialog and then two gift dialogs in turn. After them gold
        /// reads 500G and the storehouse holds masters 6 and 8 in that order. A second boot on the
        /// same day opens no dialog and leaves gold at 500G.
        /// </summary>
        [Fact]
        public void TheHubShowsItsHelpAndGiftsOnce_AndTheGoldTheyBring()
        {
            using (var world = new StartWorld().Returning().Boot())
            {
                world.WaitForPage<StartupTitlePage>();
                world.Tap("_startButton");
                var home = world.WaitForPage<HomePage>();
                world.Close<DungeonTipsDialog>();
                var gift = world.WaitForDialog<OneTimeGiftItemDialog>();
                Assert.Equal("Welcome Gift", TextOf(gift, "_titleText"));
                // The dialog's blocker takes the touch meant for the bag under it.
                Assert.False(HostScreen.Tap(world.Scene, "_itemButton"));
                world.TapIn(gift, "_closeButton");
                var daily = world.WaitForDialog<OneTimeGiftItemDialog>();
                Assert.Equal("Daily Bread", TextOf(daily, "_titleText"));
                world.TapIn(daily, "_closeButton");
                world.WaitUntilNoDialog();
                Assert.Equal("500G", TextOf(home, "_goldValueText"));
                Assert.Equal(new[] { 6, 8 }, world.Scene.Game.ItemModel.StorehouseItems.Items.Select(x => x.MasterId));

                // The next start on the same day brings no gift again.
                world.Boot();
                world.WaitForPage<StartupTitlePage>();
                world.Tap("_startButton");
                home = world.WaitForPage<HomePage>();
                world.Settle();
                Assert.Empty(world.Dialogs());
                Assert.Equal("500G", TextOf(home, "_goldValueText"));
            }
        }

        [Fact]
        public void TheChosenCharacterAndItsHeadgearAreKept()
        {
            // Characters 1 and 3 are unlocked and headgear 20 is owned; character 2 stays locked.
            using (var world = AtHome(",\"UnlockedCharacterIds\":[1,3],\"HeadgearItemMasterIds\":[20]"))
            {
                var game = world.Scene.Game;
                world.Tap("_characterChangeButton");
                var dialog = world.WaitForDialog<CharacterSelectionDialog>();
                // Mira, between Lena and Tess, is sold in the store and stays locked.
                world.TapIn(dialog, "_nextButton");
                Assert.Equal("Mira", TextOf(dialog, "_titleText"));
                Assert.False(game.CharacterModel.IsUnlocked(2));
                world.TapIn(dialog, "_nextButton");
                Assert.Equal("Tess", TextOf(dialog, "_titleText"));
                world.TapIn(dialog, "_changeButton");
                world.WaitUntilNoDialog();
                Assert.Equal(3, game.CharacterModel.LatestSelectedCharacterId);

                world.Tap("_characterChangeButton");
                world.TapIn(world.WaitForDialog<CharacterSelectionDialog>(), "_headgearButton");
                world.WaitForDialog<HeadgearSelectionDialog>();
                // The first headgear row's detail equips headgear 20 on character 3, the one just
                // chosen.
                TapRow(world, "HeadgearSelectionContent(Clone)#1");
                world.TapIn(world.WaitForDialog<HeadgearDetailDialog>(), "_equipButton");
                Assert.Equal(20, game.ItemModel.GetEquippedHeadgear(3).Id);
            }
        }

        [Fact]
        public void ADungeonChosenFromItsCheckpointGivesTheRunsParametersToTheDungeon()
        {
            // The forest is unlocked and seen, with floors completed up to 3 and a checkpoint at
            // floor 3 with start level 5; the run asked for must carry both 3 and 5.
            const string forest = ",\"Dungeons\":[{\"DungeonMasterId\":2,\"IsUnlocked\":true,\"IsSeen\":true,\"CompletedFloorNumber\":3," +
                                  "\"Checkpoint\":{\"FloorNumber\":3,\"StartPlayerLevel\":5}}]";
            using (var world = AtHome(forest))
            {
                // The awaiter is taken before any tap, and it completes with the run's parameters
                // once the choice is made.
                var chosen = ((HomePage)world.Scene.GroupNavigator.CurrentPage).AwaitClickDungeonButton(CancellationToken.None);
                world.Tap("_dungeonButton");
                world.WaitForDialog<DungeonSelectionDialog>();
                // The second dungeon row, whose detail must show Whispering Forest.
                TapRow(world, "DungeonSelectionContent(Clone)#2");
                var detail = world.WaitForDialog<DungeonDetailDialog>();
                Assert.Equal("Whispering Forest", TextOf(detail, "_titleText"));
                world.TapIn(detail, "_decideButton");
                world.TapIn(world.WaitForDialog<DungeonConfirmationDialog>(), "_okButton");
                // Starting from the checkpoint is what sets SelectedFloorNumber to 3 and
                // PlayerLevel to 5.
                world.TapIn(world.WaitForDialog<DungeonCheckpointDialog>(), "_checkpointStartButton");

                // What the home navigator builds the "Dungeon" route's model from.
                Assert.True(StartWorld.Until(() => chosen.IsCompleted), "no run was asked for");
                var run = chosen.Result;
                Assert.Equal(DungeonGroupModel.ExecMode.Dungeon, run.ExecMode);
                Assert.Equal(2, run.DungeonMasterId);
                Assert.Equal(1, run.CharacterMasterId);
                Assert.Equal(3, run.SelectedFloorNumber);
                Assert.Equal(5, run.PlayerLevel);
            }
        }

        [Fact]
        public void AnItemIsSoldForGold_AndAnotherMovedToTheBag()
        {
            // Two storehouse items, master 6 then master 8, and an empty bag.
            using (var world = AtHome(",\"ItemIdCounter\":2,\"StorehouseItems\":[{\"Id\":1,\"MasterId\":6},{\"Id\":2,\"MasterId\":8}]"))
            {
                var items = world.Scene.Game.ItemModel;
                world.Tap("_itemButton");
                // The home list is the storehouse, and Sort orders the list shown.
                var dialog = world.WaitForDialog<HomeItemSelectionDialog>();
                world.Settle();
                // The second toggle's label shows the storehouse count, 2 out of 50.
                Assert.Contains("(2/50)", dialog.GetComponentsInChildren<CommonToggle>()[1].Label);
                // The third of the _itemButtons sorts the list, reversing the order to 8, 6.
                TapRow(world, "_itemButtons#3");
                Assert.Equal(new[] { 8, 6 }, items.StorehouseItems.Items.Select(x => x.MasterId));
                // After sorting, row 2 is master 6. Selling it shows 50G and leaves gold at 50.
                TapRow(world, "HomeItemSelectionContent(Clone)#2");
                world.TapIn(world.WaitForDialog<HomeItemOperationDialog>(), "_operationButtons");
                var selling = world.WaitForDialog<HomeItemSellingDialog>();
                Assert.Equal("50G", TextOf(selling, "_priceText"));
                world.TapIn(selling, "_okButton");
                Assert.Equal(50, items.Gold.Item);

                world.WaitForDialog<HomeItemSelectionDialog>();
                // The remaining row, master 8, is moved with the second operation button, leaving
                // the storehouse empty and the bag holding only that item.
                TapRow(world, "HomeItemSelectionContent(Clone)#1");
                TapRow(world, "_operationButtons#2");
                Assert.Empty(items.StorehouseItems.Items);
                Assert.Equal(8, items.BaggageItems.Items.Single().MasterId);
            }
        }

        [Fact]
        public void GoldBuysInTheShop_MedalsComeForAds_AndUnpaidStoreItemsStayLocked()
        {
            // With 500 gold, buying the first shop row for gold shows the bought message and
            // leaves 400, so it cost 100.
            using (var world = AtHome(",\"Gold\":500"))
            {
                var game = world.Scene.Game;
                world.Tap("_shopButton");
                world.WaitForDialog<ShopDialog>();
                TapRow(world, "ShopContent(Clone)#1");
                world.TapIn(world.WaitForDialog<ShopPurchaseDialog>(), "_purchaseWithGoldButton");
                Assert.Equal(string.Format(TermDefinition.ShopDialog.BuyMessageFormat, "Healing Potion"), world.Message());
                Assert.Equal(400, game.ItemModel.Gold.Item);
                world.TapIn(world.WaitForDialog<CommonDialog>(), "_positiveButton");
                world.Close<ShopDialog>();

                world.Tap("_medalButton");
                var medals = world.WaitForDialog<MedalDetailDialog>();
                TapRow(world, "_contentButton#1");
                // No video can be shown here: the reward comes after the notice, as the game grants it then.
                world.TapIn(world.WaitForDialog<CommonDialog>(), "_positiveButton");
                Assert.Equal(2, game.ItemModel.Medal.Item);
                world.TapIn(medals, "_closeButton");

                world.Tap("_chargeShopButton");
                world.WaitForDialog<ChargeShopDialog>();
                TapRow(world, "_contentButton#1");
                // A store purchase with no confirmed payment shows the declined message and leaves
                // character 2 locked.
                world.TapIn(world.WaitForDialog<PurchaseDialog>(), "_buyIAPButton");
                Assert.Equal(TermDefinition.PurchaseDialog.PaymentDeclinedMessage, world.Message());
                Assert.False(game.CharacterModel.IsUnlocked(2));

                // Salvage, in the Other tab, is asked for by name, for medals or in the store: the gold group is hidden with what it holds.
                world.Tap("_positiveButton");
                world.Close<PurchaseDialog>();
                // The third shop-type toggle opens the Other tab; its second content row opens the
                // Salvage purchase.
                TapRow(world, "_shopTypeToggles#3");
                TapRow(world, "_contentButton#2");
                var salvage = world.WaitForDialog<PurchaseDialog>();
                Assert.StartsWith(string.Format(TermDefinition.PurchaseDialog.ConfirmPurchaseExpandMessageFormat, "Salvage"), TextOf(salvage, "_descriptionText"));
                // No active object named _buyGoldButton exists in the dialog, which is how the
                // hidden gold group is checked.
                Assert.DoesNotContain(salvage.GetComponentsInChildren<Transform>(), x => x.name == "_buyGoldButton");
            }
        }

        [Fact]
        public void AnExpeditionStartsOnATicket_AndFinishedEarlyGoesToItsRun()
        {
            // Three free tickets; starting expedition 1 spends one, leaving 2.
            using (var world = AtHome(",\"FreeExpeditionTicket\":3"))
            {
                var expeditions = world.Scene.Game.ExpeditionModel;
                // The finish awaiter is taken before the taps so that the early finish completes
                // it.
                var finished = ((HomePage)world.Scene.GroupNavigator.CurrentPage).AwaitExpeditionFinished(CancellationToken.None);
                world.Tap("_expeditionButton");
                world.WaitForDialog<ExpeditionSelectionDialog>();
                TapRow(world, "_contentButton#1");
                world.TapIn(world.WaitForDialog<ExpeditionDetailDialog>(), "_decideButton");
                var progress = world.WaitForDialog<ExpeditionProgressDialog>();
                Assert.Equal(1, expeditions.CurrentExpedition.Item.ExpeditionMasterId);
                Assert.Equal(2, expeditions.ExpeditionTicket);

                // _completeButton finishes early once confirmed. The result names expedition 1
                // with one item of master 16, and the current expedition is cleared.
                world.TapIn(progress, "_completeButton");
                world.TapIn(world.WaitForDialog<CommonDialog>(), "_positiveButton");
                // What the home navigator builds the expedition run's "Dungeon" route from.
                Assert.True(StartWorld.Until(() => finished.IsCompleted), "the expedition did not finish");
                Assert.Equal(1, finished.Result.ExpeditionMaster.Id);
                // A first finish brings back one item, drawn from the just-once table (the Antidote Ring).
                Assert.Equal(16, Assert.Single(finished.Result.Items).MasterId);
                Assert.Null(expeditions.CurrentExpedition.Item);
            }
        }

        [Fact]
        public void NoExpeditionStartsWhileTheTimeServerCannotBeReached()
        {
            // The time server setting is saved, pointed at a host under the reserved .invalid
            // name, which does not resolve, and restored in finally.
            var setting = Environment.GetEnvironmentVariable(TimeServer.TimeServerClient.SettingName);
            Environment.SetEnvironmentVariable(TimeServer.TimeServerClient.SettingName, "time-server.invalid");
            try
            {
                using (var world = AtHome(",\"FreeExpeditionTicket\":3"))
                {
                    world.Tap("_expeditionButton");
                    world.WaitForDialog<ExpeditionSelectionDialog>();
                    TapRow(world, "_contentButton#1");
                    world.TapIn(world.WaitForDialog<ExpeditionDetailDialog>(), "_decideButton");
                    // With no server time the start is refused with a message: no expedition is
                    // set and all three tickets remain.
                    Assert.Equal(TermDefinition.HomePage.ConfirmServerTimeFailedMessage, world.Message());
                    Assert.Null(world.Scene.Game.ExpeditionModel.CurrentExpedition.Item);
                    Assert.Equal(3, world.Scene.Game.ExpeditionModel.ExpeditionTicket);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable(TimeServer.TimeServerClient.SettingName, setting);
            }
        }

        [Fact]
        public void TheFairyGivesBread_AndTheBoostIsTurnedOnForAnAd()
        {
            // An empty extra save leaves the bag empty, so the fairy's bread must be its only
            // item.
            using (var world = AtHome(""))
            {
                var game = world.Scene.Game;
                world.Tap("_fairyButton");
                world.Close<GotBreadDialog>();
                Assert.Equal(8, game.ItemModel.BaggageItems.Items.Single().MasterId);

                world.Tap("_boostButton");
                world.TapIn(world.WaitForDialog<ExpBoostDialog>(), "_freeButton");
                world.TapIn(world.WaitForDialog<CommonDialog>(), "_positiveButton");
                Assert.Equal(TermDefinition.HomeView.BoostStart, world.Message());
                // The free boost goes through a notice and a start message, after which IsBoosting
                // is on.
                Assert.Equal(true, game.HomeModel.IsBoosting.Item);
                world.Tap("_positiveButton");

                // With today's bread taken, the fairy gives a hint instead.
                world.Tap("_fairyButton");
                // A second fairy tap on the same day puts a DramaView in the upper panel instead
                // of giving bread.
                Assert.True(StartWorld.Until(() => world.Scene.UpperPanel.GetComponentInChildren<InGame.DramaView>() != null), "no hint");
            }
        }

        [Fact]
        public void TheBoostTurnedOnAtHomeRaisesTheExpOfARunInADungeonThatTakesIt()
        {
            // IsBoosting is on in the save; the forest run's player must then carry the ExpRate
            // boost ability.
            using (var dungeon = new DotRike.Tests.Dungeon.DungeonWorld("{" + Cleared + ",\"IsBoosting\":true}"))
            {
                dungeon.EnterFromHome("Whispering Forest");
                Assert.Equal(AbilityType.ExpRate, dungeon.System.Player.BoostAbility.Id);
            }
        }

        [Fact]
        public void TheGamePadPicksADungeonFromTheList_AndItsBClosesOnlyTheTopDialog()
        {
            // The variable is set before AtHome boots the world and cleared in finally.
            Environment.SetEnvironmentVariable("DOTRIKE_GAME_PAD", "Stand-in pad");
            try
            {
                using (var world = AtHome(""))
                {
                    world.Scene.Game.OptionModel.IsUseGamePad = true;
                    // A presses the home cursor's button (Dungeon); in the list, the stick's down moves to the second row.
                    Press(world, KeyCode.JoystickButton0);
                    var list = world.WaitForDialog<DungeonSelectionDialog>();
                    Press(world, KeyCode.S);
                    Press(world, KeyCode.JoystickButton0);
                    var detail = world.WaitForDialog<DungeonDetailDialog>();
                    Assert.Equal("Whispering Forest", TextOf(detail, "_titleText"));

                    // The detail covers the list: B reaches the detail's button alone.
                    Press(world, KeyCode.JoystickButton1);
                    Assert.Equal(new DialogBase[] { list }, world.Dialogs());
                    Press(world, KeyCode.JoystickButton1);
                    Assert.Empty(world.Dialogs());
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("DOTRIKE_GAME_PAD", null);
            }
        }

        /// <summary>
        /// Presses a key and settles so the press's effect is on screen before the next step.
        /// </summary>
        static void Press(StartWorld world, KeyCode key)
        {
            Engine.PressKey(key);
            world.Settle();
        }

        [Fact]
        public void MemoriesShowTheGalleriesTheRecordAndTheGalleryRewards()
        {
            // One acquired item achievement in gallery 101, which the gallery and the record then
            // count as 1.
            using (var world = AtHome(",\"ItemAchievements\":[{\"Discriminator\":\"Item\",\"GalleryMasterId\":101,\"ItemMasterId\":6,\"IsAcquired\":true}]"))
            {
                world.Tap("_rankingButton");
                world.WaitForDialog<MemoriesDialog>();
                // The third content row opens the item gallery, which must count 1 of 4.
                TapRow(world, "_contentButton#3");
                var gallery = world.WaitForDialog<GallerySelectionDialog>();
                Assert.Equal("Item gallery", TextOf(gallery, "_titleText"));
                Assert.Equal("1/4", TextOf(gallery, "_itemCountText"));
                world.TapIn(gallery, "_closeButton");

                world.Tap("_rankingButton");
                world.WaitForDialog<MemoriesDialog>();
                // The sixth row opens the play record, whose gallery progress reads 1/15. Its
                // reward list's detail must name 300 Gold.
                TapRow(world, "_contentButton#6");
                var record = world.WaitForDialog<PlayRecordDialog>();
                Assert.Equal("1/15", TextOf(record, "_galleryProgressValueText"));
                world.TapIn(record, "_galleryRewardButton");
                world.TapIn(world.WaitForDialog<GalleryRewardSelectionDialog>(), "_detailButton");
                Assert.Equal("300 Gold", TextOf(world.WaitForDialog<GalleryRewardDetailDialog>(), "_nameText"));
            }
        }
    }
}
