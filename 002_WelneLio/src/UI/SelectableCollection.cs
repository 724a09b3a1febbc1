using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace WelneLio.UI
{
    /// <summary>
    /// A list whose items can be selected. With single selection, selecting an item replaces the
    /// selection; otherwise selecting toggles the item. SelectedIndex is the latest selected item's
    /// index, or -1.
    /// </summary>
    public class SelectableCollection<T> : ObservableCollection<T>, ISelectableCollection
    {
        private readonly List<T> _selectedItems = new List<T>();
        private readonly bool _isSingleSelection;

        public SelectableCollection(IEnumerable<T> items, bool isSingleSelection) : base(items)
        {
            _isSingleSelection = isSingleSelection;
        }

        public int SelectedIndex
        {
            get { return _selectedItems.Count == 0 ? -1 : IndexOf(_selectedItems[_selectedItems.Count - 1]); }
            set { Select(value, false); }
        }

        public T SelectedItem
        {
            get
            {
                var index = SelectedIndex;
                return index < 0 ? default(T) : this[index];
            }
        }

        bool ISelectableCollection.IsSelected(int index) => _selectedItems.Contains(this[index]);

        void ISelectableCollection.Select(int index) => Select(index, true);

        /// <summary>
        /// With multiple selection, a click (toggle) takes a selected item out again.
        /// </summary>
        private void Select(int index, bool toggle)
        {
            if (_isSingleSelection)
            {
                _selectedItems.Clear();
                if (index >= 0) _selectedItems.Add(this[index]);
            }
            else if (index >= 0)
            {
                var item = this[index];
                if (!_selectedItems.Remove(item) || !toggle) _selectedItems.Add(item);
            }
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedIndex)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedItem)));
        }

        protected override void RemoveItem(int index)
        {
            _selectedItems.Remove(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            _selectedItems.Clear();
            base.ClearItems();
        }
    }

    /// <summary>
    /// What the lists need of a selectable collection, whatever its item type.
    /// </summary>
    internal interface ISelectableCollection
    {
        int SelectedIndex { get; }

        bool IsSelected(int index);

        void Select(int index);
    }
}
