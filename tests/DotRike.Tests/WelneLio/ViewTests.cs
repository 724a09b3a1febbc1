/*
 * Checks the view layer built on engine GameObjects. It covers data bags looked up through the
 * parent chain, data context changes on CommonView, and ListView and ContentControl making one
 * view per model. WelneLioListItemModel counts its first attach and last detach and can raise a
 * Name change. WelneLioListItemView is the view the tests expect to be chosen for that model; it
 * also gives a string result and a toggle state. Destroyed objects disappear only after
 * Engine.Frame, so tests step a frame before checking removals.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using WelneLio;
using WelneLio.ComponentModel;
using WelneLio.UI;
using WelneLio.UI.Controls;
using Xunit;

namespace DotRike.Tests.WelneLioTests
{
    /// <summary>
    /// The two counters let the tests see when views take hold of the model and when they let go.
    /// </summary>
    public class WelneLioListItemModel : DisposeOnDetachingBindableBase
    {
        public string Name { get; }

        public int AttachCount { get; private set; }

        public int DetachCount { get; private set; }

        public WelneLioListItemModel(string name)
        {
            Name = name;
        }

        protected override void OnFirstAttaching() => AttachCount++;

        protected override void OnLastDetaching() => DetachCount++;

        /// <summary>
        /// Raises a change for Name without changing its value, which is enough for views listening
        /// for that property.
        /// </summary>
        public void Rename() => OnPropertyChanged(nameof(Name));
    }

    /// <summary>
    /// The model type is named both in the attribute and in IDataContextType.DataContextType.
    /// </summary>
    [DataContextType(typeof(WelneLioListItemModel))]
    public class WelneLioListItemView : CommonTangibleView, IDataContextType, IViewResult<string>, IToggleContent
    {
        Type IDataContextType.DataContextType => typeof(WelneLioListItemModel);

        /// <summary>
        /// The result is the model's Name; it is a cast, so DataContext must be a
        /// WelneLioListItemModel.
        /// </summary>
        public string Result => ((WelneLioListItemModel)DataContext).Name;

        /// <summary>
        /// The selection test reads this to see which item a SelectableCollection has marked as
        /// selected.
        /// </summary>
        public bool IsOn { get; set; }
    }

    public class ViewTests
    {
        /// <summary>
        /// Service and DerivedService exist so that a lookup by the derived type can be checked.
        /// </summary>
        private class Service
        {
        }

        private class DerivedService : Service
        {
        }

        /// <summary>
        /// worldPositionStays is false, so the child keeps its local transform values under the new
        /// parent.
        /// </summary>
        private static T Create<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Reads each item view's model Name in the order of list.Items.
        /// </summary>
        private static string[] Names(Selector list) =>
            list.Items.Select(x => ((WelneLioListItemModel)x.GetComponent<CommonView>().DataContext).Name).ToArray();

        [Fact]
        public void TheDataBagIsFoundThroughParents()
        {
            Engine.Reset();
            var page = Create<CommonView>("Page");
            var panel = Create<CommonView>("Panel", page.transform);
            // A bare GameObject between panel and view checks that the lookup passes over nodes
            // that have no CommonView.
            var plain = new GameObject("Plain");
            plain.transform.SetParent(panel.transform, false);
            var view = Create<CommonView>("View", plain.transform);
            var service = new DerivedService();
            var camera = page.transform;

            page.SetDataBagValue(service);
            // A keyed value is found only by its key, which is why looking up Other on the page
            // gives null.
            page.SetDataBagValue("SpriteStudioCameraView", camera);
            panel.SetDataBagValue(42);

            Assert.Same(service, view.GetDataBagValue<DerivedService>());
            Assert.Same(camera, view.GetDataBagValue<Transform>("SpriteStudioCameraView"));
            // A type lookup finds 42 on panel; no node holds a string, so that lookup gives null.
            Assert.Equal(42, view.GetDataBagValue<int>());
            Assert.Null(view.GetDataBagValue<string>());
            Assert.Null(page.GetDataBagValue<Transform>("Other"));

            // The nearest node wins, and a node does not see values set below it.
            var near = new DerivedService();
            panel.SetDataBagValue(near);
            Assert.Same(near, view.GetDataBagValue<DerivedService>());
            Assert.Same(service, page.GetDataBagValue<DerivedService>());
        }

        [Fact]
        public void DataContextChangesRenewTheirDisposablesAndPassOnPropertyChanges()
        {
            Engine.Reset();
            var view = Create<CommonView>("View");
            var first = new WelneLioListItemModel("a");
            var second = new WelneLioListItemModel("b");
            var changes = 0;
            var properties = 0;
            view.DataContextChanged.Subscribe(_ => changes++);
            view.SourcePropertyChangedEvent.Subscribe(x => properties += x.EventArgs.PropertyName == "Name" ? 1 : 0);

            view.DataContext = first;
            // The first context's disposables are kept so that the test can check they are
            // disposed when the context changes.
            var firstDisposables = view.DataContextDisposables;
            first.Rename();
            view.DataContext = second;
            // This Rename comes after the switch and must not reach the view, so properties counts
            // only first's earlier change and second's change, 2 in all.
            first.Rename();
            second.Rename();

            Assert.Equal(2, changes);
            Assert.Equal(2, properties);
            Assert.True(firstDisposables.IsDisposed);
            Assert.Equal((1, 1), (first.AttachCount, first.DetachCount));
            // first is attached once and detached on the switch. second stays attached until the
            // view is destroyed and a frame has passed.
            Assert.Equal((1, 0), (second.AttachCount, second.DetachCount));

            UnityEngine.Object.Destroy(view.gameObject);
            Engine.Frame();
            Assert.Equal(1, second.DetachCount);
        }

        [Fact]
        public void AListViewShowsOneItemViewPerModelAndFollowsTheCollection()
        {
            Engine.Reset();
            var list = Create<ListView>("List");
            var models = new ObservableCollection<WelneLioListItemModel> { new WelneLioListItemModel("a"), new WelneLioListItemModel("b") };
            var itemsWhenChanged = -1;
            // The count read inside DataContextChanged is 2, which shows the item views exist
            // before subscribers hear of the change.
            list.DataContextChanged.Subscribe(_ => itemsWhenChanged = list.Items.Count());

            list.DataContext = models;
            Assert.Equal(2, itemsWhenChanged);
            Assert.Equal(new[] { "a", "b" }, Names(list));
            Assert.All(list.Items, x => Assert.Same(list.transform, x.transform.parent));
            Assert.Same(models, list.ItemsSource);

            models.Insert(1, new WelneLioListItemModel("c"));
            models.Add(new WelneLioListItemModel("d"));
            // Insert and Add put new item views at the matching positions without rebuilding the
            // others.
            Assert.Equal(new[] { "a", "c", "b", "d" }, Names(list));

            var removedView = list.Items.First().GetComponent<CommonView>();
            models.RemoveAt(0);
            // The removed item's view is destroyed only once this frame has run.
            Engine.Frame();
            Assert.Equal(new[] { "c", "b", "d" }, Names(list));
            // A destroyed engine object compares equal to null, so == null is the check here, not
            // Assert.Null.
            Assert.True(removedView == null);

            // A plain array replaces the observable collection. After a frame only one child
            // transform is left, so all the old item views are gone.
            list.DataContext = new[] { new WelneLioListItemModel("x") };
            Engine.Frame();
            Assert.Equal(new[] { "x" }, Names(list));
            Assert.Single(list.transform.Cast<Transform>());
        }

        [Fact]
        public void AClickedItemGivesItsModelAndItsResult()
        {
            Engine.Reset();
            var list = Create<ListView>("List");
            list.DataContext = new[] { new WelneLioListItemModel("a"), new WelneLioListItemModel("b") };
            object clicked = null;
            string result = null;
            list.ItemClicked.Subscribe(m => clicked = m);
            list.SubscribeResult<string>(x => result = x);

            // Naming the item's GameObject lets Engine.Tap find it, and the frame runs before the
            // tap.
            list.Items.ElementAt(1).name = "Second";
            Engine.Frame();
            Assert.True(Engine.Tap("Second"));

            Assert.Equal("b", ((WelneLioListItemModel)clicked).Name);
            // One click gives both the model through ItemClicked and its Name through the
            // IViewResult result.
            Assert.Equal("b", result);
        }

        [Fact]
        public void AClickOverASelectableCollectionSelectsOneItem()
        {
            Engine.Reset();
            var list = Create<ListView>("List");
            var models = new[] { new WelneLioListItemModel("a"), new WelneLioListItemModel("b"), new WelneLioListItemModel("c") };
            var selectable = new SelectableCollection<WelneLioListItemModel>(models, true);
            // The index is set before the collection is bound, and the views still start with the
            // first toggle on.
            selectable.SelectedIndex = 0;
            list.DataContext = selectable;
            bool[] Toggles() => list.Items.Select(x => x.GetComponent<WelneLioListItemView>().IsOn).ToArray();
            Assert.Equal(new[] { true, false, false }, Toggles());

            list.Items.ElementAt(2).name = "Third";
            Engine.Frame();
            Engine.Tap("Third");

            Assert.Same(models[2], selectable.SelectedItem);
            // Selecting the third item turns the first one off, so only one item is on at a time.
            Assert.Equal(new[] { false, false, true }, Toggles());
        }

        [Fact]
        public void AContentControlShowsTheViewOfItsModel()
        {
            Engine.Reset();
            var content = Create<ContentControl>("Content");
            var model = new WelneLioListItemModel("a");

            content.DataContext = model;
            var view = content.GetComponentInChildren<WelneLioListItemView>();
            Assert.Same(model, view.DataContext);

            var next = new WelneLioListItemModel("b");
            content.DataContext = next;
            // A new model of the same type reuses the existing view and only changes its
            // DataContext.
            Assert.Same(view, content.GetComponentInChildren<WelneLioListItemView>());
            Assert.Same(next, view.DataContext);

            content.DataContext = null;
            Engine.Frame();
            // A null context removes the view once a frame has run.
            Assert.Null(content.GetComponentInChildren<WelneLioListItemView>());
        }
    }
}
