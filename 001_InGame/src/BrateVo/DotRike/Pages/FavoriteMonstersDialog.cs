/*
 * Lets the player mark tamed monsters as favorites, up to a limit read from the gallery settings
 * master, and then either save the selection or discard it. FavoriteMonstersDialogModel builds one
 * content model per tamed enemy in the gallery and flags the ones already in the gallery's
 * favorite list. It also keeps a current/maximum count and raises a property change notification
 * when that count is set. FavoriteMonstersDialog binds the count and the list to its UI, and sends
 * list clicks and gamepad scroll selections through ToggleFavorite. Toggling only changes the
 * content models; the gallery is written only when the decide action calls SaveFavoriteMonsters
 * before the dialog closes with true.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.UI;
using WelneLio;
using WelneLio.Common;
using WelneLio.UI.Controls;
using TaskNavigation.Navigatables;
using TaskNavigation.Navigatables.Dialogs;
using GeneratedCommon;
using GeneratedCommon.Data;
using GeneratedCommon.Tasks;
using BrateVo.DotRike.Dialog;

namespace BrateVo.DotRike.Pages
{
    // ダイアログのモデル
    public class FavoriteMonstersDialogModel : BindableBase
    {
        // INotifyPropertyChanged をサポートする Property 群
        private static readonly PropertyChangedEventArgs FavoriteCountProperty = new PropertyChangedEventArgs("FavoriteCount");

        // バインディングに使用するプロパティ
        private Game.Children.GalleryModel _galleryModel;
        /// <summary>
        /// One entry per tamed enemy, in the order GetAllTamedEnemies yields them; each entry is
        /// given its position in this array as its index.
        /// </summary>
        public FavoriteMonstersContentModel[] ContentModels { get; private set; }
        /// <summary>
        /// Limit taken from GallerySettingMaster when the model is built.
        /// </summary>
        public int FavoriteMaxCount { get; private set; }
        /// <summary>
        /// Becomes true on any recount after construction, including Deregistration, even if the
        /// flags end up as they started; nothing shown resets it to false.
        /// </summary>
        public bool IsChanged { get; private set; }

        /// <summary>
        /// Backing storage for notifying properties, so SetProperty can take the field by ref.
        /// </summary>
        private struct NotifyRecord
        {
            public Fraction<int> FavoriteCount;
        }
        private NotifyRecord _value;

        public FavoriteMonstersDialogModel(Game.Children.GalleryModel galleryModel, MasterRepository masters)
        {
            _galleryModel = galleryModel;
            FavoriteMaxCount = masters.GallerySettingMaster.FavoriteMaxCount;
            IsChanged = false;
            // The current favorites are materialized once, so every entry's Contains check reads
            // the same snapshot.
            var favorites = GetFavorites().ToArray();
            ContentModels = galleryModel
                .GetAllTamedEnemies()
                .Select((x, index) => new FavoriteMonstersContentModel(index, (GalleryMasterEnemy)x.GalleryMaster, favorites.Contains(x.GalleryMasterId)))
                .ToArray();
            // Sets the initial count without marking IsChanged, unlike UpdateFavoriteCount.
            CreateFavoriteCount();
        }

        public IEnumerable<int> GetFavorites()
        {
            return _galleryModel.FavoriteMonsters;
        }

        private int CurrentFavoriteCount
        {
            // Counted again from the entries on every read, so toggles made directly on content
            // models are included.
            get { return ContentModels.Count(x => x.IsFavorite); }
        }
        public void UpdateFavoriteCount()
        {
            CreateFavoriteCount();
            IsChanged = true;
        }

        private void CreateFavoriteCount()
        {
            // Goes through the FavoriteCount setter so the dialog can hear the change; for
            // example, 3 flagged entries with a limit of 10 gives 3/10.
            FavoriteCount = new Fraction<int>(CurrentFavoriteCount, FavoriteMaxCount);
        }

        public bool CanRegistered()
        {
            // Strictly less than: with a limit of 5 and 5 favorites nothing more can be added, and
            // a limit of 0 blocks every registration.
            return CurrentFavoriteCount < FavoriteMaxCount;
        }

        public void Deregistration()
        {
            // Clears every flag first and recounts only once at the end.
            foreach (var content in ContentModels)
            {
                content.IsFavorite = false;
            }
            UpdateFavoriteCount();
        }

        public void SaveFavoriteMonsters()
        {
            // Only the ids of entries still flagged are passed, in list order.
            _galleryModel.UpdateFavoriteMonsters(ContentModels.Where(x => x.IsFavorite).Select(x => x.GalleryMasterEnemy.Id));
        }

        // バインディングに使用するプロパティ
        public Fraction<int> FavoriteCount
        {
            get { return _value.FavoriteCount; }
            // Uses the cached static event args rather than allocating new ones on each change.
            set { SetProperty(ref _value.FavoriteCount, value, FavoriteCountProperty); }
        }
    }

    // ダイアログ
    [DataContextType(typeof(FavoriteMonstersDialogModel))]
    public class FavoriteMonstersDialog : ResultDialogBase<bool>, IDataContextType, IDialogUser, IComposite, IAudioConsumer
    {
        [SerializeField] private Text _titleText = default;
        [SerializeField] private Text _itemCountText = default;
        [SerializeField] private ScrollRect _scrollRect = default;
        [SerializeField] private Text _contentListText = default;
        [SerializeField] private ListView _contentListView = default;
        [SerializeField] private UI.CommonToggle _deregistrationToggle = default;
        [SerializeField] private UI.CommonButton _closeButton = default;
        [SerializeField] private UI.CommonButton _decideButton = default;

        // Data context を推論するためのヘルパ
        Type IDataContextType.DataContextType { get { return typeof(FavoriteMonstersDialogModel); } }

        // View model に対するキャスト済み data context
        public FavoriteMonstersDialogModel ViewModel { get { return (FavoriteMonstersDialogModel)DataContext; } }

        // Binding 用のメソッド群
        private void SetBindingThis(FavoriteMonstersDialogModel value)
        {
            var gamePadController = this.GetDataBagValue<GamePadController>();
            // The gamepad scroll callback maps the focused row index back to its content model and
            // toggles it, the same path a list click takes, so the limit check applies to both.
            DataContextDisposables.Add(new UI.GamePadScroll(gamePadController, _scrollRect, index =>
            {
                var model = (FavoriteMonstersContentModel)_contentListView.ItemsSource[index];
                ToggleFavorite(value, model);
            }));
            // Y flips the deregistration toggle, and only the switch to off clears all favorites.
            // SetFavoriteCount keeps the toggle on whenever at least one favorite exists, so
            // switching it off always means clearing.
            gamePadController.ToggleChangedButtonDown(GamePadController.ButtonType.Y, _deregistrationToggle, DataContextDisposables, isOn =>
            {
                if (!isOn)
                {
                    value.Deregistration();
                }
            });
            // A saves the flags to the gallery and then closes with true; B closes with false and
            // leaves the gallery untouched.
            gamePadController.ClickButtonDown(GamePadController.ButtonType.A, _decideButton, Disposables, () =>
            {
                value.SaveFavoriteMonsters();
                Close(true);
            });
            gamePadController.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () =>
            {
                Close(false);
            });
        }
        private void SetFavoriteCount(Fraction<int> value)
        {
            _itemCountText.text = value.Format();
            // The counter turns to the negative colour once the limit is reached: 5/5 is drawn in
            // NegativeColor, 4/5 in DefaultColor.
            _itemCountText.color = (value.Top < value.Bottom ? ColorConstants.DefaultColor : ColorConstants.NegativeColor).ToColor();
            // With zero favorites the toggle is switched off and disabled, and its label is faded
            // to half alpha at once (duration 0). Otherwise it is on and usable.
            bool isInteractable = value.Top > 0;
            _deregistrationToggle.IsOn = isInteractable;
            _deregistrationToggle.Interactable = isInteractable;
            _deregistrationToggle.Text.CrossFadeAlpha(isInteractable ? 1f : 0.5f, 0f, true);
        }

        private void SetContentModels(FavoriteMonstersContentModel[] value)
        {
            // The empty-list message appears only when there are no entries; a null array counts
            // as empty.
            _contentListText.text = value.EmptyIfNull().Any() ? string.Empty : TermDefinition.FavoriteMonstersDialog.NoCapturedMonstersMessage;
            _contentListView.DataContext = value;
            // Clicks on list items are toggled against whatever view model is current when the
            // click arrives.
            DataContextDisposables.Add(_contentListView.ItemClicked.Subscribe(x => ToggleFavorite(ViewModel, x)));
        }

        // ハンドラ
        void OnStart()
        {
            // Rebinds the count, list and input when the data context is replaced; a null context
            // is ignored.
            DataContextChanged
                .Subscribe(dc =>
                {
                    if (ViewModel == null) return;
                    SetBindingThis(ViewModel);
                    SetFavoriteCount(ViewModel?.FavoriteCount);
                    SetContentModels(ViewModel?.ContentModels);
                });
            // DataContext 内の任意のプロパティの通知を受け取る
            SourcePropertyChangedEvent
                .Subscribe(value =>
                {
                    // FavoriteCount notifications come from the model's setter and refresh the
                    // counter and the deregistration toggle.
                    switch (value.EventArgs.PropertyName)
                    {
                    case "FavoriteCount":
                        SetFavoriteCount(ViewModel?.FavoriteCount);
                        break;
                    case "ContentModels":
                        SetContentModels(ViewModel?.ContentModels);
                        break;
                    }
                });
            // Handles a data context that was already set before the subscriptions above existed.
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetFavoriteCount(ViewModel?.FavoriteCount);
                SetContentModels(ViewModel?.ContentModels);
            }
        }

        // ライフサイクルハンドラ: ダイアログ起動後
        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            this.Play(ResourceModel.SoundEffects.SystemOpenDialog);

            // The localized labels and the close button's cancel sound are applied after binding
            // and the open sound.
            _titleText.text = TermDefinition.FavoriteMonstersDialog.Title;
            _deregistrationToggle.Label = TermDefinition.FavoriteMonstersDialog.DeregistrationButtonLabel;
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = ResourceModel.SoundEffects.SystemCancel;
            _decideButton.Label = TermDefinition.Common.Decide;
        }

        // 各メソッドに bind する処理

        private void ToggleFavorite(FavoriteMonstersDialogModel model, FavoriteMonstersContentModel contentModel)
        {
            // Adding is refused once the limit is reached, and a message with the maximum is shown
            // without waiting for it; removing is always allowed. For example, with a limit of 10
            // and 10 favorites, tapping an unflagged entry shows the message, while tapping a
            // flagged entry unflags it and the count becomes 9/10.
            if (!contentModel.IsFavorite && !model.CanRegistered())
            {
                (this.GetDialogGroup()
                    .ShowAsync(string.Format(TermDefinition.EnemyGalleryDetailDialog.FavoriteLimitFormat, model.FavoriteMaxCount)))
                    .FireAndForget();
                return;
            }

            // Flips the flag, then recounts, which updates FavoriteCount and sets IsChanged.
            contentModel.IsFavorite = !contentModel.IsFavorite;
            model.UpdateFavoriteCount();
        }
    }
}
