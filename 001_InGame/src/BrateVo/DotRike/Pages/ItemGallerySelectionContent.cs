/*
 * Displays one item or equipment cell in the gallery selection list and defines the model behind
 * it. When a data context arrives, SetBindingThis shows the item's name and icon once the entry is
 * unlocked. A locked entry shows "???" with a black tint, or only placeholder text when its
 * gallery master hides unacquired entries. Clicks are passed on to the owning list with this view
 * as the sender.
 */
using System;
using WelneLio;
using WelneLio.UI;
using WelneLio.UI.Controls;
using BrateVo.DotRike.UI;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages
{
    [DataContextType(typeof(ItemGallerySelectionContentModel))]
    public class ItemGallerySelectionContent : CommonView, WelneLio.IDataContextType
    {
        [SerializeField]
        CommonButton _contentButton = null;

        [SerializeField]
        Image _thumbnailImage = null;

        [SerializeField]
        Text _nameText = null;

        [SerializeField]
        Text _unknownThumbnailText = null;

        System.Type WelneLio.IDataContextType.DataContextType
        {
            get { return typeof(ItemGallerySelectionContentModel); }
        }

        public ItemGallerySelectionContentModel ViewModel
        {
            get { return (ItemGallerySelectionContentModel)DataContext; }
        }

        void SetBindingThis(ItemGallerySelectionContentModel value)
        {
            // The item master is read whether the entry is unlocked or not, because the icon
            // branch needs it.
            var itemMaster = value.ItemAchievement.ItemMaster;

            //isunlockされている場合は元のカラーを表示
            _thumbnailImage.color = value.IsUnlocked ? Color.white : Color.black;

            //名前表示
            _nameText.text = value.IsUnlocked ? itemMaster.Name : "???";

            //非表示
            if (value.GalleryAchievement.GalleryMaster.HideIfNotAquired && !value.IsUnlocked)
            {
                _unknownThumbnailText.gameObject.SetActive(true);
            }
            //表示
            else
            {
                // The icon is loaded only in this branch, so a hidden locked entry never shows its
                // real icon.
                _thumbnailImage.SetItemIcon(itemMaster);
                _unknownThumbnailText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Binds at once when a view model is already present at start, and binds again on every
        /// later data context change; a null context is ignored.
        /// </summary>
        void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null) return;
                SetBindingThis(ViewModel);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case nameof(ViewModel.ItemAchievement):
                    case nameof(ViewModel.Index):
                    case nameof(ViewModel.IsUnlocked):
                    case nameof(ViewModel.GalleryAchievement):
                    default:
                        break;
                }
            });

            //属性をセット
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();

            OnStart();

            // Forwards clicks as this view through _Click; the subscription is disposed along with
            // the view.
            Disposables.Add(_contentButton.Click.Subscribe(() => _Click.OnNext(this)));
        }
    }

    public class ItemGallerySelectionContentModel : GallerySelectionContentModelBase
    {
        /// <summary>
        /// Unlocked is the acquired flag, which is true when this run acquired the item or when a
        /// stored gallery record exists.
        /// </summary>
        public ItemGallerySelectionContentModel(int index, GalleryAchievementItem itemAchievement)
            : base(index, itemAchievement, itemAchievement.IsAcquired)
        {
            ItemAchievement = itemAchievement;
        }

        public GalleryAchievementItem ItemAchievement { get; private set; }
    }
}
