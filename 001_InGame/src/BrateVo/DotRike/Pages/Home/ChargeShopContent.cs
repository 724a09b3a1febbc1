/*
 * Shows one charge-shop product as a list cell, filled from the ShopMasterCharge held by its
 * ChargeShopContentModel. The fields are filled when the data context is set, when the model
 * raises a change for "Item", and once at start if a model is already present. Clicks on the inner
 * button are re-published through this view's own _Click stream.
 */
using System;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.UI;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
	[DataContextType(typeof(ChargeShopContentModel))]
	public class ChargeShopContent : CommonView, IDataContextType
	{
		[SerializeField]
		CommonButton _contentButton;

		[SerializeField]
		Image _thumbnaiImage;

		[SerializeField]
		Text _nameText;

		[SerializeField]
		Text _chargePriceText;

		[SerializeField]
		Text _soldOutText;

		[SerializeField]
		GameObject _soldoutGroup;


		Type IDataContextType.DataContextType => typeof(ChargeShopContentModel);

		public ChargeShopContentModel ViewModel => (ChargeShopContentModel)this.DataContext;

		/// <summary>
		/// A purchased product keeps its row, but its button turns non-interactable and the
		/// sold-out group is shown. The price text comes from the IAPManager in the data bag,
		/// looked up by ProductMasterId, not from the master data.
		/// </summary>
		void SetItem(ShopMasterCharge value)
		{
			var product = value.Product;
			this._contentButton.SetInteractable(!value.IsPurchased);
			this._soldoutGroup.SetActive(value.IsPurchased);
			this._thumbnaiImage.SetChargeShopThumbnailImage(product.Discriminator, product.ImageId);
			this._nameText.text = product.ProductMaster.Name;
			var priceString = this.GetDataBagValue<IAPManager>().GetLocalizedPriceString(product.ProductMasterId);
			this._chargePriceText.text = priceString;
		}

		/// <summary>
		/// There are three entry points so both cases are covered: a model assigned before Start,
		/// which the direct call at the end handles, and models assigned or changed later, which
		/// the two subscriptions handle.
		/// </summary>
		void OnStart()
		{
			this.DataContextChanged.Subscribe(dc =>
			{
				if (this.ViewModel == null) { return; }

				this.SetItem(this.ViewModel?.Item);
			});
			this.SourcePropertyChangedEvent.Subscribe(value =>
			{
				var name = value.EventArgs.PropertyName;
				switch (name)
				{
					case "Item":
						this.SetItem(this.ViewModel?.Item);
						break;
				}
			});
			if (this.ViewModel != null)
			{
				this.SetItem(this.ViewModel?.Item);
			}
		}

		protected override void StartInternal()
		{
			base.StartInternal();
			this.OnStart();
			// Re-raises the click on this view's _Click stream with the view itself as the
			// argument. The subscription is kept in Disposables.
			this.Disposables.Add(this._contentButton.Click.Subscribe(_ =>
			{
				this._Click.OnNext(this);
			}));
		}
	}
}
