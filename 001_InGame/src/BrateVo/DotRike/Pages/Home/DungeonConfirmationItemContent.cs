/*
 * Shows one item as a pressable entry with a thumbnail and the item's colored display name. When
 * the control starts, OnStart subscribes to data-context changes and fills both controls through
 * SetBindingThis. It then binds any model that is already present. Each binding gives the
 * thumbnail its own new ItemThumbnailContentModel, built from the item and its equipped flag.
 */
using System;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.UI;
using BrateVo.DotRike.Common.Thumbnail;
using WelneLio;
using WelneLio.ComponentModel;
using WelneLio.UI.Controls;
namespace BrateVo.DotRike.Pages.Home
{
    using UnityEngine.UI;
    using UnityEngine;

    [DataContextType(typeof(DungeonConfirmationItemContentModel))]
    public partial class DungeonConfirmationItemContent : BrateVo.DotRike.UI.CommonButton, WelneLio.IDataContextType
    {
        #pragma warning disable 0108, 0693, 0162
        System.Type WelneLio.IDataContextType.DataContextType
        {
            get
            {
                return typeof(BrateVo.DotRike.Pages.Home.DungeonConfirmationItemContentModel);
            }
        }

        public BrateVo.DotRike.Pages.Home.DungeonConfirmationItemContentModel ViewModel
        {
            get
            {
                return (BrateVo.DotRike.Pages.Home.DungeonConfirmationItemContentModel)this.DataContext;
            }
        }

        private void SetBindingThis(BrateVo.DotRike.Pages.Home.DungeonConfirmationItemContentModel value)
        {
            Item item = value.Item;

            // A new thumbnail model is built on every binding, so the thumbnail shows the current
            // model's item and equipped state, not a model bound earlier.
            _thumbnailControl.DataContext = new ItemThumbnailContentModel(item, value.IsEquiped);
            _itemNameText.text = item.GetDisplayNameWithColor();
        }
        [SerializeField]
        private WelneLio.UI.Controls.ContentControl _thumbnailControl;
        [SerializeField]
        private UnityEngine.UI.Text _itemNameText;

        private void OnStart()
        {
            this.DataContextChanged.Subscribe((object dc) =>
            {
                if (this.ViewModel == null)
                {
                    return;
                }

                this.SetBindingThis(this.ViewModel);
            });

            this.SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case nameof(Item.ItemType):
                    case nameof(Item.ImageId):
                    case nameof(Item.ItemName):
                    case nameof(DungeonConfirmationItemContentModel.IsEquiped):
                        break;
                }
            });

            // Binds a model that is already set when OnStart runs, so the entry is filled even if
            // no later data-context change arrives.
            if (this.ViewModel != null)
            {
                this.SetBindingThis(this.ViewModel);
            }
        }


        protected override void StartInternal()
        {
            base.StartInternal();
            // OnStart runs after the base start logic, so the base button is set up before
            // bindings are attached.
            this.OnStart();

        }
        #pragma warning restore 0108, 0693, 0162
    }
}
