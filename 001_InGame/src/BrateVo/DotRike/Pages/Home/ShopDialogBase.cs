/*
 * Base for the shop list dialog, which returns a ShopNavigationType when it closes. It holds the
 * shared UI fields. A list tap or a gamepad-scroll selection starts the BuyIterator coroutine.
 * That coroutine asks for confirmation, checks gold and bag space, buys through the model and
 * reports the outcome in follow-up dialogs. A full bag can close this dialog with MyBag so the
 * caller can navigate there.
 */
using System.Collections.Generic;
using GeneratedCommon.Tasks;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using TaskHelper = WelneLio.TaskHelper;

namespace BrateVo.DotRike.Pages.Home
{
    public class ShopDialogBase : ResultDialogBase<HomeViewBase.ShopNavigationType>
    {
        [SerializeField]
        protected Text _titleText;

        [SerializeField]
        protected Text _contentListText;

        [SerializeField]
        protected ScrollRect _scrollRect;

        [SerializeField]
        protected WelneLio.UI.Controls.ListView _contentListView;

        [SerializeField]
        protected CommonButton _closeButton;

        /// <summary>
        /// Both paths pass the chosen item's Master to BuyIterator, together with the model given
        /// here. The subscriptions are added to DataContextDisposables.
        /// </summary>
        protected void SetContentListView(ShopDialogModelBase value)
        {
            DataContextDisposables.Add(_contentListView.ItemClicked.Subscribe<ShopContentModelBase>(x =>
            {
                TaskHelper.StartCoroutine(BuyIterator(value, x.Master), null).FireAndForget();
            }));

            DataContextDisposables.Add(new GamePadScroll(this.GetDataBagValue<GamePadController>(), _scrollRect, index =>
                                                         {
                                                             // The scroll helper reports only an index, so the
                                                             // item is read from ItemsSource by position and cast
                                                             // to ShopContentModelBase.
                                                             var item = (ShopContentModelBase)_contentListView.ItemsSource[index];

                                                             TaskHelper.StartCoroutine(BuyIterator(value, item.Master), null).FireAndForget();
                                                         }));
        }

        private System.Collections.IEnumerator BuyIterator(ShopDialogModelBase model, ShopMaster master)
        {
            // The confirmation dialog is built from the shop master id and the model's character
            // id, and it returns true to go ahead.
            var purchaseDialogModel = this.GetDataBagValue<DialogModelFactory>().CreateShopPurchase(master.Id, model.CharacterMasterId);

            var shopPurchaseTask = this.GetDialogGroup().ShowAsync<bool>(purchaseDialogModel);
            yield return shopPurchaseTask;

            // A false result from the confirmation ends the coroutine with nothing bought.
            if (shopPurchaseTask.Result == false) yield break;

            // Only gold-priced entries are bought here; any other discriminator ends the coroutine
            // without a purchase.
            switch (master.Discriminator)
            {
                case ShopMasterType.Gold:
                    {
                        var gold = (ShopMasterGold)master;

                        // Example: 300 gold against a price of 500 shows the not-enough-gold
                        // message and stops before the bag check.
                        if (model.Gold < gold.SellingPrice)
                        {
                            this.GetDialogGroup().ShowAsync(TermDefinition.Common.NotEnoughGoldMessage).FireAndForget();
                            yield break;
                        }


                        // CanBuy turns false once the bag item count reaches capacity. If the
                        // two-button dialog then returns true, this dialog closes with MyBag.
                        if (!model.CanBuy)
                        {
                            var dialogTask = this.GetDialogGroup().ShowAsync(TermDefinition.ShopDialog.BaggageIsFull, CommonDialogMode.YesNo,
                                                                             buttons: new[]
                                                                             {
                                                                                 TermDefinition.Common.Close,
                                                                                 TermDefinition.ShopDialog.SortItems,
                                                                             });
                            yield return dialogTask;

                            if (dialogTask.Result)
                                Close(HomeViewBase.ShopNavigationType.MyBag);
                            yield break;
                        }

                        // When BuyItem returns false, the same not-enough-gold message is shown.
                        if (model.BuyItem(gold))
                        {
                            var message = string.Empty;
                            // Non-normal selling types get the just-once wording; normal items get the
                            // general message.
                            if (gold.SellingType != SellingType.Normal)
                                message = string.Format(TermDefinition.ShopDialog.BuyMessageForJustOnceItemFormat, gold.Item.GetDisplayName());
                            else
                                message = string.Format(TermDefinition.ShopDialog.BuyMessageFormat, gold.Item.GetDisplayName());

                            // The checkout sound plays first, then the result message is yielded
                            // so the coroutine ends only after that dialog finishes.
                            this.Play(SoundEffects.EffectMoneyCheckOut);
                            yield return this.GetDialogGroup().ShowAsync(message);
                        }
                        else
                        {
                            yield return this.GetDialogGroup().ShowAsync(TermDefinition.Common.NotEnoughGoldMessage);
                        }
                    }

                    break;
                default:
                    yield break;
            }
        }
    }
}
