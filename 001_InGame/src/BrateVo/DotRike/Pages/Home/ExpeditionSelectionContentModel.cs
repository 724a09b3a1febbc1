/*
 * Wraps an expedition master for the selection list and keeps IsLocked in step with the expedition
 * model's unlock state.
 */
using System;
using GeneratedCommon.Data;
using WelneLio.ComponentModel;
using BrateVo.DotRike.Game.Children;
using WelneLio.Inventories;
using System.ComponentModel;
using UniRx;

namespace BrateVo.DotRike.Pages.Home
{
    public class ExpeditionSelectionContentModel : DisposeOnDetachingBindableBase
    {
        private NotifyRecord _value;

        public ExpeditionMaster Master { get; private set; }

        public ExpeditionSelectionContentModel(ExpeditionMaster master, ExpeditionModel model)
        {
            Master = master;
            IsLocked = !model.IsUnlocked(master.Id);
            // Any unlock change re-checks this master's id, whichever record changed. For example,
            // unlocking another expedition just assigns the same value again.
            Disposables.Add(model.UnlockedChanged.Subscribe((IInventoryItemChangedArg<ActionRecordExpedition> _) => IsLocked = !model.IsUnlocked(master.Id)));
        }

        public bool IsLocked
        {
            get { return _value.IsLocked; }
            set { SetProperty(ref _value.IsLocked, value, IsLockedProperty); }
        }
        /// <summary>
        /// The cached event args are passed to SetProperty on each change instead of a new
        /// instance.
        /// </summary>
        private static readonly PropertyChangedEventArgs IsLockedProperty = new PropertyChangedEventArgs("IsLocked");

        private struct NotifyRecord
        {
            public bool IsLocked;
        }
    }
}
