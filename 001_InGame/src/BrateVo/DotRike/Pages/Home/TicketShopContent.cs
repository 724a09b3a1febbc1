/*
 * List cell for one expedition ticket product. When its TicketShopContentModel arrives, it fills
 * the name, the optional sales copy, the store price and the ticket icon; later property changes
 * do not update the cell.
 */
namespace BrateVo.DotRike.Pages.Home
{
    using BrateVo.DotRike.UI;
    using UnityEngine;
    using UnityEngine.UI;
    using WelneLio;
    using WelneLio.UI.Controls;
    using System;

    [DataContextType(typeof(TicketShopContentModel))]
    public class TicketShopContent : CommonButton, IDataContextType
    {
        #region Type fields

        [SerializeField]
        Image _thumbnaiImage;

        [SerializeField]
        Text _nameText;

        [SerializeField]
        Text _salesText;

        [SerializeField]
        Text _priceText;

        Type IDataContextType.DataContextType => typeof(TicketShopContentModel);

        /// <summary>
        /// Null unless the context is a TicketShopContentModel, and in that case no binding is
        /// applied.
        /// </summary>
        public TicketShopContentModel ViewModel => this.DataContext as TicketShopContentModel;

        #endregion


        #region Type bindings

        private void SetBindingThis(TicketShopContentModel value)
        {
            _nameText.text = value.Master.ProductMaster.Name;

            // The sales text is only switched on when copy exists; empty copy leaves the text
            // object in whatever active state it already had.
            if (!string.IsNullOrEmpty(value.Master.SalesCopy))
            {
                _salesText.gameObject.SetActive(true);
                _salesText.text = value.Master.SalesCopy;
            }

            var iapManager = this.GetDataBagValue<IAPManager>();
            // The price comes from IAPManager's localized string for the product id, not from
            // master data.
            _priceText.text = iapManager.GetLocalizedPriceString(value.Master.ProductMaster.Id);

            _thumbnaiImage.SetItemIcon(ItemCategoryType.Ticket);
        }

        #endregion


        #region Type events

        private void OnStart()
        {
            // Each new non-null context rebinds every field.
            DataContextChanged.Subscribe(dc =>
            {
                var viewModel = this.ViewModel;
                if (viewModel == null)
                {
                    return;
                }

                SetBindingThis(viewModel);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    // A Master change needs no work, because Master is assigned only in the
                    // model's constructor.
                    case nameof(this.ViewModel.Master):
                        break;

                    default:
                        break;
                }
            });

            var viewModel = this.ViewModel;
            if (viewModel != null)
            {
                SetBindingThis(viewModel);
            }

        }

        protected override void StartInternal()
        {
            base.StartInternal();

            this.OnStart();
        }
        #endregion

    }


}
