/*
 * Checks the asset-bundle loading path. Each test writes plain text files into a temporary folder
 * laid out as bundle directories, and DOTRIKE_ASSETS points at that folder. The test then
 * initializes AssetBundleAssetLoader with a bundle name and reads the files back, either through
 * the loader or through a chain of resource providers. The constructor sets the variable before
 * any test body runs. Dispose unloads all bundles, restores the previous value and deletes the
 * folder, so no test sees another test's files.
 */
using System;
using System.IO;
using System.Linq;
using BrateVo.DotRike;
using UnityEngine;
using WelneLio.Resource;
using Xunit;

namespace DotRike.Tests.WelneLioTests
{
    public class ResourceTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per test instance keeps repeated or parallel runs from sharing one folder.
        /// </summary>
        private readonly string _assets = Path.Combine(Path.GetTempPath(), "welnelio-assets-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read at construction so that Dispose can put it back; if the variable was unset this is
        /// null, and restoring null removes the variable again.
        /// </summary>
        private readonly string _previous = Environment.GetEnvironmentVariable("DOTRIKE_ASSETS");

        public ResourceTests()
        {
            Environment.SetEnvironmentVariable("DOTRIKE_ASSETS", _assets);
        }

        public void Dispose()
        {
            // The loader keeps its bundles for the process; unloaded ones are no longer served.
            AssetBundle.UnloadAllAssetBundles(true);
            Environment.SetEnvironmentVariable("DOTRIKE_ASSETS", _previous);
            if (Directory.Exists(_assets)) Directory.Delete(_assets, true);
        }

        private void WriteAsset(string bundle, string path, string text)
        {
            // The bundle name becomes a directory under StreamingAssets/AssetBundles/Standalone,
            // for example welneliotest/WelneLioTest/Master/TestItems.json.
            var file = Path.Combine(_assets, "StreamingAssets", "AssetBundles", "Standalone", bundle, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        [Fact]
        public void RawDataComesFromTheLanguageFolderFirstThenTheBase()
        {
            Engine.Reset();
            WriteAsset("welneliotest", "WelneLioTest/Master/TestItems.json", "[base items]");
            WriteAsset("welneliotest", "WelneLioTest/Master/TestTerms.json", "[base terms]");
            WriteAsset("welneliotest", "WelneLioTest/Master/english/TestTerms.json", "[english terms]");

            // The test expects initialization to have finished by the time the call returns, so
            // the task is checked without waiting.
            var init = AssetBundleAssetLoader.InitializeAsync("welneliotest");
            Assert.True(init.IsCompletedSuccessfully);

            // As the localization manager builds it: the language folder, then the base path.
            var group = new ResourceProviderGroup();
            group.Children.Add(new AssetBundleResourceProvider { RootPath = "WelneLioTest/Master/english" });
            group.Children.Add(new AssetBundleResourceProvider { RootPath = "WelneLioTest/Master" });
            // TestTerms exists in both folders and the english copy wins. TestItems exists only in
            // the base folder, so it falls through to the second child. Names are given without
            // the .json extension.
            var raw = new RawDataResourceProvider(group);

            Assert.Equal("[english terms]", raw.LoadAsync<string>("TestTerms").Result);
            Assert.Equal("[base items]", raw.LoadAsync<string>("TestItems").Result);
            Assert.Equal("[base items]", System.Text.Encoding.UTF8.GetString(raw.LoadAsync<byte[]>("TestItems").Result));
            // A name that no child can find gives a null task, not a faulted one.
            Assert.Null(raw.LoadAsync<string>("TestMissing"));
        }

        [Fact]
        public void TheLoaderFindsAssetsByTheirPathWithoutExtensionInAnyCase()
        {
            Engine.Reset();
            WriteAsset("welneliotest2", "WelneLioTest/UI/TestWhite.png", "not an image");

            AssetBundleAssetLoader.InitializeAsync("welneliotest2").Wait();

            // Case and the .png extension are ignored, and a trailing part of the path such as
            // ui/TestWhite also matches.
            Assert.True(AssetBundleAssetLoader.IsContains("WelneLioTest/UI/testWHITE"));
            Assert.True(AssetBundleAssetLoader.IsContains("ui/TestWhite"));
            Assert.False(AssetBundleAssetLoader.IsContains("WelneLioTest/UI/TestBlack"));
            // The file is not an image, yet it still loads as a TextAsset.
            Assert.NotNull(AssetBundleAssetLoader.Load<TextAsset>("WelneLioTest/UI/TestWhite"));
            Assert.Empty(AssetBundleAssetLoader.LoadAll<TextAsset>("WelneLioTest/UI/TestBlack"));
        }

        [Fact]
        public void AMissingBundleFailsTheInitialization()
        {
            Engine.Reset();

            var init = AssetBundleAssetLoader.InitializeAsync("nosuchbundle");

            Assert.True(init.IsFaulted);
            // The failure is carried by the returned task and not thrown from the call, so the
            // FileNotFoundException sits inside the task's AggregateException.
            Assert.IsType<FileNotFoundException>(init.Exception.InnerException);
        }
    }
}
