using System;
using System.Collections.Generic;

namespace BrateVo.DotRike
{
    /// <summary>
    /// An entry of the gallery: an enemy (with all its forms), or a group of items or equipment.
    /// </summary>
    [System.Text.Json.Serialization.JsonConverter(typeof(GalleryMaster.JsonConverter))]
    public abstract class GalleryMaster
    {
        public int Id { get; private set; }

        public GalleryMasterType Discriminator { get; private set; }

        public int Order { get; private set; }

        public bool HideIfNotAquired { get; private set; }

        internal class JsonConverter : DiscriminatedJsonConverter<GalleryMaster, GalleryMasterType>
        {
            protected override Type GetConcreteType(GalleryMasterType discriminator)
            {
                switch (discriminator)
                {
                    case GalleryMasterType.Enemy: return typeof(GalleryMasterEnemy);
                    case GalleryMasterType.Item: return typeof(GalleryMasterItem);
                    case GalleryMasterType.Equipment: return typeof(GalleryMasterEquipment);
                }
                return null;
            }
        }
    }

    public class GalleryMasterEnemy : GalleryMaster
    {
        /// <summary>
        /// The enemy that stands for the entry.
        /// </summary>
        public int EnemyMasterId { get; private set; }

        /// <summary>
        /// Every enemy counted for the entry (its forms), the standing one first.
        /// </summary>
        public IEnumerable<int> EnemyMasterIds { get; private set; }

        public IEnumerable<EnemyMaster> EnemyMaster { get; internal set; }
    }

    public class GalleryMasterItem : GalleryMaster
    {
        public IEnumerable<int> ItemMasterIds { get; private set; }
    }

    public class GalleryMasterEquipment : GalleryMaster
    {
        public IEnumerable<int> ItemMasterIds { get; private set; }
    }
}
