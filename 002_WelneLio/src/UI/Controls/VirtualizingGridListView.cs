using System;
using System.Collections.Generic;
using System.Reactive.Linq;

namespace WelneLio.UI.Controls
{
    /// <summary>
    /// A list for long collections that recycles its item views: views of models that leave the
    /// list are hidden and kept, and the next model of the same view class takes one of them
    /// instead of a new view being made.
    /// </summary>
    public class VirtualizingGridListView : Selector
    {
        private readonly Dictionary<Type, Stack<CommonView>> _pool = new Dictionary<Type, Stack<CommonView>>();

        public ObservableEvent<EventPattern<ItemClickEventArgs>> ItemClicked =>
            new ObservableEvent<EventPattern<ItemClickEventArgs>>(ItemViewClicked.Select(x => new EventPattern<ItemClickEventArgs>(this, new ItemClickEventArgs(x.DataContext))));

        protected override CommonView CreateItemView(Type viewType)
        {
            if (_pool.TryGetValue(viewType, out var pooled))
            {
                while (pooled.Count > 0)
                {
                    var view = pooled.Pop();
                    if (view == null) continue;
                    view.gameObject.SetActive(true);
                    return view;
                }
            }
            return base.CreateItemView(viewType);
        }

        protected override void ReleaseItemView(CommonView view)
        {
            view.gameObject.SetActive(false);
            var viewType = view.GetType();
            if (!_pool.TryGetValue(viewType, out var pooled))
            {
                pooled = new Stack<CommonView>();
                _pool.Add(viewType, pooled);
            }
            pooled.Push(view);
        }
    }
}
