using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;
using GeneratedCommon.Serialization.Json;
using UnityEngine;
using WelneLio.Resource;
using WelneLio.Storage;

namespace DotRike.Tests.GameTests
{
    /// <summary>
    /// A fresh engine, the repository's shipped data and an empty persistent folder, as the game
    /// starts with them.
    /// </summary>
    public sealed class GameTestWorld : IDisposable
    {
        private readonly string _previousAssets = Environment.GetEnvironmentVariable("DOTRIKE_ASSETS");

        public string PersistentPath { get; } = Path.Combine(Path.GetTempPath(), "dotrike-game-" + Guid.NewGuid().ToString("N"));

        public GameTestWorld(string assetsPath = null)
        {
            Environment.SetEnvironmentVariable("DOTRIKE_ASSETS", assetsPath ?? ShippedAssetsPath());
            Engine.Reset();
            AssetBundle.UnloadAllAssetBundles(true);
            Directory.CreateDirectory(PersistentPath);
        }

        /// <summary>
        /// The providers LocalizationManager builds: the language folder first, then the base folder.
        /// </summary>
        public static RawDataResourceProvider MasterProvider(string language = "english")
        {
            AssetBundleAssetLoader.InitializeAsync("dotrike").GetAwaiter().GetResult();
            var group = new ResourceProviderGroup();
            group.Children.Add(new AssetBundleResourceProvider { RootPath = "Json/" + MasterSelection.Default + "/" + language });
            group.Children.Add(new AssetBundleResourceProvider { RootPath = "Json/" + MasterSelection.Default });
            return new RawDataResourceProvider(group);
        }

        /// <summary>
        /// A game on this world's persistent folder with the shipped masters and its save loaded.
        /// </summary>
        public GameModel StartGame()
        {
            var game = new GameModel(new LocalFolderStorage(PersistentPath));
            game.LoadMastersAsync(MasterProvider(), JsonSerializerFactory.Instance, CancellationToken.None).GetAwaiter().GetResult();
            game.LoadSyncResult();
            return game;
        }

        public void Dispose()
        {
            AssetBundle.UnloadAllAssetBundles(true);
            Environment.SetEnvironmentVariable("DOTRIKE_ASSETS", _previousAssets);
            if (Directory.Exists(PersistentPath)) Directory.Delete(PersistentPath, true);
        }

        internal static string ShippedAssetsPath([CallerFilePath] string sourceFile = null)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(sourceFile), "..", "..", "..", "001_InGame", "src", "Assets"));
        }
    }
}
