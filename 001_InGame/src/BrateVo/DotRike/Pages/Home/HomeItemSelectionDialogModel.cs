/*
 * Backs an item-selection dialog over either the baggage list or the storehouse list of an
 * ItemModel. Each item is wrapped in a HomeItemSelectionContentModel that carries an equipped flag
 * and a selected toggle. Invalidate rebuilds those wrappers for the current SelectionType,
 * recounts the selected entries and refreshes the baggage and storehouse fill figures. It runs on
 * first attach, after every action here that changes the item model (sort, sell, equip) and after
 * a storage-type switch. The second partial holds the notifying properties, all backed by one
 * NotifyRecord struct.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using WelneLio.Common;
using WelneLio.ComponentModel;
using BrateVo.DotRike.Game.Children;
using UniRx;

namespace BrateVo.DotRike.Pages.Home
{
    public partial class HomeItemSelectionDialogModel : DisposeOnDetachingBindableBase
    {
        public ItemModel ItemModel { get; set; }
        CharacterModel CharacterModel { get; set; }
        public int SelectedCharacterMasterId { get; private set; }
        public int Capacity { get; private set; }

        /// <summary>
        /// ContentModels is not built here; it stays unset until Invalidate runs on first attach.
        /// </summary>
        public HomeItemSelectionDialogModel(ItemModel itemModel, CharacterModel characterModel, ItemStorageType type, int? selectedCharacterMasterId)
        {
            ItemModel = itemModel;
            CharacterModel = characterModel;
            SelectionType = type;
            // A null id falls back to CharacterModel.LatestSelectedCharacterId; the id is used
            // only to look up baggage capacity.
            SelectedCharacterMasterId = selectedCharacterMasterId ?? CharacterModel.LatestSelectedCharacterId;
        }

        protected override void OnFirstAttaching()
        {
            base.OnFirstAttaching();
            Invalidate();
        }

        public void Invalidate()
        {
            // Any type other than Baggage reads the storehouse list.
            var items = SelectionType == ItemStorageType.Baggage
                ? ItemModel.BaggageItems.Items
                : ItemModel.StorehouseItems.Items;

            // ToArray materialises the lazy iterator once, so GetSelectedItemIds and
            // SetContentToggle work on the same wrapper instances the view shows; re-enumerating
            // the iterator would build fresh wrappers each time. Selections held by the replaced
            // wrappers are not copied over.
            ContentModels = CreateBaggageItemSelectionContentModels(items).ToArray();
            // Recount at once, because the new wrappers replaced the old ones.
            OnContentModelChanged();

            // Merging every wrapper's ToggleChanged stream means any toggle recomputes
            // SelectedCount; the subscription is kept in Disposables.
            var valueChanged = Observable.Merge(ContentModels.Select(x => x.ToggleChanged));
            Disposables.Add(valueChanged.Subscribe(_ => OnContentModelChanged()));

            // Both counts are taken whatever the SelectionType, so both figures stay current.
            // Baggage capacity depends on the selected character, while the storehouse capacity
            // comes from the item model.
            BaggageItemCount = new Fraction<int>(ItemModel.BaggageItems.Items.Count(), CharacterModel.GetBaggageCapacity(SelectedCharacterMasterId));
            StorehouseItemCount = new Fraction<int>(ItemModel.StorehouseItems.Items.Count(), ItemModel.StorehouseCapacity);
        }

        /// <summary>
        /// Lazily yields one wrapper per item in list order, passing whether the item's id is among
        /// the equipped ids.
        /// </summary>
        private IEnumerable<HomeItemSelectionContentModel> CreateBaggageItemSelectionContentModels(IEnumerable<Item> items)
        {
            foreach (var item in items)
            {
                yield return new HomeItemSelectionContentModel(item, IsEquippedItem(item), SelectionType);
            }
        }

        private bool IsEquippedItem(Item item)
        {
            return ItemModel.EquippedItemIds.Items.Contains(item.Id);
        }

        /// <summary>
        /// Reorders the item model's list for the current type, then rebuilds so the wrappers
        /// follow the new order.
        /// </summary>
        public void SortItems()
        {
            ItemModel.Sort(SelectionType);
            Invalidate();
        }

        /// <summary>
        /// Ids come back in display order, one per selected wrapper.
        /// </summary>
        public int[] GetSelectedItemIds()
        {
            return ContentModels.Where(x => x.Selected).Select(x => x.Item.Id).ToArray();
        }

        public Item[] GetSelectedItems()
        {
            return ContentModels.Where(x => x.Selected).Select(x => x.Item).ToArray();
        }

        private void OnContentModelChanged()
        {
            SelectedCount = ContentModels.Count(x => x.Selected);
        }
 
        /// <summary>
        /// Takes one or many ids; the rebuild afterwards removes sold items from the list and
        /// updates both counts.
        /// </summary>
        public void SellItem(params int[] itemIds)
        {
            ItemModel.SellItem(itemIds);
            Invalidate();
        }

        public void Equip(Item item)
        {
            ItemModel.Equip(item);
            Invalidate();
        }

        /// <summary>
        /// Setting the property notifies first; Invalidate then rebuilds from the other list.
        /// </summary>
        public void ChangeSelectionType(ItemStorageType type)
        {
            SelectionType = type;
            Invalidate();
        }

        /// <summary>
        /// Applies one state to every current wrapper, as a select-all or clear-all.
        /// </summary>
        public void SetContentToggle(bool isOn)
        {
            foreach (var content in ContentModels)
            {
                content.Selected = isOn;
            }
        }
    }

    public partial class HomeItemSelectionDialogModel
    {
        /// <summary>
        /// Event args are cached once and reused for every raise of the matching property.
        /// </summary>
        static readonly PropertyChangedEventArgs SelectionTypeProperty = new PropertyChangedEventArgs("SelectionType");
        static readonly PropertyChangedEventArgs BaggageItemCountProperty = new PropertyChangedEventArgs("BaggageItemCount");
        static readonly PropertyChangedEventArgs StorehouseItemCountProperty = new PropertyChangedEventArgs("StorehouseItemCount");
        static readonly PropertyChangedEventArgs ContentModelsProperty = new PropertyChangedEventArgs("ContentModels");
        static readonly PropertyChangedEventArgs SelectedCountProperty = new PropertyChangedEventArgs("SelectedCount");


        /// <summary>
        /// All notifying backing fields live in this struct; each setter hands SetProperty a ref to
        /// its own field.
        /// </summary>
        private struct NotifyRecord
        {
            public ItemStorageType SelectionType;
            public Fraction<int> BaggageItemCount;
            public Fraction<int> StorehouseItemCount;
            public HomeItemSelectionContentModel[] ContentModels;
            public int SelectedCount;
        }

        NotifyRecord _value;

        public ItemStorageType SelectionType
        {
            get { return _value.SelectionType; }
            set { SetProperty(ref _value.SelectionType, value, SelectionTypeProperty); }
        }

        public Fraction<int> BaggageItemCount
        {
            get { return _value.BaggageItemCount; }
            set { SetProperty(ref _value.BaggageItemCount, value, BaggageItemCountProperty); }
        }

        public Fraction<int> StorehouseItemCount
        {
            get { return _value.StorehouseItemCount; }
            set { SetProperty(ref _value.StorehouseItemCount, value, StorehouseItemCountProperty); }
        }

        public HomeItemSelectionContentModel[] ContentModels
        {
            get { return _value.ContentModels; }
            set { SetProperty(ref _value.ContentModels, value, ContentModelsProperty); }
        }

        public int SelectedCount
        {
            get { return _value.SelectedCount; }
            set { SetProperty(ref _value.SelectedCount, value, SelectedCountProperty); }
        }
    }
}
