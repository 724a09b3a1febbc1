namespace BrateVo.DotRike.Views
{
    using WelneLio;
    using WelneLio.UI.Controls;
    using System;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// 図鑑DocumentItemDetailView component.
    /// </summary>
    [DataContextTypeAttribute(typeof(DocumentItemDetailContentModel))]
    public class DocumentItemDetailContent : CommonView, IDataContextType
    {
        [SerializeField]
        private Text _detailText;
        
        System.Type IDataContextType.DataContextType
        {
            get
            {
                return typeof(DocumentItemDetailContentModel);
            }
        }

        /// <summary>
        /// DocumentItemDetailModel view model.
        /// </summary>
        public DocumentItemDetailContentModel ViewModel => (DocumentItemDetailContentModel)DataContext;
        
        private void SetDetailText(string value)
        {
            _detailText.text = value;
        }

        private void OnStart()
        {
            // Bind to the DataContext.
            this.DataContextChanged.Subscribe(dc =>
            {
                // A null DataContext leaves the old text in place.
                if (this.ViewModel == null) return;

                this.SetDetailText(this.ViewModel == null ? null : this.ViewModel.DetailText);
            });

            this.SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case nameof(DocumentItemDetailContentModel.DetailText):
                        this.SetDetailText(this.ViewModel == null ? null : this.ViewModel.DetailText);
                        break;
                }
            });

            // If DataContext has been set at this timing, I believe the first notification of DataContext
            // is delayed due to the delay of the startup sequence.
            // To avoid a held state, initialize with this.ViewModel.
            if (this.ViewModel != null)
            {
                // This sets the text for a model assigned before Start, when DataContextChanged
                // may not have fired yet.
                this.SetDetailText(this.ViewModel == null ? null : this.ViewModel.DetailText);
            }

        }

        /// <summary>
        /// Called when Start Methods.
        /// </summary>
        protected override void StartInternal()
        {
            // The base start runs before the subscriptions.
            base.StartInternal();

            this.OnStart();
        }
    }
}
