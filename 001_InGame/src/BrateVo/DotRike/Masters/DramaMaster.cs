using System.Collections.Generic;
using System.Linq;
using GeneratedCommon.Serialization;

namespace BrateVo.DotRike
{
    /// <summary>
    /// A drama: its title and its librettos (one per character, or one for any character).
    /// </summary>
    public class DramaMaster
    {
        public int Id { get; private set; }

        /// <summary>
        /// The DramaCategory the drama belongs to.
        /// </summary>
        public int Category { get; private set; }

        public string Title { get; private set; }

        public IEnumerable<DramaLibretto> Librettos { get; private set; }
    }

    /// <summary>
    /// The dramas of one category.
    /// </summary>
    public class DramaLibrary
    {
        public IEnumerable<DramaMaster> Dramas { get; private set; }

        public DramaLibrary(IEnumerable<DramaMaster> dramas)
        {
            Dramas = dramas.ToArray();
        }
    }

    public partial class MasterRepository
    {
        class DramaData
        {
            public DramaMaster[] Dramas { get; set; }
        }

        public IEnumerable<DramaMaster> Dramas { get; private set; } = new DramaMaster[0];

        public DramaLibrary GetDrama(int category)
        {
            return new DramaLibrary(Dramas.Where(x => x.Category == category));
        }

        partial void ReadDramas(string json, ISerializerFactory serializer)
        {
            if (json != null)
            {
                Dramas = serializer.DeserializeFromString<DramaData>(json).Dramas ?? new DramaMaster[0];
            }
        }
    }
}
