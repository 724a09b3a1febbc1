using GeneratedCommon.Serialization;
using WelneLio.Storage;

namespace BrateVo.DotRike.Game
{
    /// <summary>
    /// The suspended run. A record of another version, or one that does not hold a whole run, is
    /// read as it is: InterruptionManager.Validate tells those apart, so the title can rescue the
    /// items of an older version or discard a broken run.
    /// </summary>
    public partial class DungeonInterruptionStorage : JsonFileStorage<DungeonInterruptionData>
    {
        public const int DataVersion = 18;

        readonly ISerializerFactory _serializer;

        public DungeonInterruptionStorage(IStorage folder, ISerializerFactory serializer)
            : base(folder, "interruption.json", serializer)
        {
            _serializer = serializer;
        }
    }

    public class DungeonReplayInterruptionStorage : JsonFileStorage<DungeonReplayInterruptionData>
    {
        public DungeonReplayInterruptionStorage(IStorage folder, ISerializerFactory serializer)
            : base(folder, "replay_interruption.json", serializer)
        {
        }
    }

    public class DungeonResultStorage : JsonFileStorage<DungeonResultData>
    {
        public DungeonResultStorage(IStorage folder, ISerializerFactory serializer)
            : base(folder, "result.json", serializer)
        {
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
