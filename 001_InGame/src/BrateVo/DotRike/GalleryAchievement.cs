/*
 * Records what the player has seen of a gallery entry, as one abstract base with an enemy kind and
 * an item kind. Serialization goes through a converter that picks the concrete type from
 * Discriminator. GalleryMasterId is shared by both kinds and fixed at construction. The counts and
 * flags have public setters, so progress updates change the objects in place. Master objects are
 * JsonIgnore'd and left for same-assembly code to set.
 */
using System;
using System.Text.Json.Serialization;

namespace BrateVo.DotRike
{
    /// <summary>
    /// What the player has seen of a gallery entry.
    /// </summary>
    [JsonConverter(typeof(GalleryAchievement.JsonConverter))]
    public abstract class GalleryAchievement
    {
        /// <summary>
        /// Enemy for an enemy entry, Item for an item or equipment entry.
        /// </summary>
        public abstract GalleryMasterType Discriminator { get; }

        public int GalleryMasterId { get; private set; }

        /// <summary>
        /// Not saved; null until it is set from GalleryMasterId.
        /// </summary>
        [JsonIgnore]
        public GalleryMaster GalleryMaster { get; internal set; }

        protected GalleryAchievement(int galleryMasterId)
        {
            GalleryMasterId = galleryMasterId;
        }

        /// <summary>
        /// Enemy maps to GalleryAchievementEnemy. Any other value, including Equipment (1) or a
        /// number outside the enum, maps to GalleryAchievementItem.
        /// </summary>
        internal class JsonConverter : DiscriminatedJsonConverter<GalleryAchievement, GalleryMasterType>
        {
            protected override Type GetConcreteType(GalleryMasterType discriminator)
            {
                return discriminator == GalleryMasterType.Enemy ? typeof(GalleryAchievementEnemy) : typeof(GalleryAchievementItem);
            }
        }
    }

    public class GalleryAchievementEnemy : GalleryAchievement
    {
        /// <summary>
        /// Fixed for each subclass, so the stored discriminator always matches the type written.
        /// </summary>
        public override GalleryMasterType Discriminator => GalleryMasterType.Enemy;

        public int EnemyMasterId { get; private set; }

        /// <summary>
        /// The constructor does no range check, so a negative count is kept as given.
        /// </summary>
        public int KilledCount { get; set; }

        public int CrystalDroppedCount { get; set; }

        /// <summary>
        /// Nullable: null is stored as a state distinct from false.
        /// </summary>
        public bool? IsTamed { get; set; }

        [JsonIgnore]
        public EnemyMaster EnemyMaster { get; internal set; }

        public GalleryAchievementEnemy(int galleryMasterId, int enemyMasterId, int killedCount, int crystalDroppedCount, bool? isTamed)
            : base(galleryMasterId)
        {
            EnemyMasterId = enemyMasterId;
            KilledCount = killedCount;
            CrystalDroppedCount = crystalDroppedCount;
            IsTamed = isTamed;
        }
    }

    public class GalleryAchievementItem : GalleryAchievement
    {
        /// <summary>
        /// Also returned for equipment entries, since the converter only singles out Enemy.
        /// </summary>
        public override GalleryMasterType Discriminator => GalleryMasterType.Item;

        public int ItemMasterId { get; private set; }

        /// <summary>
        /// Settable after construction, so an entry can be marked acquired in place.
        /// </summary>
        public bool IsAcquired { get; set; }

        [JsonIgnore]
        public ItemMaster ItemMaster { get; internal set; }

        public GalleryAchievementItem(int galleryMasterId, int itemMasterId, bool isAcquired)
            : base(galleryMasterId)
        {
            ItemMasterId = itemMasterId;
            IsAcquired = isAcquired;
        }
    }
}
