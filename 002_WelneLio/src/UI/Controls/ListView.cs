using System;
using System.Reactive.Linq;

namespace WelneLio.UI.Controls
{
    /// <summary>
    /// A list of item views, one per model of its DataContext collection.
    /// </summary>
    public class ListView : Selector
    {
        /// <summary>
        /// The model of the clicked item. Typed dynamic, so handlers read its members directly.
        /// </summary>
        public ObservableEvent<dynamic> ItemClicked => new ObservableEvent<dynamic>(ItemViewClicked.Select(x => x.DataContext));

        /// <summary>
        /// Calls the action with the result of each clicked item view that gives a T.
        /// </summary>
        public IDisposable SubscribeResult<T>(Action<T> onResult)
        {
            return ItemViewClicked.OfType<IViewResult<T>>().Subscribe(x => onResult(x.Result));
        }
    }
}
