// Stand-in for Google Play Games (GooglePlayGames, .BasicApi, .BasicApi.SavedGame, .BasicApi.Video). Sign-in succeeds
// locally (the user of this machine); leaderboard and achievement reports go to the local platform;
// saved games are files in the folder SavedGames under persistentDataPath (the data in <name>, its description,
// played time and save time in <name>.meta.json); video capture is not available here. Callbacks come in the next
// frame, as the plug-in calls back on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.BasicApi.Video;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform s_Instance;
        private static PlayGamesClientConfiguration s_Configuration = PlayGamesClientConfiguration.DefaultConfiguration;
        private readonly Local m_Local = new Local();
        private readonly LocalSavedGameClient m_SavedGame;
        private readonly LocalVideoClient m_Video = new LocalVideoClient();

        static PlayGamesPlatform()
        {
            // Clears the shared instance and configuration whenever the engine resets, a hook that
            // exists only in this stub, not in the plug-in.
            Engine.Resetting += () =>
            {
                s_Instance = null;
                s_Configuration = PlayGamesClientConfiguration.DefaultConfiguration;
            };
        }

        private PlayGamesPlatform()
        {
            m_SavedGame = new LocalSavedGameClient(this);
        }

        /// <summary>
        /// Only stored here and read by nothing, whereas the plug-in turns its own debug logging on
        /// or off with it.
        /// </summary>
        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance => s_Instance ?? (s_Instance = new PlayGamesPlatform());

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            s_Configuration = configuration;
            s_Instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        /// <summary>Null unless the configuration enabled saved games.</summary>
        public ISavedGameClient SavedGame => s_Configuration.EnableSavedGames ? m_SavedGame : null;

        public IVideoClient Video => m_Video;

        public ILocalUser localUser => m_Local.localUser;

        public bool IsAuthenticated() => m_Local.localUser.authenticated;

        public void ReportScore(long score, string board, Action<bool> callback) => m_Local.ReportScore(score, board, callback);

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) =>
            m_Local.ReportProgress(achievementID, progress, callback);

        public void ShowAchievementsUI() => m_Local.ShowAchievementsUI();

        public void ShowLeaderboardUI() => m_Local.ShowLeaderboardUI();
    }

    internal sealed class LocalVideoClient : IVideoClient
    {
        public void IsCaptureAvailable(VideoCaptureMode captureMode, Action<ResponseStatus, bool> callback) =>
            Engine.Later(() => callback(ResponseStatus.Success, false));

        public void ShowCaptureOverlay()
        {
        }
    }

    internal sealed class LocalSavedGameClient : ISavedGameClient
    {
        private static readonly Regex s_ValidName = new Regex("^[a-zA-Z0-9\\-._~]{1,100}$");
        private readonly PlayGamesPlatform m_Platform;

        public LocalSavedGameClient(PlayGamesPlatform platform)
        {
            m_Platform = platform;
        }

        private static string Folder
        {
            get
            {
                var dir = Path.Combine(Application.persistentDataPath, "SavedGames");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        private sealed class MetaFile
        {
            public string Description { get; set; }
            public long PlayedTimeTicks { get; set; }
            public DateTime LastModified { get; set; }
        }

        private static LocalMetadata ReadMetadata(string filename, bool open)
        {
            var metaPath = Path.Combine(Folder, filename + ".meta.json");
            var meta = File.Exists(metaPath) ? JsonSerializer.Deserialize<MetaFile>(File.ReadAllText(metaPath)) : new MetaFile();
            return new LocalMetadata(filename, open, meta.Description ?? "", TimeSpan.FromTicks(meta.PlayedTimeTicks), meta.LastModified);
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            if (!m_Platform.IsAuthenticated())
            {
                Engine.Later(() => completedCallback(SavedGameRequestStatus.AuthenticationError, null));
                return;
            }
            if (filename == null || !s_ValidName.IsMatch(filename))
            {
                Engine.Later(() => completedCallback(SavedGameRequestStatus.BadInputError, null));
                return;
            }
            var meta = ReadMetadata(filename, true);
            Engine.Later(() => completedCallback(SavedGameRequestStatus.Success, meta));
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!(metadata is LocalMetadata m) || !m.IsOpen || updatedBinaryData == null)
            {
                Engine.Later(() => callback(SavedGameRequestStatus.BadInputError, null));
                return;
            }
            var file = new MetaFile
            {
                Description = updateForMetadata.IsDescriptionUpdated ? updateForMetadata.UpdatedDescription : m.Description,
                PlayedTimeTicks = (updateForMetadata.IsPlayedTimeUpdated ? updateForMetadata.UpdatedPlayedTime.Value : m.TotalTimePlayed).Ticks,
                LastModified = DateTime.Now,
            };
            File.WriteAllBytes(Path.Combine(Folder, m.Filename), updatedBinaryData);
            File.WriteAllText(Path.Combine(Folder, m.Filename + ".meta.json"), JsonSerializer.Serialize(file));
            var saved = ReadMetadata(m.Filename, false);
            Engine.Later(() => callback(SavedGameRequestStatus.Success, saved));
        }

        /// <summary>The saved data; a game never saved reads as empty.</summary>
        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (!(metadata is LocalMetadata m) || !m.IsOpen)
            {
                Engine.Later(() => completedCallback(SavedGameRequestStatus.BadInputError, null));
                return;
            }
            var path = Path.Combine(Folder, m.Filename);
            var data = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
            Engine.Later(() => completedCallback(SavedGameRequestStatus.Success, data));
        }

        public void Delete(ISavedGameMetadata metadata)
        {
            if (!(metadata is LocalMetadata m))
            {
                return;
            }
            File.Delete(Path.Combine(Folder, m.Filename));
            File.Delete(Path.Combine(Folder, m.Filename + ".meta.json"));
        }
    }

    internal sealed class LocalMetadata : ISavedGameMetadata
    {
        public LocalMetadata(string filename, bool isOpen, string description, TimeSpan played, DateTime lastModified)
        {
            Filename = filename;
            IsOpen = isOpen;
            Description = description;
            TotalTimePlayed = played;
            LastModifiedTimestamp = lastModified;
        }

        public bool IsOpen { get; }

        public string Filename { get; }

        public string Description { get; }

        public TimeSpan TotalTimePlayed { get; }

        public DateTime LastModifiedTimestamp { get; }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork,
    }

    public enum ResponseStatus
    {
        Success = 1,
    }

    public enum VideoCaptureMode
    {
        File = 0,
    }

    public static class CommonTypesUtil
    {
        public static bool StatusIsSuccess(ResponseStatus status) => (int)status > 0;
    }

    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        private PlayGamesClientConfiguration(Builder builder)
        {
            EnableSavedGames = builder.HasEnableSaveGames();
        }

        public bool EnableSavedGames { get; }

        public class Builder
        {
            private bool m_EnableSaveGames;

            public Builder EnableSavedGames()
            {
                m_EnableSaveGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration(this);

            internal bool HasEnableSaveGames() => m_EnableSaveGames;
        }
    }
}

namespace GooglePlayGames.BasicApi.Video
{
    public interface IVideoClient
    {
        void IsCaptureAvailable(VideoCaptureMode captureMode, Action<ResponseStatus, bool> callback);

        void ShowCaptureOverlay();
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        TimeoutError = -1,
        AuthenticationError = -3,
        BadInputError = -4,
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime,
    }

    public interface ISavedGameMetadata
    {
        string Description { get; }

        TimeSpan TotalTimePlayed { get; }

        DateTime LastModifiedTimestamp { get; }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);

        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void Delete(ISavedGameMetadata metadata);
    }

    public struct SavedGameMetadataUpdate
    {
        private readonly bool m_DescriptionUpdated;
        private readonly string m_NewDescription;
        private readonly TimeSpan? m_NewPlayedTime;

        private SavedGameMetadataUpdate(Builder builder)
        {
            m_DescriptionUpdated = builder.m_DescriptionUpdated;
            m_NewDescription = builder.m_NewDescription;
            m_NewPlayedTime = builder.m_NewPlayedTime;
        }

        public bool IsDescriptionUpdated => m_DescriptionUpdated;

        public string UpdatedDescription => m_NewDescription;

        public bool IsPlayedTimeUpdated => m_NewPlayedTime.HasValue;

        public TimeSpan? UpdatedPlayedTime => m_NewPlayedTime;

        public struct Builder
        {
            internal bool m_DescriptionUpdated;
            internal string m_NewDescription;
            internal TimeSpan? m_NewPlayedTime;

            public Builder WithUpdatedDescription(string description)
            {
                m_NewDescription = description;
                m_DescriptionUpdated = true;
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                m_NewPlayedTime = newPlayedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build() => new SavedGameMetadataUpdate(this);
        }
    }
}
