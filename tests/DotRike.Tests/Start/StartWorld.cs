using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.IO;
using System.Linq;
using System.Reflection;
using BrateVo.DotRike;
using BrateVo.DotRike.Pages;
using BrateVo.DotRike.Pages.Home;
using BrateVo.DotRike.Pages.Startup;
using DotRike.Host;
using DotRike.Tests.GameTests;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using WelneLio.UI.Controls;
using Xunit;

namespace DotRike.Tests.Start
{
    /// <summary>
    /// The program as the host starts it, on an empty persistent folder of its own, with this
    /// machine's culture set to the one given (the region decides GDPR, the language the first
    /// guess of the display language).
    /// </summary>
    public sealed class StartWorld : IDisposable
    {
        readonly string _previousPersistent = Environment.GetEnvironmentVariable("DOTRIKE_PERSISTENT");
        readonly string _previousAssets = Environment.GetEnvironmentVariable("DOTRIKE_ASSETS");
        readonly CultureInfo _previousCulture = CultureInfo.CurrentCulture;
        readonly CultureInfo _previousUICulture = CultureInfo.CurrentUICulture;

        public string PersistentPath { get; } = Path.Combine(Path.GetTempPath(), "dotrike-start-" + Guid.NewGuid().ToString("N"));

        public MainScene Scene { get; private set; }

        public StartWorld(string culture = "en-US")
        {
            Directory.CreateDirectory(PersistentPath);
            Environment.SetEnvironmentVariable("DOTRIKE_PERSISTENT", PersistentPath);
            Environment.SetEnvironmentVariable("DOTRIKE_ASSETS", GameTestWorld.ShippedAssetsPath());
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo(culture);
        }

        /// <summary>
        /// A player who chose English and agreed to the privacy policy; with a save when given.
        /// </summary>
        public StartWorld Returning(string saveJson = "{\"IsTutorialCleared\":true,\"IsOpeningRead\":true}")
        {
            Write("clientconfig.json", "{\"LanguageCode\":\"English\",\"IsGdprAgreed\":true}");
            if (saveJson != null)
            {
                Write("syncresult.json", saveJson);
            }
            return this;
        }

        public void Write(string path, string text)
        {
            var full = Path.Combine(PersistentPath, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, text);
        }

        public string Read(string path)
        {
            var full = Path.Combine(PersistentPath, path);
            return File.Exists(full) ? File.ReadAllText(full) : null;
        }

        /// <summary>
        /// Starts (or restarts) the program as the host does, and runs it until the first page
        /// or dialog is up.
        /// </summary>
        public StartWorld Boot()
        {
            // The bundles go first (Engine.Reset closes them too).
            AssetBundle.UnloadAllAssetBundles(true);
            Engine.Reset();
            // Each boot stands for a new process: the store connection the game keeps for the
            // process's life starts empty.
            foreach (var field in typeof(IAPManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            {
                field.SetValue(null, null);
            }
            Scene = HostScene.Load();
            Assert.True(Until(() => Scene.GroupNavigator?.CurrentPage != null || Dialogs().Any()), "nothing was shown");
            return this;
        }

        /// <summary>
        /// Runs frames until the condition holds: at least 600 frames and 10 seconds, so that work
        /// waiting on this machine's clock (or on another thread) gets its time too.
        /// </summary>
        public static bool Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            for (var frames = 0; frames < 600 || watch.Elapsed < TimeSpan.FromSeconds(10); frames++)
            {
                if (Engine.RunUntil(condition, 1))
                {
                    return true;
                }
                if (frames >= 60)
                {
                    Thread.Sleep(1);
                }
            }
            return condition();
        }

        public DialogBase[] Dialogs()
        {
            return Scene.UpperPanel.GetComponentsInChildren<DialogBase>().ToArray();
        }

        public T WaitForPage<T>()
            where T : Component
        {
            Assert.True(Until(() => Scene.GroupNavigator?.CurrentPage is T), "no " + typeof(T).Name + " page");
            var page = (T)(Component)Scene.GroupNavigator.CurrentPage;
            // The page starts (and binds its buttons) in the frames after it is shown.
            Engine.Frames(2);
            return page;
        }

        /// <summary>
        /// The page of type T once the navigation has shown it, whether it is still shown or was
        /// left again (a reusable page is kept, hidden).
        /// </summary>
        public T WaitForVisit<T>()
            where T : Component
        {
            Assert.True(Until(() => Object.FindObjectsOfType<T>(true).Any()), "no " + typeof(T).Name + " page was shown");
            return Object.FindObjectsOfType<T>(true).First();
        }

        /// <summary>
        /// The topmost open dialog, which must be a T.
        /// </summary>
        public T WaitForDialog<T>()
            where T : DialogBase
        {
            Assert.True(Until(() => Dialogs().LastOrDefault() is T), "no " + typeof(T).Name + " on top: " + string.Join(",", Dialogs().Select(x => x.GetType().FullName)));
            Engine.Frame();
            return (T)Dialogs().Last();
        }

        public void WaitUntilNoDialog()
        {
            Assert.True(Until(() => !Dialogs().Any()), "a dialog stayed open");
        }

        /// <summary>
        /// Taps as the player does (the host's "tap": a name, a Parent/Child path or NAME#N).
        /// </summary>
        public void Tap(string name)
        {
            Assert.True(HostScreen.Tap(Scene, name), "nothing to tap: " + name);
        }

        /// <summary>
        /// Taps the object of that name inside the dialog (a name other dialogs share too) once the
        /// screen has settled, and lets it settle again.
        /// </summary>
        public void TapIn(Component dialog, string name)
        {
            Settle();
            var target = dialog.GetComponentsInChildren<Transform>().FirstOrDefault(x => x.name == name);
            Assert.True(target != null && HostScreen.Tap(target), "nothing to tap: " + name);
            Settle();
        }

        /// <summary>
        /// Closes the dialog T once it is on top.
        /// </summary>
        public void Close<T>()
            where T : DialogBase
        {
            TapIn(WaitForDialog<T>(), "_closeButton");
        }

        /// <summary>
        /// Runs frames until the screen stays the same for half a second.
        /// </summary>
        public void Settle()
        {
            string last = null;
            var stable = 0;
            Engine.RunUntil(() =>
            {
                var now = Engine.Dump();
                stable = now == last ? stable + 1 : 0;
                last = now;
                return stable >= 30;
            }, 1200);
        }

        /// <summary>
        /// Home, once the dialogs it opens on arrival (gifts and the like) are closed.
        /// </summary>
        public HomePage WaitForHome()
        {
            var home = WaitForPage<HomePage>();
            for (Settle(); Dialogs().Any();)
            {
                TapIn(Dialogs().Last(), "_closeButton");
            }
            return home;
        }

        /// <summary>
        /// From the title's start button to home.
        /// </summary>
        public HomePage Home()
        {
            WaitForPage<StartupTitlePage>();
            Tap("_startButton");
            return WaitForHome();
        }

        /// <summary>
        /// Taps the row of the topmost dialog whose model carries that label.
        /// </summary>
        public void TapRow(string label)
        {
            var row = Dialogs().Last().GetComponentsInChildren<CommonView>()
                .FirstOrDefault(x => x.DataContext != null && Equals(x.DataContext.GetType().GetProperty("Label")?.GetValue(x.DataContext), label));
            Assert.True(row != null, "no row " + label);
            Assert.True(HostScreen.Tap(row.transform), "the row " + label + " takes no tap");
        }

        /// <summary>
        /// The message of the topmost common dialog.
        /// </summary>
        public string Message()
        {
            var dialog = WaitForDialog<TaskNavigation.Navigatables.Dialogs.CommonDialog>();
            return dialog.GetComponentsInChildren<Text>().First(x => x.name == "_messageText").text;
        }

        public void Dispose()
        {
            AssetBundle.UnloadAllAssetBundles(true);
            Engine.Reset();
            Environment.SetEnvironmentVariable("DOTRIKE_PERSISTENT", _previousPersistent);
            Environment.SetEnvironmentVariable("DOTRIKE_ASSETS", _previousAssets);
            CultureInfo.CurrentCulture = _previousCulture;
            CultureInfo.CurrentUICulture = _previousUICulture;
            if (Directory.Exists(PersistentPath))
            {
                Directory.Delete(PersistentPath, true);
            }
        }
    }
}
