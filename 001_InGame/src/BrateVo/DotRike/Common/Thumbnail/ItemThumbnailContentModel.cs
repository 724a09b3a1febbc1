/*
 * Data for an item thumbnail, with three constructors: from an inventory Item, from a DungeonItem,
 * or from a category and image id given directly. Every value is set only in a constructor, and
 * IsUnidentified is set only by the DungeonItem constructor.
 */
namespace BrateVo.DotRike.Common.Thumbnail
{
    using GeneratedCommon.Data;
    using InGame;
    using System;

    /// <summary>
    /// アイテムサムネイルのモデル
    /// </summary>
    public class ItemThumbnailContentModel : BindableBase
    {
        /// <summary>
        /// アイテムの種類.
        /// </summary>
        public ItemCategoryType ItemType { get; private set; }

        /// <summary>
        /// アイテムのイメージID.
        /// </summary>
        public int ImageId { get; private set; }

        /// <summary>
        /// 装備中か.
        /// </summary>
        public bool IsEquipped { get; private set; }

        /// <summary>
        /// 呪われているか.
        /// </summary>
        public bool IsCursed { get; private set; }

        /// <summary>
        /// 未鑑定か.
        /// </summary>
        public bool IsUnidentified { get; private set; }

        /// <summary>
        /// アイテムリスト用
        /// </summary>
        public ItemThumbnailContentModel(Item item, bool isEquipped = false)
        {
            // This route never sets IsUnidentified, so it stays false and a cursed item always
            // shows its curse marker.
            this.ItemType = item.ItemMaster.Type;
            this.ImageId = item.ItemMaster.ImageId;
            this.IsCursed = item.IsCursed;
            this.IsEquipped = isEquipped;
        }

        /// <summary>
        /// ギルド派遣隊のアイテムスロット用
        /// </summary>
        public ItemThumbnailContentModel(DungeonItem item, bool isEquipped)
        {
            ItemType = item.Type;
            ImageId = item.ImageId;
            IsEquipped = isEquipped;
            // A curse is shown only on an identified item. For example, a cursed unidentified item
            // gives IsCursed false and IsUnidentified true.
            IsCursed = item.IsCursed && !item.IsUnidentified;
            IsUnidentified = item.IsUnidentified;
        }

        /// <summary>
        /// 画像を直接設定する
        /// </summary>
        public ItemThumbnailContentModel(ItemCategoryType itemCategoryType, int imageId, bool cursedIconVisible = false, bool isEquipped = false)
        {
            // The caller decides directly whether the curse marker shows.
            ItemType = itemCategoryType;
            ImageId = imageId;
            IsCursed = cursedIconVisible;
            IsEquipped = isEquipped;
        }
    }
}
