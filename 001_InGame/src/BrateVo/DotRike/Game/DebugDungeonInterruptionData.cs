using System.IO;
using GeneratedCommon.Serialization.Json;

namespace BrateVo.DotRike.Game
{
    /// <summary>
    /// A suspended run exported for a bug report, with the build and device it came from.
    /// </summary>
    public class DebugDungeonInterruptionData
    {
        public DebugInfo DebugInfo { get; private set; }

        public DungeonInterruptionData DungeonInterruptionData { get; private set; }

        public DebugDungeonInterruptionData(DebugInfo debugInfo, DungeonInterruptionData dungeonInterruptionData)
        {
            DebugInfo = debugInfo;
            DungeonInterruptionData = dungeonInterruptionData;
        }

        public string ToJson()
        {
            return JsonSerializerFactory.Instance.SerializeToString(this);
        }
    }

    public partial class DungeonInterruptionStorage
    {
        /// <summary>
        /// Reads a bug-report export (DebugDungeonInterruptionData.ToJson); throws when it holds
        /// no suspended run.
        /// </summary>
        public DebugDungeonInterruptionData Debug_Deserialize(string json)
        {
            var data = _serializer.DeserializeFromString<DebugDungeonInterruptionData>(json);
            if (data == null || data.DungeonInterruptionData == null)
            {
                throw new InvalidDataException("The text holds no suspended run.");
            }
            return data;
        }
    }
}
