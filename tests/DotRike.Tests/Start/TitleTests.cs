/*
 * Tests of the start-up flow, driven through a StartWorld harness. Each test may write a suspended
 * run or a stored result under Dungeon/ between Returning and Boot, so the data is already there
 * when the world boots. It then waits for the title page and taps named buttons. Finally it checks
 * which page, dialog, message or stored data follows. SuspendedRun builds the serialized
 * DungeonInterruptionData those tests write.
 */
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Pages.Dungeon;
using BrateVo.DotRike.Pages.Home;
using BrateVo.DotRike.Pages.Startup;
using TermDefinition = BrateVo.DotRike.TermDefinition;
using GeneratedCommon.Serialization.Json;
using UnityEngine;
using Xunit;
using CommonDialog = TaskNavigation.Navigatables.Dialogs.CommonDialog;

namespace DotRike.Tests.Start
{
    /// <summary>
    /// The start and the title's rules.
    /// </summary>
    public class TitleTests
    {
        /// <summary>
        /// A suspended run carrying a sword, as the dungeon writes it.
        /// </summary>
        static string SuspendedRun(int version, bool withPlayer = true)
        {
            // The one carried item is what the version-mismatch test later looks for in the
            // storehouse once the run is dropped.
            var sword = new ItemInterruptionData(new Item(11, 1, 3, null, false), 0, true, null, ItemIdentificationState.Identified, null);
            // The version argument lets a test write the current DataVersion or an older one.
            // withPlayer false leaves PlayerInterruptionData null, which the broken-run test
            // relies on.
            return JsonSerializerFactory.Instance.SerializeToString(new DungeonInterruptionData
            {
                Version = version,
                DungeonId = 1,
                PlayerCharacterMasterId = 1,
                GameLogicRandomState = new byte[] { 1, 2, 3, 4 },
                FloorNumber = 1,
                PlayerInterruptionData = withPlayer ? new PlayerInterruptionData { Hp = 10, MaxHp = 10, Items = new[] { sword } } : null,
            });
        }

        /// <summary>
        /// With no suspended run written, the title shows no delete button and start goes straight
        /// to HomePage.
        /// </summary>
        [Fact]
        public void TheProgramStartsAtTheTitle_AndStartGoesHome()
        {
            using (var world = new StartWorld().Returning().Boot())
            {
                // GameObject.Find gives null when nothing has that name, and Unity's
                // object-to-bool conversion turns that into false, so this asserts the button is
                // absent.
                world.WaitForPage<StartupTitlePage>();
                // With no suspended run there is nothing to delete.
                Assert.False(GameObject.Find("_deleteButton"));
                world.Tap("_startButton");
                world.WaitForPage<HomePage>();
            }
        }

        /// <summary>
        /// With the opening marked read but the tutorial not cleared, start opens the dungeon page
        /// in Dungeon mode with the tutorial dungeon selected.
        /// </summary>
        [Fact]
        public void BeforeTheTutorialIsClearedStartLeadsToTheTutorial_OnceTheOpeningIsRead()
        {
            // A first start, with the opening unread, is played on in PlayTests.
            using (var world = new StartWorld().Returning("{\"IsOpeningRead\":true}").Boot())
            {
                world.WaitForPage<StartupTitlePage>();
                world.Tap("_startButton");
                // The page's DataContext is cast to DungeonPageModel to read its mode and the
                // selected dungeon id.
                var model = (DungeonPageModel)world.WaitForVisit<DungeonPage>().DataContext;
                Assert.Equal(DungeonGroupModel.ExecMode.Dungeon, model.Mode);
                Assert.Equal(world.Scene.Game.DungeonModel.FindTutorialDungeonMasterId(), model.SelectedDungeonMasterId);
            }
        }

        [Fact]
        public void ADamagedSaveIsToldOfAtBoot_WithNoFaultWhileTheDialogWaits()
        {
            // Every exception Unity logs while the world runs is collected here. The check at the
            // end then catches faults raised outside the test's own call stack.
            var faults = new List<string>();
            Application.LogCallback log = (condition, stackTrace, type) =>
            {
                if (type == LogType.Exception) faults.Add(condition);
            };
            Application.logMessageReceived += log;
            try
            {
                // The save text is cut off mid-object, so it cannot be parsed and the damaged-save
                // message is expected at boot.
                using (var world = new StartWorld().Returning("{ \"Gold\": ").Boot())
                {
                    Assert.Equal(TermDefinition.Common.SaveDataDamegedDesciption, world.Message());
                    // Settle runs while the dialog is still open, so an exception raised during
                    // that wait lands in faults.
                    world.Settle();
                    world.Tap("_positiveButton");
                    world.WaitForPage<StartupTitlePage>();
                }
            }
            finally
            {
                // The handler is removed in finally, so a failing assert does not leave it
                // attached for later tests.
                Application.logMessageReceived -= log;
            }
            // This is checked after the world is disposed, so exceptions logged during teardown
            // count too.
            Assert.Empty(faults);
        }

        /// <summary>
        /// Declining the resume dialog keeps the title as the current page; accepting it enters the
        /// dungeon in Dungeon mode.
        /// </summary>
        [Fact]
        public void ASuspendedRunIsResumedOnlyWhenThePlayerAgrees()
        {
            using (var world = new StartWorld().Returning())
            {
                world.Write("Dungeon/interruption.json", SuspendedRun(DungeonInterruptionStorage.DataVersion));
                world.Boot();
                var title = world.WaitForPage<StartupTitlePage>();

                world.Tap("_startButton");
                world.WaitForDialog<CommonDialog>();
                world.Tap("_negativeButton");
                world.WaitUntilNoDialog();
                // Ten frames give any delayed navigation time to happen before the current page is
                // compared with the title.
                Engine.Frames(10);
                Assert.Same(title, world.Scene.GroupNavigator.CurrentPage);

                world.Tap("_startButton");
                world.WaitForDialog<CommonDialog>();
                world.Tap("_positiveButton");
                var page = world.WaitForVisit<DungeonPage>();
                Assert.Equal(DungeonGroupModel.ExecMode.Dungeon, ((DungeonPageModel)page.DataContext).Mode);
            }
        }

        /// <summary>
        /// One version below DataVersion: the message, the file's removal and the item reaching the
        /// storehouse are all checked before the dialog is dismissed. So they already hold when
        /// start is tapped.
        /// </summary>
        [Fact]
        public void ASuspendedRunOfAnotherVersionIsDropped_ItsItemsGoToTheStorehouse()
        {
            using (var world = new StartWorld().Returning())
            {
                world.Write("Dungeon/interruption.json", SuspendedRun(DungeonInterruptionStorage.DataVersion - 1));
                world.Boot();
                world.WaitForPage<StartupTitlePage>();

                world.Tap("_startButton");
                Assert.Equal(TermDefinition.StartupTitlePage.VersionOfDungeonInterruptionDataIsDifferent, world.Message());
                Assert.Null(world.Read("Dungeon/interruption.json"));
                Assert.Contains(world.Scene.Game.ItemModel.StorehouseItems.Items, x => x.MasterId == 1);
                world.Tap("_positiveButton");
                world.WaitForPage<HomePage>();
            }
        }

        [Fact]
        public void ABrokenSuspendedRunIsDiscarded()
        {
            using (var world = new StartWorld().Returning())
            {
                // The run has the current version but no player data. It is discarded without
                // recovering anything, so the storehouse stays empty.
                world.Write("Dungeon/interruption.json", SuspendedRun(DungeonInterruptionStorage.DataVersion, withPlayer: false));
                world.Boot();
                world.WaitForPage<StartupTitlePage>();

                world.Tap("_startButton");
                Assert.Equal(TermDefinition.StartupTitlePage.SaveDataWasDiscarded, world.Message());
                Assert.Null(world.Read("Dungeon/interruption.json"));
                Assert.Empty(world.Scene.Game.ItemModel.StorehouseItems.Items);
            }
        }

        /// <summary>
        /// A result file holding only the current version takes precedence over the suspended run:
        /// start goes to the dungeon page and the interruption file is removed.
        /// </summary>
        [Fact]
        public void AStoredResultIsSettledInTheDungeon_AndTheSuspendedRunIsDropped()
        {
            using (var world = new StartWorld().Returning())
            {
                world.Write("Dungeon/result.json", "{\"Version\":" + DungeonInterruptionStorage.DataVersion + "}");
                world.Write("Dungeon/interruption.json", SuspendedRun(DungeonInterruptionStorage.DataVersion));
                world.Boot();
                world.WaitForPage<StartupTitlePage>();

                world.Tap("_startButton");
                world.WaitForVisit<DungeonPage>();
                Assert.Null(world.Read("Dungeon/interruption.json"));
            }
        }

        /// <summary>
        /// Delete asks first. On the positive answer it shows the deleted message, removes the file
        /// and hides its own button.
        /// </summary>
        [Fact]
        public void DeleteRemovesTheSuspendedRunAfterAsking()
        {
            using (var world = new StartWorld().Returning())
            {
                world.Write("Dungeon/interruption.json", SuspendedRun(DungeonInterruptionStorage.DataVersion));
                world.Boot();
                world.WaitForPage<StartupTitlePage>();

                world.Tap("_deleteButton");
                world.WaitForDialog<CommonDialog>();
                world.Tap("_positiveButton");
                Assert.Equal(TermDefinition.StartupTitlePage.DeletedSaveDataMessage, world.Message());
                Assert.Null(world.Read("Dungeon/interruption.json"));
                Assert.False(GameObject.Find("_deleteButton"));
            }
        }
    }
}
