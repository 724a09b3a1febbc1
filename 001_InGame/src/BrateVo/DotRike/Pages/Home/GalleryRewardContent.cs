/*
 * A list item view that shows one gallery reward, with an item thumbnail and a display name, taken
 * from a GalleryRewardContentModel. Values are pushed when the data context changes, when a named
 * property changes, and once at start if a model is already present.
 */
using System;
using GeneratedCommon.Data;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Common.Thumbnail;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(GalleryRewardContentModel))]
    public class GalleryRewardContent : CommonView, IDataContextType
    {
        [SerializeField] private ContentControl _thumbnailControl;
        [SerializeField] private Text _nameText;

        System.Type IDataContextType.DataContextType => typeof(GalleryRewardContentModel);

        public GalleryRewardContentModel ViewModel => (GalleryRewardContentModel) DataContext;

        private void SetThumbnail(ItemThumbnailContentModel value)
        {
            // Handing the thumbnail model to the ContentControl lets that control pick and bind
            // the thumbnail view.
            _thumbnailControl.DataContext = value;
        }

        private void SetDisplayName(string value)
        {
            _nameText.text = value;
        }

        private void OnStart()
        {
            // A null context is ignored, so the previous thumbnail and name stay visible.
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null) return;
                SetThumbnail(ViewModel == null ? default : ViewModel.Thumbnail);
                SetDisplayName(ViewModel == null ? default : ViewModel.DisplayName);
            });
            // Only Thumbnail and DisplayName are handled. A null model in this path clears both,
            // because default is null for each.
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case nameof(GalleryRewardContentModel.Thumbnail):
                        SetThumbnail(ViewModel == null ? default : ViewModel.Thumbnail);
                        break;
                    case nameof(GalleryRewardContentModel.DisplayName):
                        SetDisplayName(ViewModel == null ? default : ViewModel.DisplayName);
                        break;
                }
            });
            // Covers a data context that was set before OnStart subscribed.
            if (ViewModel != null)
            {
                SetThumbnail(ViewModel == null ? default : ViewModel.Thumbnail);
                SetDisplayName(ViewModel == null ? default : ViewModel.DisplayName);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
        }
    }
}
