using System;

namespace WelneLio.UI.Controls
{
    public class ItemClickEventArgs : EventArgs
    {
        /// <summary>
        /// The model of the clicked item.
        /// </summary>
        public object Item { get; }

        public ItemClickEventArgs(object item)
        {
            Item = item;
        }
    }
}
