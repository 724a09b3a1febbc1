/*
 * Holds the charge shop's selected product type and the content models built for it, raising
 * "ContentModels" and "ShopType" changes through SetProperty. The constructor builds the initial
 * list. On first attach it subscribes to the shop's selling-item changes and rebuilds the list for
 * the current type. It also passes equip checks, duplicate-headgear counts and medal grants
 * through to ShopModel and ItemModel. GetRecommendedProductType is static and picks a random type
 * that still has unpurchased items.
 */
using System;
using System.Linq;
using WelneLio.ComponentModel;
using WelneLio.Randoms;
using BrateVo.DotRike.Game.Children;
using UnityEngine;
using System.Collections.Generic;
using System.ComponentModel;


namespace BrateVo.DotRike.Pages.Home
{
	public class ChargeShopDialogModel : DisposeOnDetachingBindableBase
	{
		/// <summary>
		/// Both notifying values share one struct so that SetProperty can take refs to its fields.
		/// </summary>
		struct NotifyRecord
		{
			public ChargeShopContentModel[] ContentModels;
			public ChargeShopProductType ShopType;
		}

		/// <summary>
		/// These property names must match the strings the dialog's switch listens for.
		/// </summary>
		static readonly PropertyChangedEventArgs ContentModelsProperty = new PropertyChangedEventArgs("ContentModels");
		static readonly PropertyChangedEventArgs ShopTypeProperty = new PropertyChangedEventArgs("ShopType");

		ShopModel _shopModel;
		ItemModel _itemModel;

		MasterRepository _masters;
		NotifyRecord _value;

		/// <summary>
		/// 広告削除商品マスター
		/// </summary>
		public ProductMaster HideAdBannerProductMaster => this._masters.HomeSettingMaster.HideAdBannerProductMaster;
		/// <summary>
		/// サルベージ商品マスター
		/// </summary>
		public ProductMaster SalvageProductMaster => this._masters.DungeonSettingMaster.SalvageProductMaster;

		/// <summary>
		/// <para>コンストラクタ</para>
		/// </summary>
		public ChargeShopDialogModel(MasterRepository masters, ShopModel shopModel, ItemModel itemModel, ChargeShopProductType type)
		{
			this._masters = masters;
			this._shopModel = shopModel;
			this._itemModel = itemModel;
			this.CreateChargeShopContentModels(type);
		}
		public static ChargeShopProductType? GetRecommendedProductType(ShopModel shopModel)
		{
			// ゲームスタート後一定時間はおすすめが出ない
			var recommandIntervalSeconds = 10 * 60;
			// 10 * 60 = 600 seconds; for example, 599 seconds of total dungeon play returns null.
			if (shopModel.TotalDungeonPlayTimeSeconds < recommandIntervalSeconds) { return null; }

			var types = new List<ChargeShopProductType>();
			var items = shopModel.GetChargeShopSellingItems().ToArray();
			// 女の子が未購入
			if (items.Where(x => x.IsPurchased == false && x.Product.Discriminator == ChargeShopProductType.Character).Any())
			{
				types.Add(ChargeShopProductType.Character);
			}
			// ヘッドギア拡張が未購入でかつ1人以上女の子が所持済
			if (items.Where(x => x.IsPurchased == false && x.Product.Discriminator == ChargeShopProductType.HeadgearPack).Where(x => shopModel.CanEquipShopItem(x)).Any())
			{
				types.Add(ChargeShopProductType.HeadgearPack);
			}
			// 未購入その他
			if (items.Where(x => x.IsPurchased == false && x.Product.Discriminator == ChargeShopProductType.Other).Any()) types.Add(ChargeShopProductType.Other);

			if (!types.Any())
			{
				return null;
			}
			else
			{
				// Chooses among the one to three collected types with a new XorshiftRandom on each
				// call.
				return new XorshiftRandom().Choose(types);
			}
		}

		/// <summary>
		/// ContentModelsを作成する
		/// </summary>
		public void CreateChargeShopContentModels(ChargeShopProductType type)
		{
			// ShopType is assigned first, so its notification is raised before the list's.
			this.ShopType = type;
			var items = this._shopModel.GetChargeShopSellingItems();
			// Sorts by Order, then keeps the requested type. For example, Character at Order 3,
			// Other at Order 1 and Character at Order 2 with type Character gives the Order 2 item
			// first, then the Order 3 item.
			this.ContentModels = items
				.OrderBy(x => x.Order)
				.Where(x => x.Product.Discriminator == type)
				.Select(y => new ChargeShopContentModel(this._shopModel, y))
				.ToArray();
		}

		/// <summary>
		/// 初回アタッチ時の処理
		/// </summary>
		protected override void OnFirstAttaching()
		{
			base.OnFirstAttaching();
			// Kept in Disposables; any selling-item change, such as one after a purchase, rebuilds
			// the list with the current type.
			this.Disposables.Add(this._shopModel.SellingItemChanged.Subscribe(items =>
			{
				this.CreateChargeShopContentModels(this.ShopType);
			}));
		}

		/// <summary>
		/// 現在の１パーティ最大編成数で編成しても大丈夫か列挙する
		/// </summary>
		public bool CanEquip(ShopMaster master)
		{
			return this._shopModel.CanEquipShopItem(master);
		}

		/// <summary>
		/// ヘッドギアの所持状態を確認し、重複の場合はメダルに変換した数量を返す
		/// </summary>
		public int GetDuplicateHeadgears(ChargeShopProductHeadgearPack item, out RewardItem[] rewards)
		{
			return this._shopModel.GetDuplicateHeadgears(item, out rewards);
		}

		/// <summary>
		/// メダルを付与する
		/// </summary>
		public void AddMedal(int value)
		{
			this._itemModel.AddMedal(value);
		}
		public ChargeShopContentModel[] ContentModels
		{
			get { return this._value.ContentModels; }
			set { this.SetProperty(ref this._value.ContentModels, value, ChargeShopDialogModel.ContentModelsProperty); }
		}
		public ChargeShopProductType ShopType
		{
			get { return this._value.ShopType; }
			set { this.SetProperty(ref this._value.ShopType, value, ChargeShopDialogModel.ShopTypeProperty); }
		}
	}
}
