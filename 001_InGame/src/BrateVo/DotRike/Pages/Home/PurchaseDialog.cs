/*
 * Shows a confirmation dialog for buying one product with gold, with medals or through an in-app
 * purchase, and closes it with true once a purchase succeeds. Binding reads a PurchaseDialogModel,
 * fills the description and price texts, and registers gamepad and button handlers; each handler
 * starts a coroutine as a fire-and-forget task. The gold and medal paths first compare the balance
 * with the price, then ask a Yes/Cancel question showing the balance before and after, and only
 * then ask the model to deduct. The IAP path delegates to IAPManager and treats an empty result
 * string as success. Every successful path ends in PurchaseCompleted.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using BrateVo.DotRike.Dialog;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using BrateVo.DotRike.ResourceModel;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(PurchaseDialogModel))]
    public class PurchaseDialog : ResultDialogBase<bool>, IDataContextType, IDialogUser, IComposite, IAudioConsumer
    {
        [SerializeField] Text _descriptionText;
        [SerializeField] GameObject _buyGoldGroup;
        [SerializeField] Text _buyGoldHeaderText;
        [SerializeField] Text _buyGoldPriceText;
        [SerializeField] CommonButton _buyGoldButton;
        [SerializeField] GameObject _buyMedalGroup;
        [SerializeField] Text _buyMedalHeaderText;
        [SerializeField] Text _buyMedalPriceText;
        [SerializeField] CommonButton _buyMedalButton;
        [SerializeField] GameObject _buyIAPGroup;
        [SerializeField] Text _buyIAPHeaderText;
        [SerializeField] Text _buyIAPPriceText;
        [SerializeField] CommonButton _buyIAPButton;
        [SerializeField] CommonButton _closeButton;

        #region IDataContextTypeの実装

        Type IDataContextType.DataContextType => typeof(PurchaseDialogModel);

        public PurchaseDialogModel ViewModel => (PurchaseDialogModel)DataContext;

        #endregion

        /// <summary>
        /// Fills the view from the model and wires the handlers, adding each one to
        /// DataContextDisposables so it belongs to the current data context. The description is the
        /// confirmation format applied to the product name, then a newline only when the master has
        /// a description, then that description and the extra DescriptionText. For example, format
        /// "Buy {0}?", name "Sword" and description "Sharp" give "Buy Sword?\nSharp" followed by
        /// DescriptionText.
        /// </summary>
        private void SetBindingThis(PurchaseDialogModel value)
        {
            var master = value.ProductMaster;
            var iap = this.GetDataBagValue<IAPManager>();
            _descriptionText.text =
                string.Format(value.ConfirmationTextFormat, master.Name)  +
                (string.IsNullOrEmpty(master.Description) ? "" : "\n") +
                master.Description +
                value.DescriptionText;

            // The B button and the close button both close the dialog through Close() with no
            // result argument.
            var gamePad = this.GetDataBagValue<GamePadController>();
            gamePad.ClickButtonDown(
                GamePadController.ButtonType.B,
                _closeButton,
                DataContextDisposables,
                () => Close());

            // The IAP price text and handler are set up in every case; only the group's visibility
            // depends on CanBuyIAP. The result text is formatted from the master name when the
            // button is pressed.
            _buyIAPPriceText.text = iap.GetLocalizedPriceString(master.Id);
            gamePad.ClickButtonDown(
                GamePadController.ButtonType.X,
                _buyIAPButton,
                DataContextDisposables,
                () =>
                {
                    var resultText = string.Format(value.ResultTextFormat, master.Name);
                    TaskHelper.StartCoroutine(BuyIAPIterator(master, iap, resultText)).FireAndForget();
                });
            _buyIAPGroup.SetActive(value.CanBuyIAP);

            // Without an in-game price, the gold and medal groups keep their current active state.
            // With a price, exactly one of them is shown and Y or its button starts that purchase.
            // Any discriminator other than Gold is cast to PriceMedal.
            if (master.Price != null)
            {
                if (master.Price.Discriminator == PriceType.Gold)
                {
                    _buyGoldGroup.SetActive(true);
                    _buyMedalGroup.SetActive(false);
                    _buyGoldPriceText.text = ((PriceGold)master.Price).Value.ToSeparateString();
                    gamePad.ClickButtonDown(
                        GamePadController.ButtonType.Y,
                        _buyGoldButton,
                        DataContextDisposables,
                        () => TaskHelper.StartCoroutine(BuyGoldIterator(value, master)).FireAndForget());
                }
                else
                {
                    _buyMedalGroup.SetActive(true);
                    _buyGoldGroup.SetActive(false);
                    var medalValue = (PriceMedal)master.Price;
                    _buyMedalPriceText.text = medalValue.Value.ToSeparateString();

                    // The medal purchase runs through the static BuyMedalAsync. This dialog's
                    // completion callback logs an analytics event and then closes through
                    // PurchaseCompleted, returning an already completed task.
                    gamePad.ClickButtonDown(
                        GamePadController.ButtonType.Y,
                        _buyMedalButton,
                        DataContextDisposables,
                        () => BuyMedalAsync(
                            value.ProductModel,
                            master,
                            this.GetDialogGroup(),
                            () => {
                                Analytics.CustomEvent("PurchaseWithMedal " + master.Id);
                                PurchaseCompleted(string.Format(
                                    value.ResultTextFormat,
                                    master.Name));
                                return Task.CompletedTask;
                            }).FireAndForget());
                }
            }
        }

        /// <summary>
        /// Rebinds whenever the data context changes to a non-null model. It also binds at once if
        /// a model is already set, so the view is filled whether the context arrives before or
        /// after start.
        /// </summary>
        private void OnStart()
        {
            this.DataContextChanged.Subscribe(dc =>
            {
                // バインド変更イベントの時にnullの場合、即抜けする
                if (ViewModel == null)
                {
                    return;
                }

                SetBindingThis(ViewModel);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case "ProductMaster":
                        break;
                    case "Description":
                        break;
                }
            });

            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
            }
        }

        /// <summary>
        /// OnStart runs after the base start; the header texts, button labels and the close
        /// button's cancel sound are fixed and do not depend on the model.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();

            _buyGoldHeaderText.text = TermDefinition.Common.BuyWithGold;
            _buyMedalHeaderText.text = TermDefinition.PurchaseDialog.BuyMedal;
            _buyIAPHeaderText.text = TermDefinition.PurchaseDialog.BuyIAP;
            _buyGoldButton.Label = TermDefinition.PurchaseDialog.BuyGoldButtonLabel;
            _buyMedalButton.Label = TermDefinition.PurchaseDialog.BuyGoldButtonLabel;
            _buyIAPButton.Label = TermDefinition.PurchaseDialog.BuyIAPButtonLabel;
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
        }

        #region Buy

        /// <summary>
        /// Gold purchase flow. If the balance is short, the not-enough-gold message is shown
        /// without waiting and the coroutine ends. Example: with gold 1,000 and price 300, the
        /// question shows 300 in the system message colour, 1,000 as current and 700 as remaining.
        /// Yielding the dialog task waits until it closes, and a false result (Cancel) ends
        /// quietly. PurchaseWithGold can still return false after the user confirms, and then the
        /// same message is shown.
        /// </summary>
        private IEnumerator BuyGoldIterator(PurchaseDialogModel value, ProductMaster master)
        {
            var price = (PriceGold)master.Price;
            if (value.Gold < price.Value)
            {
                this.GetDialogGroup().ShowAsync(TermDefinition.Common.NotEnoughGoldMessage).FireAndForget();
                yield break;
            }

            var priceText = price.Value.ToSeparateString().ToRichText(ColorConstants.SystemMessageColor);
            var afterGold = (value.Gold - price.Value).ToSeparateString();
            var message = string.Format(
                TermDefinition.PurchaseDialog.BuyGoldMessageFormat,
                priceText, value.Gold.ToSeparateString(), afterGold);
            var t = this.GetDialogGroup().ShowAsync(message, CommonDialogMode.YesCancel);
            yield return t;
            if (!t.Result) yield break;

            if (value.PurchaseWithGold())
            {
                PurchaseCompleted(string.Format(value.ResultTextFormat, master.Name));
            }
            else
            {
                this.GetDialogGroup().ShowAsync(TermDefinition.Common.NotEnoughGoldMessage).FireAndForget();
            }
        }

        /// <summary>
        /// This overload takes the price from the master, cast to PriceMedal, and passes the master
        /// on, so the deduction is made by product.
        /// </summary>
        public static Task BuyMedalAsync(ProductModel model, ProductMaster master, DialogGroup dialogGroup, Func<Task> purchaseCompleted)
        {
            return TaskHelper.StartCoroutine(BuyMedalIterator(model, master, (PriceMedal)master.Price, dialogGroup, purchaseCompleted));
        }
        /// <summary>
        /// This overload passes a null master with a bare price, so PurchaseWithMedal deducts by
        /// price instead of by product.
        /// </summary>
        public static Task BuyMedalAsync(ProductModel model, PriceMedal price, DialogGroup dialogGroup, Func<Task> purchaseCompleted)
        {
            return TaskHelper.StartCoroutine(BuyMedalIterator(model, null, price, dialogGroup, purchaseCompleted));
        }
        /// <summary>
        /// Follows the same check, confirm and deduct steps as the gold flow, but against
        /// model.Medal.Item. Because the method is static, it reports through the DialogGroup
        /// passed in. On success it waits for the task returned by purchaseCompleted before it
        /// finishes.
        /// </summary>
        private static IEnumerator BuyMedalIterator(ProductModel model, ProductMaster master, PriceMedal price,
            DialogGroup dg, Func<Task> purchaseCompleted)
        {
            if (model.Medal.Item < price.Value)
            {
                dg.ShowAsync(TermDefinition.PurchaseDialog.NotEnoughMedalMessage).FireAndForget();
                yield break;
            }

            var priceText = price.Value.ToSeparateString().ToRichText(ColorConstants.SystemMessageColor);
            var afterGold = (model.Medal.Item - price.Value).ToSeparateString();
            var message = string.Format(
                TermDefinition.PurchaseDialog.BuyMedalMessageFormat,
                priceText, model.Medal.Item.ToSeparateString(), afterGold);
            var t = dg.ShowAsync(message, CommonDialogMode.YesCancel);
            yield return t;
            if (!t.Result) yield break;

            if (PurchaseDialogModel.PurchaseWithMedal(model, master, price))
            {
                yield return purchaseCompleted();
            }
            else
            {
                dg.ShowAsync(TermDefinition.PurchaseDialog.NotEnoughMedalMessage).FireAndForget();
            }
        }

        /// <summary>
        /// For consumable products it first waits for a warning dialog to close; that dialog's
        /// result is not checked, so the purchase always continues. It then waits on
        /// BuyProductAsync. A null or empty string means success; any other string is shown as the
        /// message and the dialog stays open.
        /// </summary>
        private IEnumerator BuyIAPIterator(ProductMaster master, IAPManager iap, string resultText)
        {
            if (master.ProductType == ProductType.Consumable)
            {
                yield return this.GetDialogGroup().ShowAsync(string.Format(TermDefinition.PurchaseDialog.WarningAboutConsumableFormat, master.Name));
            }

            var t = iap.BuyProductAsync(master.Id);
            yield return t;
            if (string.IsNullOrEmpty(t.Result))
            {
                PurchaseCompleted(resultText);
            }
            else
            {
                yield return this.GetDialogGroup().ShowAsync(t.Result);
            }
        }

        /// <summary>
        /// Closes with true first. Then, only when the message is non-empty, it plays the checkout
        /// sound and shows the message without waiting.
        /// </summary>
        private void PurchaseCompleted(string message)
        {
            Close(true);
            if (!string.IsNullOrEmpty(message))
            {
                this.Play(SoundEffects.EffectMoneyCheckOut);
                this.GetDialogGroup().ShowAsync(message).FireAndForget();
            }
        }

        #endregion
    }
}
