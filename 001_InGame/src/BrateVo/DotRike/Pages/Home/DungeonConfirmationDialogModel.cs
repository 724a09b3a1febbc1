/*
 * Prepares the data for the dungeon confirmation dialog from the dungeon and character masters,
 * the player's item model and the dungeon model. Invalidate rebuilds the baggage rows, the item
 * count text and the character render model from the item model. The constructor calls it once,
 * and each mutating method (sell, move all, equip) calls it after changing items. ContentModels
 * and BringingItemCountText notify through SetProperty, while the other values are computed on
 * each read.
 */
using System;
using System.Linq;
using WelneLio;
using BrateVo.DotRike.Game.Children;
using System.ComponentModel;

namespace BrateVo.DotRike.Pages.Home
{
    public class DungeonConfirmationDialogModel : WelneLio.ComponentModel.DisposeOnDetachingBindableBase
    {
        public DungeonConfirmationItemContentModel[] ContentModels
        {
            get { return _value.ContentModels; }
            // SetProperty writes into the NotifyRecord field by ref and passes the cached event
            // args, whose property name the dialog's switch matches.
            set { SetProperty(ref _value.ContentModels, value, ContentModelsProperty); }
        }

        static private readonly PropertyChangedEventArgs ContentModelsProperty = new PropertyChangedEventArgs(nameof(ContentModels));

        public string BringingItemCountText
        {
            get { return _value.BringingItemCountText; }
            set { SetProperty(ref _value.BringingItemCountText, value, BringingItemCountTextProperty); }
        }

        static private readonly PropertyChangedEventArgs BringingItemCountTextProperty = new PropertyChangedEventArgs(nameof(BringingItemCountText));
        private struct NotifyRecord
        {
            public DungeonConfirmationItemContentModel[] ContentModels;
            public string BringingItemCountText;
        };

        private NotifyRecord _value;

        public BrateVo.DotRike.Game.Children.ItemModel ItemModel { get; private set; }
        public string DungeonName => _dungeonMaster.DungeonName;
        public int DungeonMasterId => _dungeonMaster.Id;
        public string CharacterName => _characterMaster.Name;
        public int CharacterImageId => _characterMaster.ImageId;
        /// <summary>
        /// Only special dungeons use their InitialLevel, with null or values below 1 clamped to 1;
        /// for example InitialLevel 0 gives 1 and 5 gives 5.
        /// </summary>
        public int PlayerInitialLevel => _dungeonMaster.DungeonType != DungeonType.DungeonSpecial ? 1 : Math.Max(1, _dungeonMaster.InitialLevel ?? 1);
        /// <summary>
        /// Capacity minus the current storehouse item count; for example, capacity 50 with 47 items
        /// leaves 3.
        /// </summary>
        public int StorehouseFreeSpace => ItemModel.StorehouseCapacity - ItemModel.StorehouseItems.Items.Count();
        /// <summary>
        /// Zero when the dungeon forbids bringing items, regardless of the character's own limit.
        /// </summary>
        public int BringingItemMaxCount => !_dungeonMaster.CanBringItem ? 0 : _characterMaster.ItemMaxCount;
        public RenderCharacterViewModel RenderCharacter { get; private set; }

        private BrateVo.DotRike.Game.Children.DungeonModel _dungeonModel;
        private BrateVo.DotRike.DungeonMaster _dungeonMaster;
        private BrateVo.DotRike.CharacterMaster _characterMaster;

        public DungeonConfirmationDialogModel(int dungeonMasterId, int characterMasterId, BrateVo.DotRike.MasterRepository masters,
                                              BrateVo.DotRike.Game.Children.ItemModel itemModel, BrateVo.DotRike.Game.Children.DungeonModel dungeonModel) {
            ItemModel = itemModel;
            _dungeonModel = dungeonModel;
            _dungeonMaster = masters.GetDungeon(dungeonMasterId);
            _characterMaster = masters.GetCharacter(characterMasterId);
            Invalidate();
        }

        public void Invalidate() {
            // Rows come from the baggage, so the text formats the baggage size against
            // BringingItemMaxCount; for example, 4 items with a limit of 6 pass 4 and 6 to the
            // format.
            ContentModels = ItemModel.BaggageItems.Items.Select(x => new DungeonConfirmationItemContentModel(ItemModel, x)).ToArray();
            BringingItemCountText = string.Format(
                BrateVo.DotRike.TermDefinition.DungeonConfirmationDialog.HoldingItemsInventoryFormat,
                            ContentModels.Count(),
                            BringingItemMaxCount);

            var weapon = ItemModel.EquippedWeapon?.ItemMaster;
            var shield = ItemModel.EquippedShield?.ItemMaster;
            var headgear = ItemModel.GetEquippedHeadgear(_characterMaster.Id);
            // The render model is created once and then updated in place, so the view keeps the
            // same instance and no property change is raised for it.
            if (RenderCharacter == null) {
                RenderCharacter = new RenderCharacterViewModel(_characterMaster.ImageId, weapon, shield, headgear, RenderCharacterViewModel.InitialRenderCharacterState.Move);
            }
            else {
                RenderCharacter.UpdateEquipment(weapon, shield, headgear);
            }
        }
        public void SellItem(int id) {
            ItemModel.SellItem(id);
            Invalidate();
        }

        public bool MoveAllBaggageItems() {
            // Ids are copied to an array before any move. A failed move stops the loop, leaves
            // earlier moves in place, refreshes the rows and returns false.
            foreach (var id in ItemModel.BaggageItems.Items.Select(x => x.Id).ToArray()) {
                if (!ItemModel.MoveToStorehouse(id)) {
                    Invalidate();
                    return false;
                }
            }
            Invalidate();
            return true;
        }

        public void Equip(BrateVo.DotRike.Item item) {
            ItemModel.Equip(item);
            Invalidate();
        }

        public bool TryStartFromCheckpoint(out Checkpoint checkpoint) {
            // Delegates to the dungeon model using this dialog's dungeon id; the dialog calls it
            // both to choose the OK label and when starting.
            return _dungeonModel.TryStartFromCheckpoint(_dungeonMaster.Id, out checkpoint);
        }
    }
}
