/*
 * View model for one medal-detail button. Index is fixed at construction and never notifies, while
 * IsWatched is the only notifying property. IsWatched is stored in NotifyRecord and set through
 * SetProperty, so changing it can update a bound MedalDetailButtonContent.
 */
using System.ComponentModel;
using WelneLio.ComponentModel;
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages.Home
{
    public partial class MedalDetailButtonContentModel : DisposeOnDetachingBindableBase
    {
        public int Index { get; private set; }

        public MedalDetailButtonContentModel(bool isWatched, int index)
        {
            // IsWatched goes through the notifying setter even here, before any view is attached.
            IsWatched = isWatched;
            Index = index;
        }
    }

    public partial class MedalDetailButtonContentModel
    {
        static readonly PropertyChangedEventArgs IsWatchedProperty = new PropertyChangedEventArgs("IsWatched");
        

        /// <summary>
        /// IsWatched's backing field lives here so SetProperty can take it by ref.
        /// </summary>
        private struct NotifyRecord
        {
            public bool IsWatched;
        }

        NotifyRecord _value;

        public bool IsWatched
        {
            get { return _value.IsWatched; }
            set { SetProperty(ref _value.IsWatched, value, IsWatchedProperty); }
        }
    }
}
