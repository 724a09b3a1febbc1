/*
 * Drives whole dungeon runs through DungeonWorld. Each test builds a save as JSON, enters a
 * dungeon from home by its shown name, then acts through key presses, screen taps and the dungeon
 * system's debug calls. It checks the system's state (floor number, turn count, bag, enemies) or
 * the dialogs on screen. Every press is paired with a condition that DungeonWorld.Press waits for,
 * and StartWorld.Until polls a condition, so assertions wait on the game's frames instead of
 * reading state at once. Settle is called before a freshly opened dialog's children are read or
 * tapped, and any environment variable a test sets is cleared in finally.
 */
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.Pages.Dungeon;
using BrateVo.DotRike.Pages.Home;
using BrateVo.DotRike.Pages.Startup;
using BrateVo.DotRike.UI;
using DotRike.Host;
using DotRike.Tests.Start;
using InGame;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;
using TermDefinition = BrateVo.DotRike.TermDefinition;

namespace DotRike.Tests.Dungeon
{
    /// <summary>
    /// Playing floors: the page's keys and the in-dungeon dialogs.
    /// </summary>
    public class PlayTests
    {
        /// <summary>
        /// A cleared save whose bag holds two items with Ids 1 and 2, so the first test's bag
        /// counts run 2, then 1, then 0. ItemIdCounter is 3, above both Ids in the list.
        /// </summary>
        const string BagOfPotionAndBread = "{\"IsTutorialCleared\":true,\"IsOpeningRead\":true,\"ItemIdCounter\":3," +
            "\"BaggageItems\":[{\"Id\":1,\"MasterId\":6,\"Value\":0},{\"Id\":2,\"MasterId\":8,\"Value\":0}]}";

        /// <summary>
        /// Checks the page's keys in order: Z attacks, Escape opens the menu and X opens the bag.
        /// It then walks to the stairs. Each step waits on a state change and does not wait for a
        /// fixed time.
        /// </summary>
        [Fact]
        public void FromHomeThePlayerWalksAttacksUsesAndThrowsItems_AndTakesTheStairs()
        {
            using (var dungeon = new DungeonWorld(BagOfPotionAndBread))
            {
                // Entering by name starts on floor 1 with the save's two bag items carried in, as
                // the two asserts after it require.
                dungeon.EnterFromHome("Whispering Forest");
                var sys = dungeon.System;
                var world = dungeon.World;
                Assert.Equal(1, sys.FloorNumber);
                Assert.Equal(2, sys.Player.Items.Count());

                // The turn count is read before the press, so Z counts as handled only once
                // FloorTurnCount moves past this value.
                var turn = sys.FloorTurnCount;
                Assert.True(dungeon.Press(KeyCode.Z, () => sys.FloorTurnCount > turn), "the attack took no turn");

                // The menu's buttons are labelled; its status shows the character's portrait.
                Assert.True(dungeon.Press(KeyCode.Escape, () => world.Dialogs().LastOrDefault() is DungeonMenuDialog));
                world.Settle();
                // Every CommonButton in the menu must carry a non-empty label; a single blank one
                // fails the test.
                Assert.DoesNotContain(world.Dialogs().Last().GetComponentsInChildren<CommonButton>(), x => string.IsNullOrEmpty(x.Label));
                world.Tap("_statusButton");
                var status = world.WaitForDialog<DungeonCharacterStatusDialog>();
                world.Settle();
                // Assert.Single requires exactly one actor under _actorContainer: an empty
                // container and a duplicated portrait both fail.
                Assert.Single(status.transform.Find("_actorContainer").Cast<Transform>());
                world.TapIn(status, "_closeButton");
                // Waiting until no dialog is open lets the next X press start from the bare page,
                // which its wait on the topmost dialog relies on.
                world.WaitUntilNoDialog();

                // The potion is drunk from the bag, then the bread is thrown ahead.
                foreach (var (button, left) in new[] { ("_useButton", 1), ("_throwButton", 0) })
                {
                    // Each pass reopens the bag and pairs a button with the bag count expected
                    // after it: use leaves 1 item, throw leaves 0.
                    Assert.True(dungeon.Press(KeyCode.X, () => world.Dialogs().LastOrDefault() is DungeonItemSelectionDialog));
                    world.Settle();
                    // The first toggle's label shows the bag count as "(n/": it reads 2 before the
                    // use and 1 before the throw, which is left + 1 in each pass.
                    Assert.Contains("(" + (left + 1) + "/", world.Dialogs().Last().GetComponentsInChildren<CommonToggle>()[0].Label);
                    // Taps an item row by its instantiated name. The operation dialog it opens is
                    // then checked for unlabelled buttons just as the menu was.
                    world.TapIn(world.Dialogs().Last(), "DungeonItemSelectionContent(Clone)");
                    var operation = world.WaitForDialog<DungeonItemOperationDialog>();
                    world.Settle();
                    Assert.DoesNotContain(operation.GetComponentsInChildren<CommonButton>(), x => string.IsNullOrEmpty(x.Label));
                    world.TapIn(operation, button);
                    // Both use and throw take the item out of the bag, so the count falling to
                    // left is the proof that the button acted.
                    Assert.True(StartWorld.Until(() => sys.Player.Items.Count() == left), button + " took no item");
                }

                // The debug menu keeps the player unharmed on the way, so that no floor's monsters fell him.
                sys.Debug_ApplyStatusPlayer(BrateVo.DotRike.StatusType.Invincible, 300);
                // WalkTo gets the stairs' location through a function. A false result fails the
                // test with the message given.
                Assert.True(dungeon.WalkTo(() => sys.Floor.StairsLoc), "the stairs were not reached");
                // Arriving on the stairs takes the run down, and FloorNumber going from 1 to 2 is
                // polled because the change is not immediate.
                Assert.True(StartWorld.Until(() => sys.FloorNumber == 2), "the stairs did not lead down");
            }
        }

        /// <summary>
        /// Puts an enemy straight in front of the player and checks three ways of reaching it from
        /// the bag: waving a wand, shooting equipped arrows and throwing a shield.
        /// </summary>
        [Fact]
        public void AWandIsWavedAndAnArrowShotAtTheMonsterAhead_AndAThrownShieldHitsIt()
        {
            // Three bag items, read back in bag order as wand, arrows and shield. Their Values 5
            // and 15 are the counts the test later watches fall to 4 and 14.
            using (var dungeon = new DungeonWorld("{\"IsTutorialCleared\":true,\"IsOpeningRead\":true,\"ItemIdCounter\":4,\"BaggageItems\":[" +
                "{\"Id\":1,\"MasterId\":12,\"Value\":5},{\"Id\":2,\"MasterId\":5,\"Value\":15},{\"Id\":3,\"MasterId\":3,\"Value\":0}]}"))
            {
                dungeon.EnterFromHome("Whispering Forest");
                var sys = dungeon.System;
                var world = dungeon.World;
                var items = sys.Player.Items.ToArray();
                // Relies on Player.Items keeping the save's order: index 0 is the wand, 1 the
                // arrows and 2 the shield.
                var (wand, arrows, shield) = (items[0], items[1], items[2]);
                // A stone golem stands right ahead.
                var at = sys.Player.Loc;
                // Picks the first direction whose forward cell can hold a character and allows a
                // direct attack from the player's cell, so the enemy stands adjacent and in reach.
                // First throws if no direction fits.
                var dir = Dirs.All.First(d => sys.CanPlaceCharacter(at.Forward(d), true) && sys.Floor.CanDirectAttack(at, d));
                // The enemy faces dir.Opposite(), back toward the player, and the player is turned
                // to dir so whatever is used or thrown goes its way.
                var golem = sys.PlaceEnemy(6, at.Forward(dir), dir.Opposite(), false);
                sys.Player.UpdateDir(dir);
                // Refills the player's HP, opens the bag with X, and taps the row whose Result is
                // this exact item object. This picks the item whatever the row order is, then taps
                // the named button in the operation dialog.
                void Operate(DungeonItem item, string button)
                {
                    sys.Player.UpdateHp(sys.Player.MaxHp);
                    Assert.True(dungeon.Press(KeyCode.X, () => world.Dialogs().LastOrDefault() is DungeonItemSelectionDialog));
                    world.Settle();
                    // HostScreen.Tap returns false when the touch does not reach the row, as the
                    // home test's blocked tap shows, so the assert catches a covered row.
                    Assert.True(HostScreen.Tap(world.Dialogs().Last().GetComponentsInChildren<DungeonItemSelectionContent>().First(x => x.Result == item).transform));
                    world.TapIn(world.WaitForDialog<DungeonItemOperationDialog>(), button);
                }
                // ReachedGolem succeeds if the enemy's HP fell below the value read before the
                // action, or if a field item with the same MasterId lies on the enemy's cell or
                // any of its neighbours. A hit and a miss that drops the item nearby both count.
                bool ReachedGolem(DungeonItem item, int hp) => golem.Hp < hp || Dirs.All.Select(d => golem.Loc.Forward(d)).Append(golem.Loc)
                    .Any(x => sys.FindFieldItem(x)?.Item.MasterId == item.MasterId);

                // The wand slows the golem and keeps its other charges.
                Operate(wand, "_useButton");
                // The wand's effect is checked by the HalfSpeed status, which is polled because it
                // appears over frames.
                Assert.True(StartWorld.Until(() => golem.IsStatus(StatusType.HalfSpeed)), "the wand did not slow the golem");
                // One use spends one charge, taking Value from 5 to 4, and the wand stays in the
                // bag.
                Assert.Equal(4, wand.Value);
                Assert.Contains(wand, sys.Player.Items);

                // The equipped arrows are shot one at a time.
                Operate(arrows, "_useButton");
                // Using the arrows only equips them. The shot comes afterwards from _shootButton,
                // once EquippedArrow is this stack.
                Assert.True(StartWorld.Until(() => sys.Player.EquippedArrow == arrows));
                // HP is read before the shot so ReachedGolem can tell a hit from no change.
                var hp = golem.Hp;
                world.Tap("_shootButton");
                // One shot lowers the stack's Value from 15 to 14.
                Assert.True(StartWorld.Until(() => arrows.Value == 14), "no arrow was shot");
                Assert.True(StartWorld.Until(() => ReachedGolem(arrows, hp)), "the arrow neither hit nor fell");

                // A thrown shield hits as a weapon does.
                hp = golem.Hp;
                // Unlike the arrow stack, the thrown shield leaves the bag entirely, which the
                // next assert waits for.
                Operate(shield, "_throwButton");
                Assert.True(StartWorld.Until(() => !sys.Player.Items.Contains(shield)));
                Assert.True(StartWorld.Until(() => ReachedGolem(shield, hp)), "the shield neither hit nor fell");
            }
        }

        /// <summary>
        /// Sets DOTRIKE_GAME_PAD before the world is built and turns on IsUseGamePad after
        /// entering. The try/finally clears the variable even when an assert fails, so later tests
        /// do not see it.
        /// </summary>
        [Fact]
        public void WithTheGamePadOnItsStickWalksOrTurns_AndItsButtonsAttackAndOpenTheItemsAndTheMenu()
        {
            // The stand-in pad's stick is W/A/S/D, its buttons the joystick buttons (Y turns, A attacks, X items, Start menu).
            System.Environment.SetEnvironmentVariable("DOTRIKE_GAME_PAD", "Stand-in pad");
            try
            {
                using (var dungeon = new DungeonWorld())
                {
                    dungeon.EnterFromHome("Whispering Forest");
                    var sys = dungeon.System;
                    var world = dungeon.World;
                    // The option is set on the running game after entering, so the page's input
                    // reads it from then on.
                    world.Scene.Game.OptionModel.IsUseGamePad = true;
                    // Pairs each stick direction with the key that stands for it.
                    var stick = new[] { (Dir.North, KeyCode.W), (Dir.East, KeyCode.D), (Dir.South, KeyCode.S), (Dir.West, KeyCode.A) };
                    var at = sys.Player.Loc;
                    // Chooses a direction the player can advance into with no enemy on the target
                    // cell, so the key moves the player and does not attack. First throws if every
                    // side is blocked.
                    var (dir, key) = stick.First(x => sys.Floor.CanAdvance(at, x.Item1) && sys.FindEnemy(at.Forward(x.Item1)) == null);
                    Assert.True(dungeon.Press(key, () => sys.Player.Loc == at.Forward(dir)), "the stick did not walk " + dir);

                    // Looks up the key for the reverse of the direction walked.
                    var back = stick.First(x => x.Item1 == dir.Opposite()).Item2;
                    // JoystickButton3 is pressed before the reverse key. The asserts then need the
                    // facing reversed while the location stays on the cell walked to: a turn, not
                    // a step back.
                    Engine.PressKey(KeyCode.JoystickButton3);
                    Engine.PressKey(back);
                    Assert.True(StartWorld.Until(() => sys.Player.Dir == dir.Opposite()), "the stick did not turn the player");
                    Assert.Equal(at.Forward(dir), sys.Player.Loc);

                    var turn = sys.FloorTurnCount;
                    // Joystick buttons 0, 2 and 10 are checked as attack, items and menu through
                    // the same state changes the keyboard test waits on.
                    Assert.True(dungeon.Press(KeyCode.JoystickButton0, () => sys.FloorTurnCount > turn), "A did not attack");
                    Assert.True(dungeon.Press(KeyCode.JoystickButton2, () => world.Dialogs().LastOrDefault() is DungeonItemSelectionDialog), "X opened no items");
                    // The bag is closed first so that the menu becomes the topmost dialog the next
                    // wait looks for.
                    world.Close<DungeonItemSelectionDialog>();
                    Assert.True(dungeon.Press(KeyCode.JoystickButton10, () => world.Dialogs().LastOrDefault() is DungeonMenuDialog), "Start opened no menu");
                }
            }
            finally
            {
                // Setting the variable to null removes it.
                System.Environment.SetEnvironmentVariable("DOTRIKE_GAME_PAD", null);
            }
        }

        /// <summary>
        /// Moves to the forest's last floor by a debug call, which must show a reward and credit
        /// it. It then checks the help shown when the last stairs are stepped on.
        /// </summary>
        [Fact]
        public void ReachingTheForestsLastFloorGivesItsReward_AndItsStairsShowItsClearedHelp()
        {
            using (var dungeon = new DungeonWorld())
            {
                dungeon.EnterFromHome("Whispering Forest");
                var world = dungeon.World;
                // The debug menu's move to a floor takes the stairs' way down.
                dungeon.System.Debug_MoveDebugFloor(4);
                // The floor move brings up a one-time gift dialog whose texts must include "10
                // Medal".
                var gift = world.WaitForDialog<OneTimeGiftItemDialog>();
                world.Settle();
                Assert.Contains(gift.GetComponentsInChildren<UnityEngine.UI.Text>(), x => x.text == "10 Medal");
                world.Tap("_closeButton");
                // Closing the gift credits the medals; the count is polled until it reads 10.
                Assert.True(StartWorld.Until(() => world.Scene.Game.ItemModel.Medal.Item == 10), "no medals came");

                // The step onto the last stairs plays the forest's cleared help before the run ends (the player is
                // put beside them, out of the fights on the way).
                var sys = dungeon.System;
                var stairs = sys.Floor.StairsLoc;
                // Places the player on a free cell next to the stairs from which a step toward
                // them is allowed, so WalkTo needs a single move. First throws if no neighbouring
                // cell qualifies.
                sys.Player.UpdateLoc(Dirs.All.Select(d => stairs.Forward(d)).First(x => sys.CanPlaceCharacter(x, true) && sys.Floor.CanAdvance(x, x.Toward(stairs), false)));
                Assert.True(dungeon.WalkTo(() => stairs), "the stairs were not reached");
                // The tips dialog is identified by its _titleText, which must read "Hunger".
                Assert.Equal("Hunger", world.WaitForDialog<DungeonTipsDialog>().GetComponentsInChildren<UnityEngine.UI.Text>().First(x => x.name == "_titleText").text);
            }
        }

        /// <summary>
        /// Checks that a boss floor's stairs are hidden while the boss lives and shown once it
        /// dies. It then checks that stepping into the fallen boss takes no turn.
        /// </summary>
        [Fact]
        public void ABossFloorsStairsStayHiddenUntilItsBossFalls()
        {
            // A cleared save with one dungeon entry marked cleared once; the test then enters the
            // Burning Cave by name.
            using (var dungeon = new DungeonWorld("{\"IsTutorialCleared\":true,\"IsOpeningRead\":true,\"Dungeons\":[{\"DungeonMasterId\":2,\"ClearCount\":1}]}"))
            {
                dungeon.EnterFromHome("Burning Cave");
                var sys = dungeon.System;
                // The cave's last floor holds the Baby Dragon.
                sys.Debug_MoveDebugFloor(5);
                // Waits for both the floor number and the boss's presence, since the move
                // completes over frames.
                Assert.True(StartWorld.Until(() => sys.FloorNumber == 5 && sys.GetEnemies().Any(e => e.IsBoss)), "no boss on the last floor");
                Assert.False(sys.Floor.IsStairsVisible);
                var boss = sys.GetEnemies().Single(e => e.IsBoss);
                // Damage equal to the boss's current HP brings it to zero. OnDied is then called
                // directly so the death handling runs at once, after which the stairs must be
                // visible.
                boss.DamageHp(boss.Hp, new DamageCause(CauseType.Battle, 0), sys.Random);
                boss.OnDied(BrateVo.DotRike.DeathCauseType.Battle, false, sys);
                Assert.True(sys.Floor.IsStairsVisible);

                // The fallen boss lies where it fell: once the encounter is over, a step into it comes to nothing and
                // takes no turn.
                Assert.True(StartWorld.Until(() => !dungeon.Screen.Contains("_attackButton")), "no encounter");
                Assert.True(StartWorld.Until(() => dungeon.Screen.Contains("_attackButton")), "the encounter did not end");
                // Places the player beside the boss's cell, on a cell from which a direct attack
                // toward it is allowed, so only the boss having fallen can make the step do
                // nothing.
                sys.Player.UpdateLoc(Dirs.All.Select(d => boss.Loc.Forward(d)).First(x => sys.CanPlaceCharacter(x, true) && sys.Floor.CanDirectAttack(x, x.Toward(boss.Loc))));
                var turn = sys.FloorTurnCount;
                // Five presses of the key pointing at the boss, with 30 frames after each. The
                // turn count read before them must be unchanged after all five.
                for (var i = 0; i < 5; i++)
                {
                    Engine.PressKey(InGameTests.DungeonRun.Keys[sys.Player.Loc.Toward(boss.Loc)]);
                    Engine.Frames(30);
                }
                Assert.Equal(turn, sys.FloorTurnCount);
            }
        }

        /// <summary>
        /// Turns on capturing for the forest, opens the medal shop from the bag and buys its first
        /// item. The save's 50 medals fall to 30, so the item costs 20.
        /// </summary>
        [Fact]
        public void WhereMonstersAreCapturedTheBagLeadsToTheShop_WhoseItemIsPaidInMedals()
        {
            using (var dungeon = new DungeonWorld("{\"IsTutorialCleared\":true,\"IsOpeningRead\":true,\"Medal\":50}"))
            {
                dungeon.EnterFromHome("Whispering Forest");
                var sys = dungeon.System;
                var world = dungeon.World;
                // No dungeon of the data lets monsters be captured; this one does for the test.
                var forest = world.Scene.Game.Masters.GetDungeon(2);
                // Reflection sets CanCaptureEnemy on the master the running game loaded, before X
                // opens the bag that offers the capture button.
                typeof(BrateVo.DotRike.DungeonMaster).GetProperty("CanCaptureEnemy").SetValue(forest, true);

                Assert.True(dungeon.Press(KeyCode.X, () => world.Dialogs().LastOrDefault() is DungeonItemSelectionDialog));
                world.Settle();
                world.Tap("_obtainSpecialMeatButton");
                world.WaitForDialog<DungeonShopDialog>();
                world.Settle();
                // Taps the first medal shop row, waits for the confirmation message and accepts it
                // with _positiveButton.
                world.Tap("MedalShopContent(Clone)#1");
                world.Message();
                world.Tap("_positiveButton");
                Assert.True(StartWorld.Until(() => sys.Player.Items.Any()), "nothing came into the bag");
                // The bag, empty in this save, must now hold exactly one item, the Katana.
                Assert.Equal("Katana", sys.Player.Items.Single().Master.Name);
                Assert.Equal(30, world.Scene.Game.ItemModel.Medal.Item);
            }
        }

        /// <summary>
        /// Starts a first-time save from the title screen: the opening drama plays, the tutorial
        /// runs without the save's items, and its end returns home with the tutorial marked cleared
        /// and the items intact.
        /// </summary>
        [Fact]
        public void AFirstStartPlaysTheOpening_ThenTheTutorialsFloorsLeadHomeWithItCleared()
        {
            // A save with no cleared flags holding one item, Id 1, which is also equipped; the
            // test checks it is neither carried nor lost.
            using (var dungeon = new DungeonWorld("{\"BaggageItems\":[{\"Id\":1,\"MasterId\":2,\"Value\":5}],\"EquippedItemIds\":[1]}"))
            {
                var world = dungeon.World;
                world.WaitForPage<StartupTitlePage>();
                world.Tap("_startButton");
                // The page's mode must become Opening. The null-conditional chain keeps the wait
                // from throwing while the current page is not a DungeonPage.
                Assert.True(StartWorld.Until(() => (world.Scene.GroupNavigator.CurrentPage as DungeonPage)?.ViewModel?.Mode == DungeonGroupModel.ExecMode.Opening));
                // The opening's drama is read page by page.
                Assert.True(StartWorld.Until(() => Object.FindObjectOfType<DramaView>() != null), "no opening drama");
                // At most ten taps on the drama's _eventTrigger, stopping as soon as no DramaView
                // remains. A longer drama then fails the next wait instead of looping without end.
                for (var pages = 0; pages < 10 && Object.FindObjectOfType<DramaView>() != null; pages++)
                {
                    world.Settle();
                    HostScreen.Tap(world.Scene, "_eventTrigger");
                }
                // The mode switching to Dungeon and a floor existing together mark the tutorial's
                // start.
                Assert.True(StartWorld.Until(() => (world.Scene.GroupNavigator.CurrentPage as DungeonPage)?.ViewModel?.Mode == DungeonGroupModel.ExecMode.Dungeon &&
                    dungeon.System?.Floor != null), "no tutorial after the opening");
                Assert.True(dungeon.System.IsTutorialDungeon);
                // The tutorial takes no items: the worn Katana+5 stays at home.
                Assert.Empty(dungeon.System.Player.Items);
                Assert.True(world.Scene.Game.DungeonModel.IsOpeningRead, "the opening was not marked as seen");

                // Up to four passes while the page is still a DungeonPage. Each pass reads the
                // system again, walks to the stairs when a floor and player exist, then taps
                // _closeButton until no dialog is left.
                for (var floors = 0; floors < 4 && world.Scene.GroupNavigator.CurrentPage is DungeonPage; floors++)
                {
                    var sys = dungeon.System;
                    if (sys?.Floor != null && sys.Player != null)
                    {
                        dungeon.WalkTo(() => sys.Floor.StairsLoc);
                    }
                    // The results of the tutorial are read and closed.
                    for (world.Settle(); world.Dialogs().Any(); world.Settle())
                    {
                        HostScreen.Tap(world.Scene, "_closeButton");
                    }
                }
                world.WaitForPage<HomePage>();
                Assert.True(world.Scene.Game.DungeonModel.IsTutorialCleared);
                // IsUnread being false for DefaultHint 1 shows the tutorial displayed that help.
                Assert.False(world.Scene.Game.ReadTipsModel.IsUnread(BrateVo.DotRike.TipsCategory.DefaultHint, 1), "the tutorial showed no help");
                // After the tutorial, item 1 is back in the bag and still listed as equipped.
                Assert.Contains(world.Scene.Game.ItemModel.BaggageItems.Items, x => x.Id == 1);
                Assert.Contains(1, world.Scene.Game.ItemModel.EquippedItemIds.Items);
            }
        }

        /// <summary>
        /// Loads a save whose expedition has already ended, opens it from home and checks that its
        /// result shows what was stored.
        /// </summary>
        [Fact]
        public void AnExpeditionThatIsBackIsWalkedHomeWithItsFind()
        {
            // An EndTime five minutes in the past, in round-trip format, makes the expedition
            // finished when home loads.
            var ended = System.DateTimeOffset.UtcNow.AddMinutes(-5).ToString("o");
            using (var dungeon = new DungeonWorld("{\"IsTutorialCleared\":true,\"IsOpeningRead\":true," +
                "\"CurrentExpedition\":{\"ExpeditionMasterId\":2,\"Character\":{\"CharacterMasterId\":1},\"EndTime\":\"" + ended + "\"}}"))
            {
                var world = dungeon.World;
                var home = world.Home();
                // Home's expedition time text must read the finished term.
                Assert.Equal(TermDefinition.HomePage.ExpeditionStatusFinished, home.GetComponentsInChildren<UnityEngine.UI.Text>().Single(x => x.name == "_expeditionTimeText").text);
                world.Tap("_expeditionButton");
                Assert.True(StartWorld.Until(() => (world.Scene.GroupNavigator.CurrentPage as DungeonPage)?.ViewModel?.Mode == DungeonGroupModel.ExecMode.Expedition));
                var result = world.WaitForDialog<ExpeditionResultDialog>();
                world.Settle();
                // The find, put in the storehouse when the expedition was collected, is shown.
                var stored = world.Scene.Game.ItemModel.StorehouseItems.Items.Select(x => x.ItemMaster.Name).ToArray();
                Assert.Contains(result.GetComponentsInChildren<UnityEngine.UI.Text>(), x => stored.Any(name => x.text.Contains(name)));
                // Closing the result must lead back to the home page.
                world.Tap("_closeButton");
                world.WaitForPage<HomePage>();
            }
        }
    }
}
