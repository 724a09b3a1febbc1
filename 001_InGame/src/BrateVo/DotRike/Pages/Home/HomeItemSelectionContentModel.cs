/*
 * Backs one selectable item row. It exposes the item, its equipped state and its selling price,
 * plus a Selected flag whose every assignment also pushes a signal on ToggleChanged.
 */
using GeneratedCommon.Data;
using System;
using System.Reactive.Subjects;

namespace BrateVo.DotRike.Pages.Home
{
    public class HomeItemSelectionContentModel : BindableBase
    {
        bool _selected;
        public ItemStorageType SelectionType;

        public HomeItemSelectionContentModel(Item item, bool isEquiped, ItemStorageType selectionType)
        {
            Item = item;
            IsEquipped = isEquiped;
            SelectionType = selectionType;
        }

        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                SetProperty(ref _selected, value);
                // Fires after SetProperty on every assignment, even when the value is unchanged.
                _toggleChanged.OnNext(default);
            }
        }

        public Item Item { get; private set; }

        public bool IsEquipped { get; private set; }

        /// <summary>
        /// Read from the master on each access, using the item's Value.
        /// </summary>
        public int SellingPrice => Item.ItemMaster.GetSellingPrice(Item.Value);

        public IObservable<Null> ToggleChanged => _toggleChanged;
        private Subject<Null> _toggleChanged = new Subject<Null>();
    }
}
