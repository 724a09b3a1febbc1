/*
 * Gives the option dialog a narrow view over the option settings, home state and master data:
 * read-only flags, toggles that flip them, the ad-banner product and its change stream, the menu
 * items, and config saving. It holds references only. Every property reads live from the wrapped
 * models, so the dialog sees current values.
 */
using System;
using System.Collections.Generic;
using WelneLio;
using WelneLio.ComponentModel;
using WelneLio.Inventories;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;

namespace BrateVo.DotRike.Pages
{
    public class OptionMenuDialogModel : DisposeOnDetachingBindableBase
    {
        OptionModel _optionModel;
        DungeonModel _dungeonModel;
        HomeModel _homeModel;
        MasterRepository _masters;

        public bool IsSignin => _optionModel.IsSignin;

        public bool UsePushNotifications => _optionModel.UsePushNotifications;

        public bool IsUseGamePad => _optionModel.IsUseGamePad;

        public ProductMaster HideAdBannerProductMaster => _masters.HomeSettingMaster.HideAdBannerProductMaster;

        /// <summary>
        /// Raised when the home model's hide-ad-banner item changes; the dialog rebuilds its list
        /// each time.
        /// </summary>
        public IObservable<IInventoryItemChangedArg<bool>> HideAdBannerChanged => _homeModel.HideAdBanner.Changed;

        public OptionMenuDialogModel(OptionModel optionModel, DungeonModel dungeonModel, HomeModel homeModel, MasterRepository masters)
        {
            _optionModel = optionModel;
            _dungeonModel = dungeonModel;
            _homeModel = homeModel;
            _masters = masters;
        }

        public void ToggleIsSignin() => _optionModel.IsSignin = !_optionModel.IsSignin;

        public void ToggleUsePushNotifications() => _optionModel.UsePushNotifications = !_optionModel.UsePushNotifications;

        /// <summary>
        /// Flips the flag only while a pad is connected. Otherwise it sets the flag to false, so
        /// with no pad a true setting becomes false and a false one stays false.
        /// </summary>
        public void ToggleIsUseGamePad() => _optionModel.IsUseGamePad = GamePadController.IsConnected ? !_optionModel.IsUseGamePad : false;

        public void HideAdBanner() => _homeModel.UnlockHideAdBanner();

        /// <summary>
        /// The menu entries come from the home model; the dialog maps each one to a list item.
        /// </summary>
        public IEnumerable<OptionMenu> GetOptionMenuItems() => _homeModel.GetOptionMenuItems();

        public void SaveClientConfig() => _optionModel.SaveClientConfig();
    }
}
