/*
 * Dialog that lists one gallery category and opens a detail dialog for the chosen entry. When the
 * model is bound, SetBindingThis fills the title and the progress counts and sets up gamepad
 * scrolling, while SetContentModels feeds the list view and routes clicks. Both routes, click and
 * gamepad, end in ShowGalleryDetailDialogAsync. For a locked entry it shows a short notice;
 * otherwise it builds an enemy or item detail dialog over the whole content array, starting at the
 * chosen index. The B button and the close button both close the dialog.
 */
using System;
using System.Linq;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages
{
    [DataContextType(typeof(GallerySelectionDialogModel))]
    public class GallerySelectionDialog
        : ResultDialogBase<int>
        , WelneLio.IDataContextType
        , IDialogUser
        , IComposite
        , IAudioConsumer
    {
        [SerializeField]
        Text _titleText = null;

        [SerializeField]
        Text _itemCountText = null;

        [SerializeField]
        GameObject _crystalCountGroup = null;
        [SerializeField]
        Image _crystalIconImage = null;
        [SerializeField]
        Text _crystalCountText = null;

        [SerializeField]
        ScrollRect _scrollRect = null;

        [SerializeField]
        ListView _contentListView = null;

        [SerializeField]
        CommonButton _closeButton = null;

        System.Type WelneLio.IDataContextType.DataContextType
        {
            get { return typeof(GallerySelectionDialogModel); }
        }

        public GallerySelectionDialogModel ViewModel
        {
            get { return (GallerySelectionDialogModel)DataContext; }
        }

        /// <summary>
        /// Runs on each bind, and each run adds a new GamePadScroll to DataContextDisposables,
        /// whose lifetime is tied to the data context.
        /// </summary>
        void SetBindingThis(GallerySelectionDialogModel value)
        {
            _itemCountText.text = value.Count.Format();

            //クリスタルコンプリート数
            if (value.CrystalCount != null)
            {
                _crystalIconImage.SetItemIcon(ItemCategoryType.Crystal);
                _crystalCountText.text = value.CrystalCount.Format();
                _crystalCountGroup.SetActive(true);
            }
            else
            {
                _crystalCountGroup.SetActive(false);
            }

            //タイトルを設定
            var title = "";
            switch (value.GalleryType)
            {
                case GalleryMasterType.Enemy:
                    title = TermDefinition.GallerySelectionDialog.EnemyGallery;
                    break;
                case GalleryMasterType.Item:
                    title = TermDefinition.GallerySelectionDialog.ItemGallery;
                    break;
                case GalleryMasterType.Equipment:
                    title = TermDefinition.GallerySelectionDialog.EquipmentGallery;
                    break;
                default:
                    break;
            }
            _titleText.text = title;

            //スクロールの処理
            var gamePadController = this.GetDataBagValue<GamePadController>();
            // The gamepad callback maps a list index back to its content model through the list
            // view's items, then follows the same path as a click, using the ContentModels
            // captured at bind time.
            DataContextDisposables.Add(new GamePadScroll(gamePadController, _scrollRect, index =>
            {
                var item = (GallerySelectionContentModelBase)(_contentListView.ItemsSource[index]);
                ShowGalleryDetailDialogAsync(item, value.ContentModels);
            }));
        }

        IDisposable _itemClickedSubscription;

        /// <summary>
        /// Each call replaces the earlier ItemClicked subscription, so only the handler for the
        /// current ContentModels stays active.
        /// </summary>
        void SetContentModels(GallerySelectionContentModelBase[] value)
        {
            _contentListView.DataContext = value;
            _itemClickedSubscription?.Dispose();
            // The handler captures this call's array, so a detail dialog always opens on the
            // models the list was built from.
            _itemClickedSubscription = _contentListView.ItemClicked.Subscribe(x =>
            {
                ShowGalleryDetailDialogAsync(x, value);
            });
            // The subscription is also added to DataContextDisposables, which disposes it with the
            // data context if no later call replaces it first.
            DataContextDisposables.Add(_itemClickedSubscription);
        }

        void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null) return;
                SetBindingThis(ViewModel);
                // Content models are set after SetBindingThis, which means the title and counts
                // are already in place when the list fills.
                SetContentModels(ViewModel?.ContentModels);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    // Only a ContentModels change rebuilds the list; other property changes do
                    // nothing here.
                    case nameof(ViewModel.ContentModels):
                        SetContentModels(ViewModel?.ContentModels);
                        break;
                    case nameof(ViewModel.Count):
                    default:
                        break;
                }
            });

            //属性をセット
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetContentModels(ViewModel?.ContentModels);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();

            OnStart();

            //ダイアログオープン音
            this.Play(SoundEffects.SystemOpenDialog);

            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            // Maps the gamepad B button to the close button, with its cancel sound, and to Close;
            // the mapping is disposed with the dialog.
            this.GetDataBagValue<GamePadController>().ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, Close);
        }

        /// <summary>
        /// アイテム選択ダイアログの表示
        /// </summary>
        void ShowGalleryDetailDialogAsync(GallerySelectionContentModelBase selectionContent, GallerySelectionContentModelBase[] contentModels)
        {
            // Index doubles as the array position, because the models are numbered in creation
            // order.
            var index = selectionContent.Index;
            // The clicked entry's runtime type picks the branch, and the whole array is then cast
            // to that type, so every entry must share that type; CreateContentModels builds one
            // type per gallery.
            if (selectionContent is EnemyGallerySelectionContentModel)
            {
                if (!contentModels[index].IsUnlocked)
                {
                    this.GetDialogGroup().ShowAsync(TermDefinition.GallerySelectionDialog.UnacquiredEnemy).FireAndForget();
                    return;
                }

                // The detail dialog gets the full enemy array plus the start index, which lets it
                // move between entries.
                var enemyContentModels = contentModels.Cast<EnemyGallerySelectionContentModel>().ToArray();
                var dialogModel = this.GetDataBagValue<DialogModelFactory>().CreateEnemyGalleryDetail(index, enemyContentModels);
                var dialog = this.GetDialogGroup().ShowAsync(dialogModel);
                dialog.FireAndForget();
            }
            else
            {
                if (!contentModels[index].IsUnlocked)
                {
                    this.GetDialogGroup().ShowAsync(TermDefinition.GallerySelectionDialog.UnacquiredItem).FireAndForget();
                    return;
                }

                // Item and equipment galleries both use ItemGallerySelectionContentModel, so they
                // share this branch.
                var itemContentModels = contentModels.Cast<ItemGallerySelectionContentModel>().ToArray();
                var dialogModel = this.GetDataBagValue<DialogModelFactory>().CreateItemGalleryDetail(index, itemContentModels);
                var dialog = this.GetDialogGroup().ShowAsync(dialogModel);
                dialog.FireAndForget();
            }
        }
    }
}
