/*
 * Data for the purchase confirmation dialog, taken from the shop master's first reward item. The
 * constructor picks how the item is previewed. Customize and equipment items are shown on the
 * player's character. Character records are shown on the matching character when the item model
 * can map one. Any other item gets a thumbnail. The other properties read the name, description,
 * abilities and the player's gold and medal counts when they are accessed.
 */
using System;
using System.Linq;
using System.Text;
using GeneratedCommon.Data;
using BrateVo.DotRike.Common.Thumbnail;
using BrateVo.DotRike.Game.Children;
using UnityEngine;

namespace BrateVo.DotRike.Pages.Home
{
    public class ShopPurchaseDialogModel : BindableBase
    {
        public ShopPurchaseDialogModel(MasterRepository masters, ItemModel itemModel, ShopModel shopModel, int shopMasterId, int characterMasterId)
        {
            _itemModel = itemModel;
            _shopModel = shopModel;
            _characterMasterId = characterMasterId;

            Master = masters.GetShop(shopMasterId);
            _rewardItem = Master.GetRewardItems().FirstOrDefault();

            var masterItem = _rewardItem.ItemMaster;
            var characterMaster = masters.GetCharacter(_characterMasterId);

            var renderCharacterState = RenderCharacterViewModel.InitialRenderCharacterState.None;

            // The item goes into the first, second or third item argument of the preview,
            // depending on its type. A character record with no matching character leaves both
            // RenderCharacter and Thumbnail null.
            switch (masterItem.Type)
            {
                case ItemCategoryType.Customize:
                    RenderCharacter = new RenderCharacterViewModel(characterMaster.ImageId, masterItem, null, null, renderCharacterState);
                    break;
                case ItemCategoryType.Equipment:
                    RenderCharacter = new RenderCharacterViewModel(characterMaster.ImageId, null, masterItem, null, renderCharacterState);
                    break;
                case ItemCategoryType.CharacterRecord:
                    if (itemModel.TryGetCharacterMaster(masterItem.Id, out var cm))
                        RenderCharacter = new RenderCharacterViewModel(cm.ImageId, null, null, masterItem, renderCharacterState);
                    break;
                default:
                    Thumbnail = new ItemThumbnailContentModel(masterItem.Type, masterItem.ImageId, false, false);
                    break;
            }
        }

        public ShopMaster Master { get; private set; }


        public string Name => _rewardItem.GetDisplayName();

        public string NameWithColor => _rewardItem.GetDisplayNameWithColor();

        public ItemThumbnailContentModel Thumbnail { get; private set; }

        public string Description => _rewardItem.ItemMaster.Description;

        public string AbilityValueText
        {
            get
            {
                var builder = new StringBuilder();
                // Example: abilities whose texts are A, empty and B produce A and B on two lines.
                // Empty texts are skipped and TrimEnd drops the final line break, so an item with
                // no abilities gives an empty string.
                foreach (var ability in _rewardItem.ItemMaster.Abilities.EmptyIfNull())
                {
                    var abilityText = ability.GetAbilityText(true);

                    if (!string.IsNullOrEmpty(abilityText))
                        builder.AppendLine(abilityText);
                }

                return builder.ToString().TrimEnd();
            }
        }

        /// <summary>
        /// Gold and Medal are read from the item model on each access rather than stored.
        /// </summary>
        public int Gold => _itemModel.Gold.Item;

        public int Medal => _itemModel.Medal.Item;

        public RenderCharacterViewModel RenderCharacter { get; private set; }

        /// <summary>
        /// The shop model decides from the shop master; the dialog checks this before starting a
        /// medal purchase.
        /// </summary>
        public bool CanEquip()
        {
            return _shopModel.CanEquipShopItem(Master);
        }


        private ItemModel _itemModel;
        private ShopModel _shopModel;
        private readonly int _characterMasterId;
        private RewardItem _rewardItem;
    }
}
