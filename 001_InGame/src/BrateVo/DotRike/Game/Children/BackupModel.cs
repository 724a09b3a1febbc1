/*
 * Makes cloud backups of the save data. GetBackup copies the live data by serializing it and
 * reading it back as a new object, then stamps the copy with the current UTC time. Serialize and
 * Deserialize turn a backup into UTF-8 bytes and back, and ResetFromBackup passes the restored
 * data to the game to replace its own.
 */
using System;
using System.Text;

namespace BrateVo.DotRike.Game.Children
{
    /// <summary>
    /// A copy of the save for the cloud.
    /// </summary>
    public class Backup
    {
        public DateTimeOffset? SavedDate { get; set; }

        public SyncResult SyncResult { get; set; }
    }

    public class BackupModel
    {
        readonly GameModel _game;

        internal BackupModel(GameModel game)
        {
            _game = game;
        }

        public int TotalDungeonPlayTimeSeconds => _game.Data.TotalDungeonPlayTimeSeconds;

        public Backup GetBackup()
        {
            // Because the data is read back as a new object, later changes to the game data do not
            // reach the backup.
            var copy = _game.Serializer.DeserializeFromString<SyncResult>(_game.Serializer.SerializeToString(_game.Data));
            return new Backup { SavedDate = DateTimeOffset.UtcNow, SyncResult = copy };
        }

        public byte[] Serialize(Backup backup)
        {
            return Encoding.UTF8.GetBytes(_game.Serializer.SerializeToString(backup));
        }

        /// <summary>
        /// Throws when the bytes are not a backup.
        /// </summary>
        public Backup Deserialize(byte[] data)
        {
            var backup = _game.Serializer.DeserializeFromString<Backup>(Encoding.UTF8.GetString(data));
            // Input that deserializes to null, or that has no save data, is rejected here, so
            // ResetFromBackup is not handed a null SyncResult.
            if (backup == null || backup.SyncResult == null)
            {
                throw new FormatException("The data is not a backup.");
            }
            return backup;
        }

        public void ResetFromBackup(Backup backup)
        {
            _game.Replace(backup.SyncResult);
        }
    }
}
