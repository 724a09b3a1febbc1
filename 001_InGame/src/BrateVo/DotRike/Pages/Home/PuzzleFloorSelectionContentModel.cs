/*
 * Bindable model for one floor button. The floor number is fixed at construction, and IsLocked is
 * a change-notifying property stored in a private struct that raises a cached
 * PropertyChangedEventArgs.
 */
using System.ComponentModel;
using WelneLio.ComponentModel;
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages.Home
{
    public class PuzzleFloorSelectionContentModel : DisposeOnDetachingBindableBase
    {
        #region PropertyChangedEventArgs

        static readonly PropertyChangedEventArgs IsLockedProperty = new PropertyChangedEventArgs("IsLocked");

        #endregion

        private struct NotifyRecord
        {
            public bool IsLocked;
        }

        private NotifyRecord _value;

        public int FloorNumber { get; private set; }

        public PuzzleFloorSelectionContentModel(int floorNumber, bool isLocked)
        {
            FloorNumber = floorNumber;
            // Assigned through the property, so the initial value also goes through SetProperty.
            IsLocked = isLocked;
        }

        public bool IsLocked
        {
            get => _value.IsLocked;
            set => SetProperty(ref _value.IsLocked, value, IsLockedProperty);
        }
    }
}
