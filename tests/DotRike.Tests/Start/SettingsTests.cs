/*
 * Drives the title page through the language choice on a first start, the sound setting and the
 * cloud save and restore, including their refusals. A restart is a second Boot on the same
 * persistent folder, after which the state is read back from the game's models and from the files.
 * CloudMenuLabel reads the cloud button's label, which shows the display language in use.
 */
using System;
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Pages;
using BrateVo.DotRike.Pages.Startup;
using BrateVo.DotRike.UI;
using DotRike.Host;
using UnityEngine;
using Xunit;
using TermDefinition = BrateVo.DotRike.TermDefinition;

namespace DotRike.Tests.Start
{
    /// <summary>
    /// The language, the settings and the cloud save, from the title.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void TheFirstStartAsksForTheLanguage_AndTheTitleComesBackInIt()
        {
            // A Japanese machine outside the EEA, a save past the tutorial, no options yet.
            using (var world = new StartWorld("ja-JP"))
            {
                // A save but no clientconfig.json: the language is not chosen yet, so it is first
                // guessed from the Japanese culture.
                world.Write("syncresult.json", "{\"IsTutorialCleared\":true,\"IsOpeningRead\":true}");
                world.Boot();
                var title = world.WaitForPage<StartupTitlePage>();
                Assert.Equal(LanguageCode.Japanese, world.Scene.LocalizationManager.LanguageCode);
                // The label is in Japanese before any language is chosen.
                Assert.Equal("クラウドセーブ", CloudMenuLabel(title));

                // With no language chosen, the start button opens the language choice instead of
                // leaving the title.
                world.Tap("_startButton");
                world.WaitForDialog<LanguageSelectionDialog>();
                world.TapRow("English");
                world.Tap("_okButton");

                // The title is rebuilt after the language change, so the wait needs a page other
                // than the old one.
                Assert.True(StartWorld.Until(() => world.Scene.GroupNavigator.CurrentPage is StartupTitlePage page && page != title), "the title did not come back");
                Assert.Equal(LanguageCode.English, world.Scene.LocalizationManager.LanguageCode);
                Assert.True(world.Scene.LocalizationManager.IsLanguageSelected);
                Assert.Contains("\"LanguageCode\":\"English\"", world.Read("clientconfig.json"));
                // The rebuilt title shows the label in English.
                Assert.Equal("Cloud save", CloudMenuLabel(world.WaitForPage<StartupTitlePage>()));
            }
        }

        static string CloudMenuLabel(StartupTitlePage title)
        {
            // First throws if no button of that name exists, failing the test.
            return title.GetComponentsInChildren<CommonButton>().First(x => x.name == "_cloudMenuButton").Label;
        }

        [Fact]
        public void TheSoundSettingIsKeptAcrossARestart()
        {
            using (var world = new StartWorld().Returning().Boot())
            {
                world.WaitForPage<StartupTitlePage>();
                world.Tap("_optionButton");
                world.WaitForDialog<TitleSettingDialog>();
                world.TapRow(TermDefinition.OptionMenuDialog.VolumeSettings);
                world.WaitForDialog<SoundSettingDialog>();
                // Slide returns whether a slider of that name was found and set, here to 0.25.
                Assert.True(HostScreen.Slide(world.Scene, "_bgmSlider", 0.25f));
                world.Tap("_closeButton");
                world.WaitForDialog<TitleSettingDialog>();

                world.Boot();
                world.WaitForPage<StartupTitlePage>();
                // The volume set before the restart comes back from the saved options.
                Assert.Equal(0.25f, world.Scene.Game.OptionModel.BgmVolume);
            }
        }

        [Fact]
        public void TheSaveGoesToTheCloudAndComesBack_AskingBeforeALongerPlayIsReplaced()
        {
            // The save holds 300 gold and 3600 seconds, one hour, of dungeon play.
            using (var world = new StartWorld().Returning("{\"IsTutorialCleared\":true,\"IsOpeningRead\":true,\"Gold\":300,\"TotalDungeonPlayTimeSeconds\":3600}").Boot())
            {
                world.WaitForPage<StartupTitlePage>();
                world.Tap("_cloudMenuButton");
                world.WaitForDialog<TitleSettingDialog>();
                world.TapRow(TermDefinition.TitleSettingDialog.SaveToCloud);
                var save = world.WaitForDialog<CloudSaveAndRestoreDialog>().ViewModel;
                Assert.True(save.IsSaveToCloud);
                // Nothing is in the cloud yet, so there is no cloud play time.
                Assert.Null(save.CloudPlayTime);
                world.Tap("_okButton");
                Assert.Equal(TermDefinition.TitleSettingDialog.SaveToCloudIsSuccessful, world.Message());
                world.Tap("_positiveButton");

                // Played on: more gold and a longer play time than the copy in the cloud.
                var game = world.Scene.Game;
                // The backup is edited to 900 gold and 7200 seconds, then loaded back into the
                // models, so local play is now longer than the cloud's.
                var later = game.BackupModel.GetBackup();
                later.SyncResult.Gold = 900;
                later.SyncResult.TotalDungeonPlayTimeSeconds = 7200;
                game.BackupModel.ResetFromBackup(later);

                world.TapRow(TermDefinition.TitleSettingDialog.RestoreFromCloud);
                var restore = world.WaitForDialog<CloudSaveAndRestoreDialog>().ViewModel;
                Assert.False(restore.IsSaveToCloud);
                // 3600 seconds in the cloud shows as one hour, the local 7200 as two.
                Assert.Equal(TimeSpan.FromHours(1), restore.CloudPlayTime);
                Assert.Equal(TimeSpan.FromHours(2), restore.LocalPlayTime);
                world.Tap("_okButton");
                // The local play is longer, so the restore asks before replacing it.
                Assert.Equal(TermDefinition.TitleSettingDialog.ConfirmRestoreFromCloud, world.Message());
                world.Tap("_positiveButton");
                Assert.Equal(TermDefinition.TitleSettingDialog.RestoreFromCloudIsSuccessful, world.Message());
                // The restore brings back the cloud's 300 gold and 3600 seconds.
                Assert.Equal(300, game.ItemModel.Gold.Item);
                Assert.Equal(3600, game.BackupModel.TotalDungeonPlayTimeSeconds);
            }
        }

        /// <summary>
        /// One case has a suspended run with the tutorial cleared; the other no suspension and the
        /// tutorial not cleared.
        /// </summary>
        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public void TheCloudSaveIsRefusedWhileARunIsSuspendedOrBeforeTheTutorial(bool isSuspended, bool isTutorialCleared)
        {
            // The save holds only the tutorial flag of the case.
            using (var world = new StartWorld().Returning("{\"IsTutorialCleared\":" + (isTutorialCleared ? "true" : "false") + "}"))
            {
                if (isSuspended)
                {
                    // An interruption file in the Dungeon folder marks a suspended run.
                    world.Write("Dungeon/interruption.json", "{\"Version\":18}");
                }
                world.Boot();
                world.WaitForPage<StartupTitlePage>();
                world.Tap("_cloudMenuButton");
                world.WaitForDialog<TitleSettingDialog>();
                world.TapRow(TermDefinition.TitleSettingDialog.SaveToCloud);
                Assert.Equal(isSuspended
                    ? TermDefinition.TitleSettingDialog.SaveToCloudIsDungeonSuspendedError
                    : TermDefinition.TitleSettingDialog.SaveToCloudIsTutorialNotClearedError, world.Message());
                // No save file was written to SavedGames.
                Assert.Null(world.Read("SavedGames/dotrike_savedata"));
            }
        }
    }
}
