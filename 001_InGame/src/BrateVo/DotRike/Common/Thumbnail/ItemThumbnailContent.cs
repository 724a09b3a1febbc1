/*
 * An item icon thumbnail that shows the item image, plus markers for equipped, cursed and
 * unidentified, from an ItemThumbnailContentModel. On start it subscribes to DataContext changes
 * for a full refresh and to property changes for the three markers. It also fills at once if a
 * model is already set. The icon itself is drawn only on a full refresh, because ItemType and
 * ImageId notifications are ignored.
 */
namespace BrateVo.DotRike.Common.Thumbnail
{
    using WelneLio;
    using WelneLio.UI.Controls;
    using BrateVo.DotRike.UI;
    using System;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// アイテムサムネイルのビュー
    /// </summary>
    [DataContextTypeAttribute(typeof(ItemThumbnailContentModel))]
    public class ItemThumbnailContent : CommonTangibleView, IDataContextType
    {
        /// <summary>
        /// The image fields are protected, so derived views can reach them.
        /// </summary>
        [SerializeField]
        protected Image _thumbnailImage;

        [SerializeField]
        protected Image _equipedIconImage;

        [SerializeField]
        protected Image _unidentifiedIconImage;

        [SerializeField]
        protected Image _cursedIconImage;

        System.Type IDataContextType.DataContextType
        {
            get
            {
                return typeof(ItemThumbnailContentModel);
            }
        }

        /// <summary>
        /// ItemThumbnailModel view model.
        /// </summary>
        public ItemThumbnailContentModel ViewModel => (ItemThumbnailContentModel)DataContext;

        /// <summary>
        /// Set binding values to this view.
        /// </summary>
        private void SetBindingThis(ItemThumbnailContentModel value)
        {
            // The icon is chosen by the item category together with the image id.
            _thumbnailImage.SetItemIcon(value.ItemType, value.ImageId);
        }

        private void SetIsEquipped(bool value)
        {
            _equipedIconImage.gameObject.SetActive(value);
        }

        private void SetIsCursed(bool value)
        {
            _cursedIconImage.gameObject.SetActive(value);
        }

        private void SetIsUnidentified(bool value)
        {
            _unidentifiedIconImage.gameObject.SetActive(value);
        }

        private void OnStart()
        {
            // Bind to the DataContext.
            this.DataContextChanged.Subscribe(dc =>
            {
                // A cleared context leaves the previous icon and markers showing.
                if (this.ViewModel == null) return;

                this.SetBindingThis(this.ViewModel);
                this.SetIsEquipped(this.ViewModel != null && this.ViewModel.IsEquipped);
                this.SetIsCursed(this.ViewModel != null && this.ViewModel.IsCursed);
                this.SetIsUnidentified(this.ViewModel != null && this.ViewModel.IsUnidentified);
            });

            this.SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    // Listed so that these names are ignored. The icon changes only on a full
                    // refresh.
                    case nameof(ItemThumbnailContentModel.ItemType):
                    case nameof(ItemThumbnailContentModel.ImageId):
                        break;

                    case nameof(ItemThumbnailContentModel.IsEquipped):
                        this.SetIsEquipped(this.ViewModel != null && this.ViewModel.IsEquipped);
                        break;

                    case nameof(ItemThumbnailContentModel.IsCursed):
                        this.SetIsCursed(this.ViewModel != null && this.ViewModel.IsCursed);
                        break;

                    case nameof(ItemThumbnailContentModel.IsUnidentified):
                        this.SetIsUnidentified(this.ViewModel != null && this.ViewModel.IsUnidentified);
                        break;
                }
            });

            // If DataContext has been set at this timing, I believe the first notification of DataContext
            // is delayed due to the delay of the startup sequence.
            // To avoid a held state, initialize with this.ViewModel.
            if (this.ViewModel != null)
            {
                // Covers a model set before start, as in the DataContextChanged handler.
                this.SetBindingThis(this.ViewModel);
                this.SetIsEquipped(this.ViewModel != null && this.ViewModel.IsEquipped);
                this.SetIsCursed(this.ViewModel != null && this.ViewModel.IsCursed);
                this.SetIsUnidentified(this.ViewModel != null && this.ViewModel.IsUnidentified);
            }
        }

        /// <summary>
        /// Called when Start Methods.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();

            this.OnStart();
        }
    }
}
