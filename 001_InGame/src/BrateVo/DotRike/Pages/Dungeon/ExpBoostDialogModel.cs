/*
 * Supplies the boost dialog with the product to sell, fixed at construction from the dungeon
 * settings, and with whether the boost item is already bought, read from the home model on each
 * access.
 */
using System;
using GeneratedCommon.Data;
using WelneLio;
using BrateVo.DotRike.Game.Children;
using UniRx;
using UnityEngine;
using UO = UnityEngine.Object;

namespace BrateVo.DotRike.Pages.Dungeon
{
    public class ExpBoostDialogModel: BindableBase
    {
        public ProductMaster ProductMaster { get; private set; }
        public bool IsPurchasedBoostItem { get { return _homeModel.IsPurchasedBoostItem; } }
        HomeModel _homeModel;

        public ExpBoostDialogModel(MasterRepository masters, HomeModel homeModel)
        {
            _homeModel = homeModel;
            ProductMaster = masters.DungeonSettingMaster.BoostProductMaster;
        }
    }
}
