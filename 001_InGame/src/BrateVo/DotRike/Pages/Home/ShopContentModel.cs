/*
 * Extends the shared entry model with a gold price and a limited flag, which are read only when
 * the master's Discriminator is ItemGold. For any other master type, SellingPrice stays 0 and
 * IsLimited stays false. IsLimited is true only when the gold master's SellingType is Once.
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
    public class ShopContentModel : ShopContentModelBase
    {
        public int SellingPrice { get; private set; }
        public bool IsLimited { get; private set; }
        public ShopContentModel(ShopModel shopModel, ShopMaster master) : base(shopModel, master)
        {
            if (master.Discriminator == ShopMasterType.ItemGold)
            {
                SellingPrice = ((ShopMasterGold)master).SellingPrice;
                IsLimited = ((ShopMasterGold)master).SellingType == SellingType.Once;
            }
        }
    }
}
