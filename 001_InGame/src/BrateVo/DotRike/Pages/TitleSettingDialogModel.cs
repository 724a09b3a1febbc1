/*
 * Serves as the view model for the title settings dialog: it holds the option, backup and dungeon
 * models and exposes the flags and operations the dialog needs. Backup work is delegated to the
 * backup model, and Deserialize turns any exception into null so callers treat unreadable cloud
 * data like missing data. IsTutorialCleared and TotalDungeonPlayTime are read live from the held
 * models on each access, while IsDungeonSuspended and IsCloudMenu are fixed at construction.
 */
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.ResourceModel;
using WelneLio.ComponentModel;

namespace BrateVo.DotRike.Pages
{
    public class TitleSettingDialogModel : DisposeOnDetachingBindableBase
    {
        private OptionModel _optionModel = null;
        private BackupModel _backupModel = null;
        private DungeonModel _dungeonModel = null;

        public GameModel GameModel { get; private set; }
        public bool IsDungeonSuspended { get; private set; }
        public bool IsTutorialCleared => _dungeonModel.IsTutorialCleared;
        public bool IsCloudMenu { get; private set; }
    /// <summary>
    /// Converts stored seconds to a TimeSpan; for example, 5400 seconds reads as 1 h 30 min. The
    /// result is compared against the cloud backup's play time.
    /// </summary>
    public System.TimeSpan TotalDungeonPlayTime => System.TimeSpan.FromSeconds(_backupModel.TotalDungeonPlayTimeSeconds);
        public TitleSettingDialogModel(GameModel game, OptionModel optionModel, DungeonModel dungeonModel, BackupModel backupModel, bool isDungeonSuspended, bool isCloudMenu)
        {
            GameModel = game;
            _optionModel = optionModel;
            _backupModel = backupModel;
            _dungeonModel = dungeonModel;
            IsDungeonSuspended = isDungeonSuspended;
            IsCloudMenu = isCloudMenu;
        }

        public Backup GetBackupData() => _backupModel.GetBackup();
        public byte[] Serialize(Backup backup) => _backupModel.Serialize(backup);
        public Backup Deserialize(byte[] data)
        {
            try
            {
                return _backupModel.Deserialize(data);
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        public void ResetFromBackup(Backup backup) => _backupModel.ResetFromBackup(backup);

        /// <summary>
        /// Delegates to the option model; the dialog calls this on close and on pause or quit.
        /// </summary>
        public void SaveClientConfig() => _optionModel.SaveClientConfig();
    }
}
