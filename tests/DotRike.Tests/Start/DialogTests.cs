/*
 * Boots the program as a returning player, waits for the title page and opens dialogs through the
 * title's dialog group, using models from the DialogModelFactory in its data bag. Each dialog is
 * then worked by tapping buttons by name, and the task ShowAsync returned is checked for the value
 * the dialog closed with. A third test checks that the debug overlay in the scene stays inactive
 * with no data context.
 */
using System.Linq;
using BrateVo.DotRike.Development;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Pages;
using BrateVo.DotRike.Pages.Startup;
using UnityEngine;
using UnityEngine.UI;
using WelneLio.UI.Controls;
using Xunit;

namespace DotRike.Tests.Start
{
    /// <summary>
    /// The error and input dialogs (the confirm dialog serves the title's tests) and the debug overlay.
    /// </summary>
    public class DialogTests
    {
        [Fact]
        public void TheErrorDialogShowsItsTextAndClosesWithFalse()
        {
            // Returning writes an English, GDPR-agreed config and a save past the tutorial, so the
            // boot can reach the title page.
            using (var world = new StartWorld().Returning().Boot())
            {
                var title = world.WaitForPage<StartupTitlePage>();
                var factory = title.GetDataBagValue<DialogModelFactory>();

                // The task completes only once the dialog closes, with the dialog's result.
                var error = title.GetDialogGroup().ShowAsync<bool>(factory.CreateError("Error", "The data is broken.", "Close"));
                var dialog = world.WaitForDialog<ErrorDialog>();
                Assert.Contains(dialog.GetComponentsInChildren<Text>(), x => x.text == "Error");
                Assert.Contains(dialog.GetComponentsInChildren<Text>(), x => x.text == "The data is broken.");
                world.Tap("_closeButton");
                Assert.True(StartWorld.Until(() => error.IsCompleted));
                // Closing through the close button gives false.
                Assert.False(error.Result);
            }
        }

        [Fact]
        public void TheInputDialogShowsItsDefaultAsAHintAndClosesWithWhatWasTyped()
        {
            using (var world = new StartWorld().Returning().Boot())
            {
                var title = world.WaitForPage<StartupTitlePage>();
                var factory = title.GetDataBagValue<DialogModelFactory>();

                var input = title.GetDialogGroup().ShowAsync<string>(factory.CreateCommonInput("Name", "Mira"));
                var dialog = world.WaitForDialog<CommonInputDialog>();
                // Settling first lets the dialog finish its setup before its field is read.
                world.Settle();
                var field = dialog.GetComponentInChildren<InputField>();
                Assert.Equal("Mira", field.placeholder.GetComponent<Text>().text);
                // The default "Mira" appears only as the placeholder; the field's own text starts
                // empty.
                Assert.Equal("", field.text);
                // EnterText reports whether a field of that name took the text.
                Assert.True(Engine.EnterText("_inputField", "Rike"));
                world.Tap("_decideButton");
                Assert.True(StartWorld.Until(() => input.IsCompleted));
                Assert.Equal("Rike", input.Result);
            }
        }

        [Fact]
        public void APlayerBuildKeepsTheDebugOverlayOff()
        {
            using (var world = new StartWorld().Returning().Boot())
            {
                world.WaitForPage<StartupTitlePage>();
                // Passing true includes inactive objects, and Single requires exactly one overlay.
                var overlay = world.Scene.GetComponentsInChildren<DebugInfoView>(true).Single();
                Assert.False(overlay.gameObject.activeInHierarchy);
                Assert.Null(overlay.DataContext);
            }
        }
    }
}
