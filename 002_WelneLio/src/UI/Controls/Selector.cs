using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Subjects;
using UnityEngine;

namespace WelneLio.UI.Controls
{
    /// <summary>
    /// Base of the item lists. Its DataContext is the collection of item models; for each model it
    /// makes the view that the model's [DataContextType] names, from the prefab of that view's
    /// class name, as a child of this object. An observable collection is followed as items are
    /// added and removed. Over a SelectableCollection, a click selects the item and the item views
    /// that are IToggleContent show the selection.
    /// </summary>
    public class Selector : CommonView
    {
        private readonly List<CommonView> _itemViews = new List<CommonView>();
        private readonly HashSet<CommonView> _wiredViews = new HashSet<CommonView>();
        private readonly Subject<CommonView> _itemViewClicked = new Subject<CommonView>();
        private INotifyCollectionChanged _observedCollection;

        /// <summary>
        /// The item models, in the order of the item views.
        /// </summary>
        public IList ItemsSource { get; private set; }

        /// <summary>
        /// The item views' objects, in the order of ItemsSource.
        /// </summary>
        public IEnumerable<GameObject> Items => _itemViews.Select(x => x.gameObject);

        /// <summary>
        /// The item view that was clicked.
        /// </summary>
        protected IObservable<CommonView> ItemViewClicked => _itemViewClicked;

        protected override void AwakeInternal()
        {
            base.AwakeInternal();
            Disposables.Add(SourcePropertyChangedEvent.Subscribe(x =>
            {
                if (x.EventArgs.PropertyName == nameof(ISelectableCollection.SelectedIndex)) UpdateToggles();
            }));
        }

        /// <summary>
        /// The second stage of a list: once it has started, the item views of a DataContext set before then are
        /// announced once more, so that what subscribed at its owner's start (a game pad's cursor) finds them.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();
            if (DataContext != null) AnnounceDataContext();
        }

        protected override void OnDataContextChanged()
        {
            base.OnDataContextChanged();

            if (_observedCollection != null) _observedCollection.CollectionChanged -= OnCollectionChanged;
            _observedCollection = null;

            ItemsSource = ToList(DataContext);
            Rebuild();

            if (DataContext is INotifyCollectionChanged observable)
            {
                _observedCollection = observable;
                observable.CollectionChanged += OnCollectionChanged;
            }
        }

        protected override void OnDestroyInternal()
        {
            if (_observedCollection != null) _observedCollection.CollectionChanged -= OnCollectionChanged;
            _observedCollection = null;
            base.OnDestroyInternal();
        }

        /// <summary>
        /// A new item view of the given class, a child of this object.
        /// </summary>
        protected virtual CommonView CreateItemView(Type viewType)
        {
            return CreateView(viewType, transform);
        }

        /// <summary>
        /// Called for an item view whose model has left the list.
        /// </summary>
        protected virtual void ReleaseItemView(CommonView view)
        {
            Destroy(view.gameObject);
        }

        private static IList ToList(object dataContext)
        {
            if (dataContext == null) return null;
            if (dataContext is IList list) return list;
            if (dataContext is IEnumerable items) return items.Cast<object>().ToList();
            throw new ArgumentException($"The DataContext of a list must be a collection, not {dataContext.GetType()}.");
        }

        private void Rebuild()
        {
            foreach (var view in _itemViews) ReleaseItemView(view);
            _itemViews.Clear();

            if (ItemsSource != null)
            {
                for (var i = 0; i < ItemsSource.Count; i++) InsertItemView(i, ItemsSource[i]);
            }
            UpdateToggles();
        }

        private void InsertItemView(int index, object model)
        {
            if (model == null) throw new ArgumentNullException(nameof(model), "A list item model is null.");

            var viewType = DataContextTypeAttribute.FindViewType(model.GetType());
            if (viewType == null) throw new InvalidOperationException($"No view class is marked with [DataContextType(typeof({model.GetType().Name}))].");

            var view = CreateItemView(viewType);
            if (_wiredViews.Add(view))
            {
                view.Disposables.Add(view.Click.Subscribe(_ => OnItemViewClicked(view)));
            }
            view.transform.SetSiblingIndex(index);
            view.DataContext = model;
            _itemViews.Insert(index, view);
        }

        private void RemoveItemView(int index)
        {
            var view = _itemViews[index];
            _itemViews.RemoveAt(index);
            ReleaseItemView(view);
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A source that is not a list itself is copied, so it is read again on every change.
            if (!ReferenceEquals(ItemsSource, DataContext))
            {
                ItemsSource = ToList(DataContext);
                Rebuild();
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (var i = 0; i < e.NewItems.Count; i++) InsertItemView(e.NewStartingIndex + i, e.NewItems[i]);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (var i = 0; i < e.OldItems.Count; i++) RemoveItemView(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    for (var i = 0; i < e.OldItems.Count; i++) RemoveItemView(e.OldStartingIndex);
                    for (var i = 0; i < e.NewItems.Count; i++) InsertItemView(e.NewStartingIndex + i, e.NewItems[i]);
                    break;
                default:
                    Rebuild();
                    return;
            }
            UpdateToggles();
        }

        private void OnItemViewClicked(CommonView view)
        {
            var index = _itemViews.IndexOf(view);
            if (index < 0) return;

            if (ItemsSource is ISelectableCollection selectable) selectable.Select(index);
            _itemViewClicked.OnNext(view);
        }

        private void UpdateToggles()
        {
            if (!(ItemsSource is ISelectableCollection selectable)) return;
            for (var i = 0; i < _itemViews.Count; i++)
            {
                if (_itemViews[i] is IToggleContent toggle) toggle.IsOn = selectable.IsSelected(i);
            }
        }
    }
}
