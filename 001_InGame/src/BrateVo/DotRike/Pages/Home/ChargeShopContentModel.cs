/*
 * Wraps one ShopMasterCharge as the data context of a ChargeShopContent cell.
 */
using GeneratedCommon.Data;
using BrateVo.DotRike.Game.Children;
using UnityEngine;


namespace BrateVo.DotRike.Pages.Home
{
	public class ChargeShopContentModel : BindableBase
	{
		public ShopMasterCharge Item { get; private set; }

		public ChargeShopContentModel(ShopModel shopModel, ShopMasterCharge master)
		{
			this.Item = master;
		}
	}
}
