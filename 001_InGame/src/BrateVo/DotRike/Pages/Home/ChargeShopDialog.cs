/*
 * Shows the charge shop as a dialog with three type tabs and a list of products of the selected
 * type. Binding the model wires list clicks, gamepad selection and the tab toggles. Tab clicks
 * rebuild the model's ContentModels, and the "ContentModels" and "ShopType" change notifications
 * refresh the list and the description. A purchase runs in BuyIterator: it picks confirmation and
 * completion texts by product type, shows the purchase dialog, and on a true result grants any
 * refund medals and rebuilds the current list.
 */
using System;
using System.Collections;
using System.Linq;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
	[DataContextType(typeof(ChargeShopDialogModel))]
	public class ChargeShopDialog : DialogBase, IDataContextType, IAudioConsumer, IDialogUser
	{
		[SerializeField] Text _descriptionText;
		[SerializeField] Text _contentListText;
		[SerializeField] CommonToggle[] _shopTypeToggles;
		[SerializeField] ScrollRect _scrollRect;
		[SerializeField] ListView _contentListView;
		[SerializeField] CommonButton _closeButton;

		Type IDataContextType.DataContextType => typeof(ChargeShopDialogModel);

		public ChargeShopDialogModel ViewModel => (ChargeShopDialogModel)this.DataContext;

		void SetBindingThis(ChargeShopDialogModel value)
		{
			// Each purchase runs as a coroutine started fire-and-forget, so neither its completion
			// nor its failure is awaited here.
			DataContextDisposables.Add(_contentListView.ItemClicked.Subscribe(x =>
			{
				TaskHelper.StartCoroutine(this.BuyIterator(value, (ShopMasterCharge)x.Item)).FireAndForget();
			}));
			// GamePadScroll reports an index into the list's ItemsSource; the ShopMasterCharge
			// held by the content model at that index is bought.
			DataContextDisposables.Add(
				new GamePadScroll(
					this.GetDataBagValue<GamePadController>(),
					_scrollRect,
					(index) =>
					{
						var m = (ChargeShopContentModel)_contentListView.ItemsSource[index];
						TaskHelper.StartCoroutine(this.BuyIterator(value, m.Item)).FireAndForget();
					}));

			// Toggle indices map to fixed types: 0 is Character, 1 is HeadgearPack and 2 is Other.
			// The array therefore needs at least three entries, and StartInternal labels them in
			// the same order.
			DataContextDisposables.Add(_shopTypeToggles[0].Click.Subscribe(_ => ChangeShopType(value, ChargeShopProductType.Character)));
			DataContextDisposables.Add(_shopTypeToggles[1].Click.Subscribe(_ => ChangeShopType(value, ChargeShopProductType.HeadgearPack)));
			DataContextDisposables.Add(_shopTypeToggles[2].Click.Subscribe(_ => ChangeShopType(value, ChargeShopProductType.Other)));

			// Turns on the toggle whose index equals the integer value of ShopType. This agrees
			// with the mapping above only while the enum values follow that same order.
			for (var i = 0; i < _shopTypeToggles.Length; i++)
			{
				this._shopTypeToggles[i].IsOn = i == (int)value.ShopType;
			}
		}
		void SetContentModels(ChargeShopContentModel[] value)
		{
			// When the array has no items, the list-is-empty term is shown; otherwise the text is
			// cleared. The array becomes the list view's data context either way.
			this._contentListText.text = (value.EmptyIfNull().Any() ? string.Empty : TermDefinition.ShopDialog.ListIsEmpty);
			this._contentListView.DataContext = value;
		}
		void SetShopType(ChargeShopProductType value)
		{
			// Any other enum value leaves the previous description unchanged.
			switch (value)
			{
				case ChargeShopProductType.Character:
					_descriptionText.text = TermDefinition.ChargeShopDialog.DescriptionCharacter;
					break;
				case ChargeShopProductType.HeadgearPack:
					_descriptionText.text = TermDefinition.ChargeShopDialog.DescriptionHeadgearPack;
					break;
				case ChargeShopProductType.Other:
					_descriptionText.text = TermDefinition.ChargeShopDialog.DescriptionOther;
					break;
			}
		}

		void OnStart()
		{
			this.DataContextChanged.Subscribe(dc =>
			{
				if (this.ViewModel == null) { return; }

				// Rebinding happens on every data-context change, and each subscription is added
				// to DataContextDisposables.
				this.SetBindingThis(this.ViewModel);
				this.SetContentModels(this.ViewModel?.ContentModels);
				this.SetShopType(this.ViewModel == null ? ChargeShopProductType.Character : this.ViewModel.ShopType);
			});
			this.SourcePropertyChangedEvent.Subscribe(value =>
			{
				var name = value.EventArgs.PropertyName;
				switch (name)
				{
					case "ContentModels":
						this.SetContentModels(this.ViewModel?.ContentModels);
						break;
					case "ShopType":
						this.SetShopType(this.ViewModel == null ? ChargeShopProductType.Character : this.ViewModel.ShopType);
						break;
				}
			});
			if (this.ViewModel != null)
			{
				this.SetBindingThis(this.ViewModel);
				this.SetContentModels(this.ViewModel?.ContentModels);
				this.SetShopType(this.ViewModel == null ? ChargeShopProductType.Character : this.ViewModel.ShopType);
			}
		}

		protected override void StartInternal()
		{
			base.StartInternal();
			this.OnStart();
			this.Play(SoundEffects.SystemOpenDialog);
			this._closeButton.Label = TermDefinition.Common.Close;
			this._closeButton.Sound = SoundEffects.SystemCancel;
			this._shopTypeToggles[0].Label = TermDefinition.ChargeShopDialog.TabCharacter;
			this._shopTypeToggles[1].Label = TermDefinition.ChargeShopDialog.TabHeadgearPack;
			this._shopTypeToggles[2].Label = TermDefinition.ChargeShopDialog.TabOther;

			// Gamepad B is routed through the close button and calls Close. The registration is
			// tied to Disposables.
			this.GetDataBagValue<GamePadController>()
				.ClickButtonDown(GamePadController.ButtonType.B, this._closeButton, this.Disposables, () => { this.Close(); });
		}

		/// <summary>
		/// チャージショップ切り替え
		/// </summary>
		void ChangeShopType(ChargeShopDialogModel model, ChargeShopProductType type)
		{
			// Rebuilds ContentModels for the type, which also sets ShopType. The resulting
			// notifications refresh the list and the description.
			model.CreateChargeShopContentModels(type);
		}

		/// <summary>
		/// チャージショップ購入の処理
		/// </summary>
		IEnumerator BuyIterator(ChargeShopDialogModel model, ShopMasterCharge master)
		{
			// All texts start empty. An Other product whose id matches neither special master
			// therefore reaches the purchase dialog with empty confirmation and completion
			// messages.
			var product = master.Product;
			var message = "";
			var completedMessage = "";
			var refundMedalsMessage = "";
			var duplicatehedearCount = 0;

			switch (product.Discriminator)
			{
				case ChargeShopProductType.Character:
					message = TermDefinition.PurchaseDialog.ConfirmPurchaseCharacterMessageFormat;
					completedMessage = TermDefinition.PurchaseDialog.CompletedPurchaseCharacterMessageFormat;
					break;
				case ChargeShopProductType.HeadgearPack: // ヘッドギアパックの場合、重複時にメダルを返却
					// 女の子が足りなければ勧誘メッセージ
					if (model.CanEquip(master) == false)
					{
						this.GetDialogGroup().ShowAsync(TermDefinition.ShopPurchaseDialog.UnlockedCharacter).FireAndForget();
						yield break;
					}
					RewardItem[] duplicatehedears;
					// The returned count is used as the medal refund amount, and the out array
					// lists the duplicate items. For example, a count of 3 with two duplicates
					// shows the refund text with 3 and both names joined by commas, appends the
					// refund text to the completion message, and on success calls AddMedal(3).
					duplicatehedearCount = model.GetDuplicateHeadgears((ChargeShopProductHeadgearPack)product, out duplicatehedears);
					message = TermDefinition.PurchaseDialog.ConfirmPurchaseExpandMessageFormat;
					if (duplicatehedears.Any())
					{
						refundMedalsMessage = string.Format(
							TermDefinition.ChargeShopDialog.RefundMedalsMessageFormat,
							duplicatehedearCount,
							string.Join(",", duplicatehedears.Select(x => x.ItemMaster.GetDisplayName()).ToArray())
							);
					}
					completedMessage = TermDefinition.ConfirmWatchMovieRewardDialog.ResultTextFormat;
					if (duplicatehedearCount > 0)
					{
						completedMessage += string.Format(
							TermDefinition.ChargeShopDialog.GetRefundMedalsMessageFormat,
							duplicatehedearCount
							);
					}
					break;
				case ChargeShopProductType.Other:

					// アドバナー削除
					if (product.ProductMasterId == model.HideAdBannerProductMaster.Id)
					{
						message = TermDefinition.PurchaseDialog.ConfirmPurchaseExpandMessageFormat;
						completedMessage = TermDefinition.ConfirmWatchMovieRewardDialog.ResultTextFormat;
					}
					// サルベージ購入
					else if (product.ProductMasterId == model.SalvageProductMaster.Id)
					{
						message = TermDefinition.PurchaseDialog.ConfirmPurchaseExpandMessageFormat;
						completedMessage = TermDefinition.ConfirmWatchMovieRewardDialog.ResultTextFormat;
					}
					break;
			}

			var dialogModel = this.GetDataBagValue<DialogModelFactory>().CreatePurchase(product.ProductMaster, message, completedMessage, refundMedalsMessage);
			var result = this.GetDialogGroup().ShowAsync<bool>(dialogModel);
			// Waits until the purchase dialog closes; a true Result means the purchase went
			// through.
			yield return result;

			if (result.Result)
			{
				// Medals are granted only after success. Rebuilding with the current type then
				// refreshes the IsPurchased state of each cell.
				if (duplicatehedearCount > 0) { model.AddMedal(duplicatehedearCount); }

				this.ChangeShopType(model, model.ShopType);
			}
		}
	}
}
