using System.Text.Json.Serialization;

namespace BrateVo.DotRike
{
    /// <summary>
    /// An item the player holds outside the dungeon (or carries out of it). Its master is joined
    /// from MasterId by whoever holds the masters (ItemModel, DungeonResultData.SetRepository).
    /// </summary>
    public class Item
    {
        public int Id { get; private set; }

        public int MasterId { get; private set; }

        public int Value { get; private set; }

        public BonusAbility BonusAbility { get; private set; }

        public bool IsCursed { get; private set; }

        [JsonIgnore]
        public ItemMaster ItemMaster { get; private set; }

        public Item(int id, int masterId, int value, BonusAbility bonusAbility, bool isCursed)
        {
            Id = id;
            MasterId = masterId;
            Value = value;
            BonusAbility = bonusAbility;
            IsCursed = isCursed;
        }

        /// <summary>
        /// Attack of a weapon (its strength plus its correction); null for other items.
        /// </summary>
        [JsonIgnore]
        public int? Offense => ItemMaster != null && ItemMaster.Type == ItemCategoryType.Weapon ? ItemMaster.Strength + Value : (int?)null;

        /// <summary>
        /// Defence of a shield (its strength plus its correction); null for other items.
        /// </summary>
        [JsonIgnore]
        public int? Defense => ItemMaster != null && ItemMaster.Type == ItemCategoryType.Shield ? ItemMaster.Strength + Value : (int?)null;

        [JsonIgnore]
        public ItemCategoryType ItemType => ItemMaster.Type;

        [JsonIgnore]
        public int ImageId => ItemMaster.ImageId;

        [JsonIgnore]
        public string ItemName => ItemMaster.GetDisplayName(Value);

        internal Item SetRepository(MasterRepository masters)
        {
            ItemMaster = masters.GetItem(MasterId);
            return this;
        }
    }
}
