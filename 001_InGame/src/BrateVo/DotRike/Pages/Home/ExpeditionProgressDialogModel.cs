/*
 * Feeds the progress dialog from a current expedition. The name and character are read through on
 * each access, while the remaining time is copied into a notifying ReminderTime once a second
 * after the model is first attached.
 */
using System;
using WelneLio.ComponentModel;
using System.ComponentModel;

namespace BrateVo.DotRike.Pages.Home
{
    public class ExpeditionProgressDialogModel : DisposeOnDetachingBindableBase
    {
        private CurrentExpedition _currentExpedition;
        private NotifyRecord _value;

        public string ExpeditionName
        {
            // No change is raised for this value, so readers get the master's name at the time
            // they ask.
            get { return _currentExpedition.ExpeditionMaster.Name; }
        }
        public ExpeditionCharacter ExpeditionCharacter
        {
            get { return _currentExpedition.Character; }
        }

        public ExpeditionProgressDialogModel(CurrentExpedition currentExpedition)
        {
            _currentExpedition = currentExpedition;
        }

        protected override void OnFirstAttaching()
        {
            base.OnFirstAttaching();
            // Until the first update runs, ReminderTime holds TimeSpan.Zero, its default value.
            AddIntervalUpdate(UpdateLoop, TimeSpan.FromSeconds(1));
        }

        void UpdateLoop()
        {
            ReminderTime = _currentExpedition.RemainingTime;
        }

        public TimeSpan ReminderTime
        {
            get { return _value.ReminderTime; }
            set { SetProperty(ref _value.ReminderTime, value, ReminderTimeProperty); }
        }
        private static readonly PropertyChangedEventArgs ReminderTimeProperty = new PropertyChangedEventArgs("ReminderTime");

        private struct NotifyRecord
        {
            public TimeSpan ReminderTime;
        }
    }
}
