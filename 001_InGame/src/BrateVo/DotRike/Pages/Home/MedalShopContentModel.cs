/*
 * Shop-entry model for a medal-priced product. Besides the shared fields from
 * ShopContentModelBase, it keeps the ProductMaster taken from the ShopMasterMedal in the
 * constructor. That value is set once and raises no change notification from here.
 */
using GeneratedCommon.Data;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.ResourceModel;
using WelneLio;
using WelneLio.ComponentModel;
using UniRx;
using UnityEngine;

namespace BrateVo.DotRike.Pages.Home
{
    public class MedalShopContentModel : ShopContentModelBase
    {
        public ProductMaster ProductMaster { get; private set; }

        public MedalShopContentModel(ShopModel shopModel, ShopMasterMedal master) : base(shopModel, master)
        {
            ProductMaster = master.ProductMaster;
        }
    }
}
