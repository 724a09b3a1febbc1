/*
 * A button that shows a headgear item's thumbnail and name from a HeadgearSelectionContentModel.
 * When the data context changes, or at start if a model is already set, it builds a new thumbnail
 * model from the item's type, image id and equipped flag, and writes the name. Later property
 * changes only refresh the name; changes to Item and IsEquipped do not rebuild the thumbnail.
 */
using System;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Common.Thumbnail;
using BrateVo.DotRike.UI;
using UnityEngine;
using UnityEngine.UI;
using UO = UnityEngine.Object;

namespace BrateVo.DotRike.Pages.Dungeon
{
    [DataContextType(typeof(HeadgearSelectionContentModel))]
    public class HeadgearSelectionContent : CommonButton, IDataContextType
    {
        [SerializeField]
        private ContentControl _thumbnailControl;
        [SerializeField]
        private Text _itemNameText;

        Type IDataContextType.DataContextType { get { return typeof(HeadgearSelectionContentModel); } }

        public HeadgearSelectionContentModel ViewModel { get { return (HeadgearSelectionContentModel)DataContext; } }

        private void SetBindingThis(HeadgearSelectionContentModel value)
        {
            var item = value.Item;
            // Each bind replaces the thumbnail model with a new one, so the thumbnail shows the
            // item as it was at the last rebind.
            _thumbnailControl.DataContext = new ItemThumbnailContentModel(item.Type, item.ImageId, false, value.IsEquipped);
        }

        private void SetItemName(string value)
        {
            _itemNameText.text = value;
        }

        private void OnStart()
        {
            // Null contexts are skipped, so clearing the model leaves the previous thumbnail and
            // name in place.
            DataContextChanged.Subscribe(dc => {
                if (ViewModel == null)
                {
                    return;
                }
                SetBindingThis(ViewModel);
                SetItemName(ViewModel?.ItemName);
            });
            SourcePropertyChangedEvent.Subscribe(value => {
                switch (value.EventArgs.PropertyName)
                {
                    case Id<HeadgearSelectionContentModel>._.Item:
                    case Id<HeadgearSelectionContentModel>._.IsEquipped:
                        break;
                    case Id<HeadgearSelectionContentModel>._.ItemName:
                        SetItemName(ViewModel?.ItemName);
                        break;
                }
            });
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetItemName(ViewModel?.ItemName);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
        }
    }
}
