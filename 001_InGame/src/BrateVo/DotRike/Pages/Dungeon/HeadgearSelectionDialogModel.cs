/*
 * Holds the headgear list for one character, read from ItemModel, and marks each entry as equipped
 * or not. Equip and remove write through ItemModel and then call Invalidate, which rebuilds the
 * array and raises the ContentModels change that the dialog listens for.
 */
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;
using GeneratedCommon.Data;
using System.Linq;

namespace BrateVo.DotRike.Pages.Dungeon
{
	public class HeadgearSelectionDialogModel : BindableBase
	{
		ItemModel _itemModel;
		/// <summary>
		/// This is the backing storage for notifying properties; SetProperty updates its field by
		/// ref.
		/// </summary>
		NotifyRecord _value;

        public int SelectedCharacterMasterId { get; private set; }

		public HeadgearSelectionDialogModel(ItemModel itemModel, int selectedCharacterMasterId)
		{
			this._itemModel = itemModel;
            this.SelectedCharacterMasterId = selectedCharacterMasterId;
			Invalidate();
		}		
		public void Invalidate()
		{
            var items = _itemModel.GetHeadgearItems(SelectedCharacterMasterId);
            this.ContentModels = items.Select(x => new HeadgearSelectionContentModel(x, this.IsEquipped(x))).ToArray();
        }

        public bool IsEquipped(ItemMaster item)
        {
            // An item counts as equipped only when a record matches both this character and the
            // item id.
            return _itemModel.EquippedHeadgears.Items.Any(x => x.CharacterMasterId == this.SelectedCharacterMasterId && x.ItemMasterId == item.Id);
        }

        public void RemoveHeadgear()
        {
            // Passing null as the item id clears this character's headgear slot.
            _itemModel.EquipHeadgear(this.SelectedCharacterMasterId, null);
            Invalidate();
        }

        public void EquipHeadgear(ItemMaster item)
        {
            _itemModel.EquipHeadgear(this.SelectedCharacterMasterId, item.Id);
            Invalidate();
        }

		public HeadgearSelectionContentModel[] ContentModels
		{
			get { return this._value.ContentModels; }
			// SetProperty uses cached event args whose name, "ContentModels", must match the case
			// string in the dialog's property switch.
			set { this.SetProperty(ref this._value.ContentModels, value, ContentModelsProperty); }
        }
        static readonly System.ComponentModel.PropertyChangedEventArgs ContentModelsProperty = new System.ComponentModel.PropertyChangedEventArgs("ContentModels");
        struct NotifyRecord
        {
            public HeadgearSelectionContentModel[] ContentModels;
        }

    }
}
