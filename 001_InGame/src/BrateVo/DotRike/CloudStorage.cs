/*
 * Stores one save file in Google Play Games saved games on Android. Each operation first runs
 * SocialController.AuthAsync, then opens the file named by CloudFileName with automatic conflict
 * resolution, and continues from the open callback. Write commits new bytes, Read fetches them
 * with the metadata, and Delete removes the file. Callbacks complete TaskCompletionSources so the
 * results arrive as tasks, and SDK statuses become CloudStorageRequestStatus values that carry an
 * error message. CloudStorage forwards every call to an AndroidCloudStorage that it creates.
 */
using System;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace BrateVo.DotRike
{
    //
    // https://developers.google.com/games/services/unity/core-guide#saved_games
    //
    public class AndroidCloudStorage : ICloudStorage
    {
        private const String CloudFileName = "dotrike_savedata";

        private SocialController _socialController;

        public AndroidCloudStorage(SocialController socialController)
        {
            _socialController = socialController;
            // Saved games must be enabled in the configuration before the platform is initialized
            // and activated; Activate makes Play Games the active Social platform.
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                                                    .EnableSavedGames()
                                                    .Build();
            // Play Games debug logging is switched on unconditionally.
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();

        }

        private void Open(string filename, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            // Reads from the cache or the network; when versions conflict, the one with the
            // longest playtime is kept.
            PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(
                filename,
                GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork,
                ConflictResolutionStrategy.UseLongestPlaytime,
                callback);
        }

        private void CommitUpdate(ISavedGameMetadata game,
                                  byte[] savedData,
                                  Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameMetadataUpdate.Builder builder = default(SavedGameMetadataUpdate.Builder);
            // Each commit adds one minute to the stored playtime (for example, 10 minutes becomes
            // 11), so a new commit records more playtime than the version it was opened from.
            builder.WithUpdatedPlayedTime(game.TotalTimePlayed + TimeSpan.FromMinutes(1));
            // The description holds the local time of the save.
            builder.WithUpdatedDescription("Saved at: " + DateTime.Now);
            SavedGameMetadataUpdate updatedMetadata = builder.Build();
            PlayGamesPlatform.Instance.SavedGame.CommitUpdate(game, updatedMetadata, savedData, callback);
        }

        private static CloudStorageRequestStatus ToCloudStorageRequestStatus(SavedGameRequestStatus status)
        {
            String errorMessage = null;
            switch (status)
            {
                // Success maps to a null error message; every other status, listed or not, gets
                // one.
                case SavedGameRequestStatus.Success:
                    errorMessage = null;
                    break;
                case SavedGameRequestStatus.AuthenticationError:
                    errorMessage = "A error related to authentication. This is probably due to the user being signed out before the request could be issued.";
                    break;
                case SavedGameRequestStatus.BadInputError:
                    errorMessage = "The request failed because it was given bad input (e.g. a filename with 200 characters).";
                    break;
                case SavedGameRequestStatus.TimeoutError:
                    errorMessage = "The request failed due to a timeout.";
                    break;
                default:
                    errorMessage = "An unexpected internal error. Check the log for error messages.";
                    break;
            }
            return new CloudStorageRequestStatus(errorMessage);
        }

        public Task<CloudStorageRequestStatus> Write(byte[] data)
        {
            return _socialController.AuthAsync().OnSuccessWithTask(() =>
            {
                var tcs = new TaskCompletionSource<CloudStorageRequestStatus>();
                // Both callbacks use TrySetResult, so whichever one ends the flow sets the task,
                // and it is set only once.
                Action<SavedGameRequestStatus, ISavedGameMetadata> writeCallback = (status, game) =>
                {
                    ConditionalDebug.Log("Write writeCallback: " + status);
                    tcs.TrySetResult(ToCloudStorageRequestStatus(status));
                };
                Action<SavedGameRequestStatus, ISavedGameMetadata> openCallback = (status, game) =>
                {
                    ConditionalDebug.Log("Write openCallback: " + status);
                    if (status == SavedGameRequestStatus.Success)
                    {
                        // A successful open continues into the commit; any other status ends the
                        // task with that status.
                        CommitUpdate(game, data, writeCallback);
                    }
                    else
                    {
                        tcs.TrySetResult(ToCloudStorageRequestStatus(status));
                    }
                };
                ConditionalDebug.Log("Write Open");
                Open(CloudFileName, openCallback);
                return tcs.Task;
            });
        }

        public Task<CloudStorageReadResult> Read()
        {
            return _socialController.AuthAsync().OnSuccessWithTask(() =>
            {
                var tcs = new TaskCompletionSource<CloudStorageReadResult>();
                // For convenience, we need the metadata as well when the status is SavedGameRequestStatus.Success.
                ISavedGameMetadata meta = null;
                // The metadata captured by the open callback supplies the description and
                // timestamp of the result.
                Action<SavedGameRequestStatus, byte[]> readBinaryCallback = (SavedGameRequestStatus status, byte[] data) =>
                {
                    ConditionalDebug.Log("Read readBinaryCallback: " + status);
                    tcs.TrySetResult(new CloudStorageReadResult(ToCloudStorageRequestStatus(status), meta.Description, meta.LastModifiedTimestamp, data));
                };
                Action<SavedGameRequestStatus, ISavedGameMetadata> openCallback = (status, game) =>
                {
                    ConditionalDebug.Log("Read openCallback: " + status);
                    // Stored before the status check so the read callback can reach it.
                    meta = game;
                    if (status == SavedGameRequestStatus.Success)
                    {
                        PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, readBinaryCallback);
                    }
                    else
                    {
                        // A failed open returns a result that carries only the status and no data.
                        tcs.TrySetResult(new CloudStorageReadResult(ToCloudStorageRequestStatus(status)));
                    }
                };
                ConditionalDebug.Log("Read Open");
                Open(CloudFileName, openCallback);
                return tcs.Task;
            });
        }

        public Task<CloudStorageRequestStatus> Delete()
        {
            return _socialController.AuthAsync().OnSuccessWithTask(() =>
            {
                var tcs = new TaskCompletionSource<CloudStorageRequestStatus>();
                Action<SavedGameRequestStatus, ISavedGameMetadata> openCallback = (status, game) =>
                {
                    ConditionalDebug.Log("Delete openCallback: " + status);
                    if (status == SavedGameRequestStatus.Success)
                    {
                        // Delete takes no callback, so the task completes with the open status
                        // right after the call is issued.
                        PlayGamesPlatform.Instance.SavedGame.Delete(game);
                    }
                    tcs.TrySetResult(ToCloudStorageRequestStatus(status));
                };
                ConditionalDebug.Log("Delete Open");
                Open(CloudFileName, openCallback);
                return tcs.Task;
            });
        }
    }

    public class CloudStorage : ICloudStorage
    {
        public CloudStorage(SocialController socialController)
        {
            // Every call is forwarded to this instance.
            _cloudStorage = new AndroidCloudStorage(socialController);
        }

        public Task<CloudStorageRequestStatus> Delete()
        {
            return _cloudStorage.Delete();
        }

        public Task<CloudStorageReadResult> Read()
        {
            return _cloudStorage.Read();
        }

        public Task<CloudStorageRequestStatus> Write(byte[] data)
        {
            return _cloudStorage.Write(data);
        }

        private ICloudStorage _cloudStorage;
    }
}
