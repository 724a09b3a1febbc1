/*
 * A selectable list row that shows an item's thumbnail, colored name and selling price. Its toggle
 * is kept in step with the view model's Selected flag: the toggle writes its state into the view
 * model, and a Selected change raised by the view model sets the toggle back.
 */
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Common.Thumbnail;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(HomeItemSelectionContentModel))]
    public class HomeItemSelectionContent : CommonButton, IDataContextType
    {
        [SerializeField]
        private CommonToggle _toggle;

        [SerializeField]
        private ContentControl _thumbnailControl;

        [SerializeField]
        private Text _itemNameText;

        [SerializeField]
        private Text _sellingPriceText;

        Type IDataContextType.DataContextType => typeof(HomeItemSelectionContentModel);

        public HomeItemSelectionContentModel ViewModel => (HomeItemSelectionContentModel)DataContext;

        private void SetBindingThis(HomeItemSelectionContentModel value)
        {
            // Writes to Selected only while IsVisible is true; the subscription is registered in
            // DataContextDisposables.
            DataContextDisposables.Add(_toggle.IsOnChanged.Subscribe(isOn =>
            {
                if(IsVisible)
                {
                    value.Selected = isOn;
                }
            }));

            var item = value.Item;

            _itemNameText.text = item.GetDisplayNameWithColor();
            // The price text is the ToSeparateString form of the selling price followed by G.
            _sellingPriceText.text = string.Format("{0}G", value.SellingPrice.ToSeparateString());
            _thumbnailControl.DataContext = new ItemThumbnailContentModel(value.Item, value.IsEquipped);
        }

        private void SetSelected(bool value)
        {
            _toggle.IsOn = value;
        }

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel is null)
                {
                    return;
                }

                SetBindingThis(ViewModel);

                SetSelected(ViewModel is not null && ViewModel.Selected);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    // These property names need no update on this row, so they are accepted and
                    // ignored.
                    case nameof(HomeItemSelectionContentModel.ToggleChanged):
                    case nameof(HomeItemSelectionContentModel.Item):
                    case nameof(HomeItemSelectionContentModel.IsEquipped):
                    case "ItemId":
                    case "ItemType":
                    case "ItemName":
                        break;

                    // Copies a Selected change back into the toggle; a null view model turns it
                    // off.
                    case nameof(HomeItemSelectionContentModel.Selected):
                        SetSelected(ViewModel is not null && ViewModel.Selected);
                        break;
                }
            });

            // Applies a view model assigned before Start.
            if (ViewModel is not null)
            {
                SetBindingThis(ViewModel);

                SetSelected(ViewModel is not null && ViewModel.Selected);
            }
        }
        
        protected override void StartInternal()
        {
            base.StartInternal();

            OnStart();

            _toggle.Sound = SoundEffects.SystemSelect;
        }
        
        protected override void OnDisableInternal()
        {
            base.OnDisableInternal();

            // Turns the toggle off whenever the row is disabled; whether this reaches the view
            // model depends on the IsVisible check in the toggle handler.
            _toggle.IsOn = false;
        }
    }
}
