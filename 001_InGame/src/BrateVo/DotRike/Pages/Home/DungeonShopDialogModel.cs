/*
 * Builds the dungeon shop's list entries once, from the shop settings master and the player's
 * product model. The medal count is read from the product model each time it is requested.
 */
using System.Linq;
using GeneratedCommon.Data;
using BrateVo.DotRike.Game.Children;


namespace BrateVo.DotRike.Pages.Home
{
	public class DungeonShopDialogModel : BindableBase
	{
		#region Fields

		/// <summary>
		/// Filled once in the constructor, one entry per shop master, in master order.
		/// </summary>
		public DungeonShopContentModel[] ContentModels;

		private ProductModel _productModel;
		private MasterRepository _masters;
		#endregion

		#region Methods

		public int Medal => _productModel.Medal.Item;

		public DungeonShopDialogModel(MasterRepository masters,
			ProductModel productModel)
		{
			_masters = masters;
			_productModel = productModel;

			ContentModels = _masters.DungeonShopSettingMaster.DungeonShopMasters
								.Select(x => new DungeonShopContentModel(productModel, x))
								.ToArray();
		}
		#endregion
	}
}
