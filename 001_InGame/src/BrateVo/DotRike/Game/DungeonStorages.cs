using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GeneratedCommon.Serialization;
using WelneLio.Storage;

namespace BrateVo.DotRike.Game
{
    /// <summary>
    /// The suspended run. A record of another version, or one that does not hold a whole run, is
    /// read as it is: InterruptionManager.Validate tells those apart, so the title can rescue the
    /// items of an older version or discard a broken run.
    /// </summary>
    public partial class DungeonInterruptionStorage
    {
        public const int DataVersion = 18;

        readonly JsonFileStorage<DungeonInterruptionData> _file;
        readonly ISerializerFactory _serializer;

        public DungeonInterruptionStorage(IStorage folder, ISerializerFactory serializer)
        {
            _file = new JsonFileStorage<DungeonInterruptionData>(folder, "interruption.json", serializer);
            _serializer = serializer;
        }

        public void Save(DungeonInterruptionData data)
        {
            _file.Save(data);
        }

        public DungeonInterruptionData Read()
        {
            return Deserialize(_file.ReadText());
        }

        public bool Exists()
        {
            return _file.Exists();
        }

        public void Delete()
        {
            _file.Delete();
        }

        /// <summary>
        /// Reads a suspended run from its JSON; throws when the JSON holds no run at all.
        /// </summary>
        public DungeonInterruptionData Deserialize(string json)
        {
            var data = _file.Deserialize(json);
            if (data == null)
            {
                throw new InvalidDataException("The suspended run is empty.");
            }
            return data;
        }

        internal static void Validate(DungeonInterruptionData data)
        {
            if (data == null)
            {
                throw new InvalidDataException("The suspended run is empty.");
            }
            if (data.Version != DataVersion)
            {
                throw new InvalidDataException(string.Format("The suspended run has version {0}, not {1}.", data.Version, DataVersion));
            }
            if (data.PlayerInterruptionData == null || data.GameLogicRandomState == null || data.FloorNumber < 1)
            {
                throw new InvalidDataException("The suspended run is not whole.");
            }
        }
    }

    public class DungeonReplayInterruptionStorage
    {
        readonly JsonFileStorage<DungeonReplayInterruptionData> _file;

        public DungeonReplayInterruptionStorage(IStorage folder, ISerializerFactory serializer)
        {
            _file = new JsonFileStorage<DungeonReplayInterruptionData>(folder, "replay_interruption.json", serializer);
        }

        public void Save(DungeonReplayInterruptionData data)
        {
            _file.Save(data);
        }

        public DungeonReplayInterruptionData Read()
        {
            return _file.Read();
        }

        public void Delete()
        {
            _file.Delete();
        }
    }

    public class DungeonResultStorage
    {
        readonly JsonFileStorage<DungeonResultData> _file;

        public DungeonResultStorage(IStorage folder, ISerializerFactory serializer)
        {
            _file = new JsonFileStorage<DungeonResultData>(folder, "result.json", serializer);
        }

        public void Save(DungeonResultData data)
        {
            _file.Save(data);
        }

        public DungeonResultData Read()
        {
            return _file.Read();
        }

        public bool Exists()
        {
            return _file.Exists();
        }

        public void Delete()
        {
            _file.Delete();
        }
    }

    /// <summary>
    /// The replays of finished runs, one file per run.
    /// </summary>
    public class DungeonReplayStorage
    {
        readonly IStorage _folder;
        readonly ISerializerFactory _serializer;

        public DungeonReplayStorage(IStorage folder, ISerializerFactory serializer)
        {
            _folder = folder;
            _serializer = serializer;
        }

        public void Save(string prefix, DungeonReplayData data)
        {
            new JsonFileStorage<DungeonReplayData>(_folder, prefix + ".json", _serializer).Save(data);
        }

        public DungeonReplayData Read(string prefix)
        {
            return new JsonFileStorage<DungeonReplayData>(_folder, prefix + ".json", _serializer).Read();
        }

        public bool Exists(string prefix)
        {
            return _folder.Exists(prefix + ".json");
        }

        public void Delete(string prefix)
        {
            _folder.Delete(prefix + ".json");
        }
    }
}
