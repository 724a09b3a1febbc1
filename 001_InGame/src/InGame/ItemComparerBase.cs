using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// The order the bag is sorted in: equipped items first, weapon, shield, accessory and arrows, then the
    /// others by their kind.
    /// </summary>
    public abstract class ItemComparerBase
    {
        static readonly ItemCategoryType[] EquipmentOrder =
        {
            ItemCategoryType.Weapon, ItemCategoryType.Shield, ItemCategoryType.Accessory, ItemCategoryType.Arrow,
        };

        static readonly ItemCategoryType[] CategoryOrder =
        {
            ItemCategoryType.Weapon, ItemCategoryType.Shield, ItemCategoryType.Accessory, ItemCategoryType.Arrow,
            ItemCategoryType.Food, ItemCategoryType.Potion, ItemCategoryType.Magic, ItemCategoryType.Wand,
            ItemCategoryType.Crystal, ItemCategoryType.OverCurseItem, ItemCategoryType.Gold,
        };

        /// <summary>Place of an equipped item: before every item that is not.</summary>
        protected ItemSortingOrder ConvertEquipmentSortingOrder(ItemCategoryType type)
        {
            var index = System.Array.IndexOf(EquipmentOrder, type);
            return (ItemSortingOrder)(index < 0 ? EquipmentOrder.Length : index);
        }

        /// <summary>Place of an item that is not equipped, by its kind; unlisted kinds come last.</summary>
        protected ItemSortingOrder ConvertItemCategorySortingOrder(ItemCategoryType type)
        {
            var index = System.Array.IndexOf(CategoryOrder, type);
            return (ItemSortingOrder)(EquipmentOrder.Length + 1 + (index < 0 ? CategoryOrder.Length : index));
        }
    }
}
