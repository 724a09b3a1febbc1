/*
 * Confirms the sale of a set of items. It lists each item through a ListView of
 * HomeItemSellingContentModel rows, shows the total price, and closes with true to sell or false
 * to cancel. Gamepad A or the OK button confirms; B or Cancel closes with false. When any listed
 * item is equipped, confirming first opens a second dialog through the dialog group and closes
 * with that dialog's answer. Bindings follow the usual pattern of context change, property change
 * and an initial push at start.
 */
using System.Collections;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using TaskNavigation.Navigatables.Dialogs;
using BrateVo.DotRike.UI;
using System.ComponentModel;
using BrateVo.DotRike.Game;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using GeneratedCommon.Tasks;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(HomeItemSellingDialogModel))]
    public partial class HomeItemSellingDialog : ResultDialogBase<bool>, IDataContextType, IDialogUser, IComposite
    {
        [SerializeField]
        Text _titleText;
        [SerializeField]
        Text _descriptionText;
        [SerializeField]
        ListView _contentListView;
        [SerializeField]
        Text _priceHeaderText;
        [SerializeField]
        Text _priceText;
        [SerializeField]
        CommonButton _cancelButton;
        [SerializeField]
        CommonButton _okButton;

        System.Type IDataContextType.DataContextType
        {
            get { return typeof(HomeItemSellingDialogModel); }
        }

        public HomeItemSellingDialogModel ViewModel
        {
            get { return (HomeItemSellingDialogModel)DataContext; }
        }
        
        /// <summary>
        /// Runs for each new data context. The button handlers go into DataContextDisposables
        /// rather than Disposables, and the total price text is written only here.
        /// </summary>
        void SetBindingThis(HomeItemSellingDialogModel value)
        {
            _priceText.text = $"{value.TotalPrice.ToSeparateString()}G";

            var gamePad = this.GetDataBagValue<GamePadController>();
            gamePad.ClickButtonDown(GamePadController.ButtonType.A, _okButton, DataContextDisposables, () =>
            {
                // For the equipped case the coroutine is fired and left running, so this dialog
                // stays open until the confirmation returns.
                if (value.ContainsEquippedItem)
                {
                    TaskHelper.StartCoroutine(ConfirmIterator()).FireAndForget();
                }
                else
                {
                    Close(true);
                }
            });
            gamePad.ClickButtonDown(GamePadController.ButtonType.B, _cancelButton, DataContextDisposables, () =>
            {
                Close(false);
            });
        }

        /// <summary>
        /// The array becomes the list view's data context, giving one row per model.
        /// </summary>
        void SetContentModels(HomeItemSellingContentModel[] value)
        {
            _contentListView.DataContext = value;
        }

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
                    {
                        if (ViewModel == null)
                        {
                            return;
                        }

                        SetBindingThis(ViewModel);
                SetContentModels(ViewModel?.ContentModels);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
                    {
                        switch (value.EventArgs.PropertyName)
                        {
                            case "ContentModels":
                                SetContentModels(ViewModel?.ContentModels);
                        break;
                    case "TotalPrice":
                        break;
                }
            });

            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetContentModels(ViewModel?.ContentModels);
            }
        }

        /// <summary>
        /// Static labels are set after OnStart has wired the bindings.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();

            OnStart();
            _titleText.text = TermDefinition.HomeItemSellingDialog.Title;
            _descriptionText.text = TermDefinition.ConfirmSellItemsDialog.Description;
            _priceHeaderText.text = TermDefinition.ConfirmSellItemsDialog.TotalSellingPrice;
            _okButton.Label = TermDefinition.Common.Ok;
            _cancelButton.Label = TermDefinition.Common.Cancel;
        }

        /// <summary>
        /// The confirmation task's bool becomes this dialog's result, so declining the warning
        /// closes the same way as Cancel.
        /// </summary>
        IEnumerator ConfirmIterator()
        {
            var t = this.GetDialogGroup().ShowAsync(TermDefinition.ConfirmSellItemsDialog.ConfirmEquipped);
            yield return t;
            Close(t.Result);
        }
    }
}
