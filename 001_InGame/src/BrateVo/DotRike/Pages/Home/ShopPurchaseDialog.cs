/*
 * Confirmation dialog for one shop entry; it closes with true to buy and false to back out. Its
 * ShopPurchaseDialogModel supplies the name, the thumbnail or character preview, the description
 * and the abilities. SetBindingThis picks the gold or medal layout from the master's discriminator
 * and wires the A button to the matching purchase path. The medal path opens a further purchase
 * dialog and closes with true only if that one returns true. Binding follows the shop list's
 * OnStart pattern: subscribe to context and property changes, then bind the current model at once.
 */
using System;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Common.Thumbnail;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(ShopPurchaseDialogModel))]
    public class ShopPurchaseDialog : ResultDialogBase<bool>, IDataContextType
    {
        [SerializeField]
        private Text _titleText;

        [SerializeField]
        private Text _descriptionText;

        [SerializeField]
        protected RenderCharacterView _characterRenderView;

        [SerializeField]
        private Image _thumbnailImage;

        [SerializeField]
        private GameObject _abilityGroup;

        [SerializeField]
        private Text _abilityLabelText;

        [SerializeField]
        private Text _abilityValueText;

        [SerializeField]
        private Text _itemDescriptionText;

        [SerializeField]
        private GameObject _goldGroup;

        [SerializeField]
        private Text _goldLabelText;

        [SerializeField]
        private Text _goldValueText;

        [SerializeField]
        private GameObject _medalGroup;

        [SerializeField]
        private Text _medalLabelText;

        [SerializeField]
        private Text _medalValueText;

        [SerializeField]
        private CommonButton _closeButton;

        [SerializeField]
        private CommonButton _purchaseWithGoldButton;

        [SerializeField]
        private CommonButton _purchaseWithChargeButton;

        Type IDataContextType.DataContextType => typeof(ShopPurchaseDialogModel);

        public ShopPurchaseDialogModel ViewModel => (ShopPurchaseDialogModel)DataContext;

        /// <summary>
        /// For gold entries, A just closes the dialog with true and the caller does the actual buy.
        /// Every other discriminator is handled as a medal entry.
        /// </summary>
        private void SetBindingThis(ShopPurchaseDialogModel value)
        {
            var gamePadController = this.GetDataBagValue<GamePadController>();

            switch (value.Master.Discriminator)
            {
                case ShopMasterType.Gold:
                {
                    var gold = (ShopMasterGold)value.Master;

                    // The price is wrapped in the system message color, and the name uses the
                    // reward item's own colored form.
                    _descriptionText.text = string.Format(TermDefinition.ShopPurchaseDialog.ConfirmPurchaseWithGoldFormat,
                                                          GetPriceColor(gold.SellingPrice.ToSeparateString()),
                                                          value.NameWithColor);

                    _goldGroup.SetActive(true);
                    _medalGroup.SetActive(false);

                    // Shows the player's current gold rather than the price, drawn in the negative
                    // color when it is below the price.
                    _goldValueText.text = GetLackedColor(value.Gold, gold.SellingPrice);

                    gamePadController.ClickButtonDown(GamePadController.ButtonType.A, _purchaseWithGoldButton, Disposables,
                                                      () => Close(true), true);
                }
                    break;
                default:
                {
                    // The medal layout hides the gold group and the gold purchase button, and
                    // shows the medal group and the charge button instead.
                    _goldGroup.SetActive(false);
                    _medalGroup.SetActive(true);

                    _purchaseWithGoldButton.gameObject.SetActive(false);
                    _purchaseWithChargeButton.gameObject.SetActive(true);

                    var medal = (ShopMasterMedal)value.Master;

                    // Both description formats below use this localized store price string.
                    var priceString = this.GetDataBagValue<IAPManager>().GetLocalizedPriceString(medal.ProductMasterId);

                    gamePadController.ClickButtonDown(GamePadController.ButtonType.A, _purchaseWithChargeButton, Disposables, () =>
                                                      {
                                                          // If the item cannot be equipped, the
                                                          // unlocked-character message is shown instead and
                                                          // this dialog stays open.
                                                          if (value.CanEquip() == true)
                                                          {
                                                              var purchaseDialogModel = this.GetDataBagValue<DialogModelFactory>()
                                                                                            .CreatePurchase(medal.ProductMaster,
                                                                                                            TermDefinition.PurchaseDialog.ConfirmPurchaseExpandMessageFormat,
                                                                                                            TermDefinition.ConfirmWatchMovieRewardDialog.ResultTextFormat);

                                                              // Only a true result from the nested purchase dialog
                                                              // closes this one with true; any other outcome
                                                              // leaves it open.
                                                              this.GetDialogGroup().ShowAsync<bool>(purchaseDialogModel).OnSuccess(result => { if (result == true) Close(true); })
                                                                  .FireAndForget();
                                                          }
                                                          else
                                                          {
                                                              this.GetDialogGroup().ShowAsync(TermDefinition.ShopPurchaseDialog.UnlockedCharacter).FireAndForget();
                                                          }
                                                      }, true);

                    // With a medal price, the text gives both the medal amount and the store
                    // price, and the owned medal count is filled in. Without one, only the store
                    // price is shown and the medal value text is left unchanged.
                    if (medal.ProductMaster.Price != null && medal.ProductMaster.Price.Discriminator == PriceType.Medal)
                    {
                        var medalPrice = (PriceMedal)medal.ProductMaster.Price;
                        _descriptionText.text = string.Format(TermDefinition.ShopPurchaseDialog.ConfirmPurchaseWithMedalFormat,
                                                              GetPriceColor(medalPrice.Value.ToSeparateString()),
                                                              GetPriceColor(priceString),
                                                              value.Name);
                        _medalValueText.text = GetLackedColor(value.Medal, medalPrice.Value);
                    }
                    else
                    {
                        _descriptionText.text = string.Format(TermDefinition.ShopPurchaseDialog.ConfirmPurchaseFormat,
                                                              GetPriceColor(priceString),
                                                              value.Name);
                    }
                }
                    break;
            }
        }

        private void SetName(string value)
        {
            _titleText.text = value;
        }

        /// <summary>
        /// A null thumbnail leaves the image unchanged; this is the case for items that get a
        /// character preview instead.
        /// </summary>
        private void SetThumbnail(ItemThumbnailContentModel value)
        {
            if (value == null)
                return;

            _thumbnailImage.SetItemIcon(value.ItemType, value.ImageId);
        }

        private void SetDescription(string value)
        {
            _itemDescriptionText.text = value;
        }

        private void SetAbilityValueText(string value)
        {
            // Null or empty ability text hides the whole ability row, for example for an item with
            // no abilities.
            _abilityGroup.SetActive(!string.IsNullOrEmpty(value));
            _abilityValueText.text = value;
        }

        private void SetRenderCharacter(RenderCharacterViewModel value)
        {
            _characterRenderView.DataContext = value;
        }

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                    return;

                SetBindingThis(ViewModel);
                SetName(ViewModel?.Name);
                SetThumbnail(ViewModel?.Thumbnail);
                SetDescription(ViewModel?.Description);
                SetAbilityValueText(ViewModel?.AbilityValueText);
                SetRenderCharacter(ViewModel?.RenderCharacter);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                var propertyName = value.EventArgs.PropertyName;

                // Master, ComparisonText, Gold and Medal changes are ignored here. The gold and
                // medal texts are set only by SetBindingThis.
                switch (propertyName)
                {
                    case "Master":
                        break;
                    case "Name":
                        SetName(ViewModel?.Name);
                        break;
                    case "Thumbnail":
                        SetThumbnail(ViewModel?.Thumbnail);
                        break;
                    case "Description":
                        SetDescription(ViewModel?.Description);
                        break;
                    case "AbilityValueText":
                        SetAbilityValueText(ViewModel?.AbilityValueText);
                        break;
                    case "ComparisonText":
                        break;
                    case "Gold":
                        break;
                    case "Medal":
                        break;
                    case "RenderCharacter":
                        SetRenderCharacter(ViewModel?.RenderCharacter);
                        break;
                }
            });

            // Binds a model already present when OnStart runs, rather than waiting for a change
            // event.
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetName(ViewModel?.Name);
                SetThumbnail(ViewModel?.Thumbnail);
                SetDescription(ViewModel?.Description);
                SetAbilityValueText(ViewModel?.AbilityValueText);
                SetRenderCharacter(ViewModel?.RenderCharacter);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();

            this.Play(SoundEffects.SystemOpenDialog);
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            _abilityLabelText.text = TermDefinition.Common.Ability;
            _goldLabelText.text = TermDefinition.ShopPurchaseDialog.Gold;
            _medalLabelText.text = TermDefinition.ShopPurchaseDialog.PossessionMedal;
            _purchaseWithGoldButton.Label = TermDefinition.ShopPurchaseDialog.Purchase;
            _purchaseWithChargeButton.Label = TermDefinition.ShopPurchaseDialog.PurchaseWithCharge;

            // B closes with false, which the shop list coroutine treats as not buying.
            this.GetDataBagValue<GamePadController>().ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close(false), true);
        }

        private string GetLackedColor(int current, int price)
        {
            // Example: current 300 and price 500 give -200, so 300 is drawn in the negative color.
            // Current 500 and price 500 give 0, so the default color is used.
            var colorString = (current - price < 0) ? ColorConstants.NegativeColor : ColorConstants.DefaultColor;

            return current.ToSeparateString().ToRichText(colorString);
        }

        private string GetPriceColor(string price)
        {
            // Wraps the given price text in rich-text tags using the system message color.
            return price.ToRichText(ColorConstants.SystemMessageColor);
        }
    }
}
