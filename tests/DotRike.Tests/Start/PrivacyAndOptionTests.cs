/*
 * Boots the program under a chosen culture to check the GDPR consent at start and the rows of
 * home's option menu. The region of the culture decides whether consent and the opt-out apply, so
 * EEA and non-EEA cultures are compared. AtTheOptionMenu is the shared path for the menu tests.
 * Results are read from the persistent files, from Engine.OpenedUrls and from the stack of open
 * dialogs. A second Boot on the same world stands for a restart that keeps the saved files.
 */
using System.Linq;
using BrateVo.DotRike.Pages;
using BrateVo.DotRike.Pages.Home;
using BrateVo.DotRike.Pages.Startup;
using UnityEngine;
using Xunit;
using TermDefinition = BrateVo.DotRike.TermDefinition;

namespace DotRike.Tests.Start
{
    /// <summary>
    /// The GDPR consent and opt-out and the option menu of home.
    /// </summary>
    public class PrivacyAndOptionTests
    {
        /// <summary>
        /// A returning player on a machine of that culture, at home with the option menu open.
        /// </summary>
        static StartWorld AtTheOptionMenu(string culture = "en-US")
        {
            // Returning has already agreed to GDPR, so the boot goes on to the title, and Home
            // then goes from the start button to home with its arrival dialogs closed.
            var world = new StartWorld(culture).Returning().Boot();
            world.Home();
            world.Tap("_optionButton");
            world.WaitForDialog<OptionMenuDialog>();
            return world;
        }

        [Fact]
        public void InTheEeaConsentIsAskedUntilGiven_AndOnlyOnce()
        {
            using (var world = new StartWorld("fr-FR"))
            {
                // The config picks English but has no IsGdprAgreed, so the French-region start
                // must ask for consent.
                world.Write("clientconfig.json", "{\"LanguageCode\":\"English\"}");
                world.Boot();
                world.WaitForDialog<GdprConsentRequestDialog>();
                // No group navigator exists yet: nothing is navigated while consent is pending.
                Assert.Null(world.Scene.GroupNavigator);

                world.Tap("_closeButton");
                // Closing without agreeing gives the Retry message, and its positive button asks
                // again.
                Assert.Equal(TermDefinition.GdprController.Retry, world.Message());
                world.Tap("_positiveButton");
                world.WaitForDialog<GdprConsentRequestDialog>();
                world.Tap("_agreeButton");
                world.WaitForPage<StartupTitlePage>();
                // The agreement is written to clientconfig.json.
                Assert.Contains("\"IsGdprAgreed\":true", world.Read("clientconfig.json"));

                // Booting again on the same folder acts as a restart; the saved agreement means no
                // dialog opens.
                world.Boot();
                world.WaitForPage<StartupTitlePage>();
                Assert.Empty(world.Dialogs());
            }
        }

        [Fact]
        public void OutsideTheEeaNoConsentIsAsked()
        {
            using (var world = new StartWorld("en-US"))
            {
                world.Write("clientconfig.json", "{\"LanguageCode\":\"English\"}");
                world.Boot();
                world.WaitForPage<StartupTitlePage>();
                Assert.Empty(world.Dialogs());
            }
        }

        [Theory]
        [InlineData("de-DE", true)]
        [InlineData("el-GR", true)]
        [InlineData("en-US", false)]
        public void ThePrivacyRowOffersTheOptOutInTheEea_ElseOpensThePolicy(string culture, bool isEea)
        {
            using (var world = AtTheOptionMenu(culture))
            {
                // The same row acts differently by region.
                world.TapRow("Privacy policy");
                if (isEea)
                {
                    world.TapIn(world.WaitForDialog<OptOutDialog>(), "_optOutButton");
                    // The opt-out button opens the privacy URL.
                    Assert.Contains("http://localhost/privacy", Engine.OpenedUrls);
                }
                else
                {
                    // Outside the EEA the row opens this URL directly, with no opt-out dialog.
                    Assert.Contains("about:blank", Engine.OpenedUrls);
                }
            }
        }

        [Fact]
        public void RemovingTheAdsIsRefusedWhileBillingAnswersUnpaid()
        {
            using (var world = AtTheOptionMenu())
            {
                world.TapRow("Store");
                world.WaitForDialog<PurchaseDialog>();
                world.Tap("_buyIAPButton");
                // Message waits for the common dialog that refuses the purchase; its text is not
                // checked.
                world.Message();
                Assert.False(world.Scene.Game.HomeModel.HideAdBanner.Item);
                // Read gives null when the file is missing, so the empty string stands in for no
                // save.
                Assert.DoesNotContain("HideAdBanner", world.Read("syncresult.json") ?? "");
            }
        }

        [Fact]
        public void TheAccountRowSignsIn_AndTheSignInHoldsAfterARestart()
        {
            using (var world = AtTheOptionMenu())
            {
                // The row's label shows the sign-in as currently off.
                world.TapRow("Google Play Games: OFF");
                // The sign-in is written to the config over some frames, so the test polls for it.
                Assert.True(StartWorld.Until(() => world.Read("clientconfig.json").Contains("\"IsSignin\":true")));

                world.Boot();
                world.WaitForPage<StartupTitlePage>();
                world.Settle();
                // After the restart the player is signed in again.
                Assert.True(Social.localUser.authenticated);
                Assert.Contains("\"IsSignin\":true", world.Read("clientconfig.json"));
            }
        }

        [Fact]
        public void TheGuideAndLicenceRowsOpenTheirDialogs()
        {
            using (var world = AtTheOptionMenu())
            {
                world.TapRow(TermDefinition.OptionMenuDialog.HowToPlay);
                world.Close<GameGuideDialog>();
                // Closing the guide leaves no dialog open, the option menu included, so it is
                // opened again below.
                world.WaitUntilNoDialog();

                world.Tap("_optionButton");
                world.WaitForDialog<OptionMenuDialog>();
                world.TapRow("Licences");
                world.Close<LicenseDialog>();
                world.WaitUntilNoDialog();
            }
        }
    }
}
