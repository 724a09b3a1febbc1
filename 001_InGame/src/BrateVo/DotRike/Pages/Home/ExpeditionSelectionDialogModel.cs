/*
 * Backs the expedition selection dialog. It builds one content model per expedition master and
 * mirrors the expedition model's ticket count into a bindable property. That mirroring starts only
 * when the model is first attached.
 */
using System;
using System.Linq;
using WelneLio.ComponentModel;
using BrateVo.DotRike.Game.Children;

namespace BrateVo.DotRike.Pages.Home
{
    public class ExpeditionSelectionDialogModel : DisposeOnDetachingBindableBase
    {
        /// <summary>
        /// The event args are created once and reused on every change notification, so raising one
        /// allocates nothing.
        /// </summary>
        private static readonly System.ComponentModel.PropertyChangedEventArgs ExpeditionTicketProperty = new System.ComponentModel.PropertyChangedEventArgs(nameof(ExpeditionTicket));
        private static readonly System.ComponentModel.PropertyChangedEventArgs ContentModelsProperty = new System.ComponentModel.PropertyChangedEventArgs(nameof(ContentModels));

        /// <summary>
        /// Holds the backing fields so that SetProperty can take them by ref through the _value
        /// field.
        /// </summary>
        private struct NotifyRecord
        {
            public int ExpeditionTicket;
            public ExpeditionSelectionContentModel[] ContentModels;
        }

        private ExpeditionModel _model;
        private NotifyRecord _value;

        /// <summary>
        /// Read from the expedition model on every access; no change notification is raised for it
        /// from this class.
        /// </summary>
        public int CompleteInstantlyRemainingCount => _model.GetCompleteInstantlyRemainingCount();

        public ExpeditionSelectionDialogModel(
            ExpeditionModel expeditionModel,
            MasterRepository masters)
        {
            _model = expeditionModel;
            // Content models follow the order of masters.Expeditions and all share the same
            // expedition model.
            ContentModels = masters.Expeditions.Select(x => new ExpeditionSelectionContentModel(x, _model)).ToArray();
        }

        public bool IsUnlocked(int expeditionId)
        {
            return _model.IsUnlocked(expeditionId);
        }

        protected override void OnFirstAttaching()
        {
            base.OnFirstAttaching();
            // The subscription is registered first and the current value is seeded afterwards, so
            // no change is missed in between. Until the model is first attached, ExpeditionTicket
            // stays at 0.
            Disposables.Add(_model.ExpeditionTicketChanged.Subscribe(x =>
            {
                ExpeditionTicket = x;
            }));
            ExpeditionTicket = _model.ExpeditionTicket;
        }

        #region Bindings

        public int ExpeditionTicket
        {
            get => _value.ExpeditionTicket;
            set => SetProperty(ref _value.ExpeditionTicket, value, ExpeditionTicketProperty);
        }

        public ExpeditionSelectionContentModel[] ContentModels
        {
            get => _value.ContentModels;
            set => SetProperty(ref _value.ContentModels, value, ContentModelsProperty);
        }

        #endregion
    }
}
