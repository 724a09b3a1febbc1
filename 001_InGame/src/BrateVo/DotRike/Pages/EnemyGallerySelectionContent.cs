/*
 * Displays one enemy cell in the gallery selection list and defines the model behind it. When a
 * data context arrives, SetBindingThis reads the model once: a locked entry gets a black-tinted
 * thumbnail, or only a placeholder text when its gallery master hides unacquired entries, and the
 * crystal and tamed badges follow the model's flags. The model counts an enemy as unlocked once it
 * has at least one kill, and it works out the badge flags from the merged achievement counts.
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
    [DataContextType(typeof(EnemyGallerySelectionContentModel))]
    public class EnemyGallerySelectionContent : CommonView, WelneLio.IDataContextType
    {
        [SerializeField]
        CommonButton _contentButton = null;

        [SerializeField]
        Image _thumbnailImage = null;

        [SerializeField]
        Text _unknownThumbnailText = null;

        [SerializeField]
        Image _crystalIconImage = null;

        [SerializeField]
        Image _tamedIconImage = null;

        System.Type WelneLio.IDataContextType.DataContextType
        {
            get { return typeof(EnemyGallerySelectionContentModel); }
        }

        public EnemyGallerySelectionContentModel ViewModel
        {
            get { return (EnemyGallerySelectionContentModel)DataContext; }
        }

        /// <summary>
        /// Sets the tint before the image branch, so a locked entry whose thumbnail still loads
        /// shows as a black silhouette, while an unlocked one shows in white, its original colours.
        /// </summary>
        void SetBindingThis(EnemyGallerySelectionContentModel value)
        {
            //isunlockされている場合は元のカラーを表示
            _thumbnailImage.color = value.IsUnlocked ? Color.white : Color.black;

            // A hidden, locked entry never loads its thumbnail; only the placeholder text is
            // turned on.
            if (value.GalleryAchievement.GalleryMaster.HideIfNotAquired && !value.IsUnlocked)
            {
                _unknownThumbnailText.gameObject.SetActive(true);
            }
            else
            {
                var resourceId = value.EnemyAchievement.EnemyMaster.ImageId;
                _thumbnailImage.SetGalleryThumbnailImage(resourceId);
                _unknownThumbnailText.gameObject.SetActive(false);
            }

            _crystalIconImage.gameObject.SetActive(value.IsAcquiredCrystal);
            _tamedIconImage.gameObject.SetActive(value.IsTamed);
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
                    case nameof(ViewModel.EnemyAchievement):
                    case nameof(ViewModel.IsAcquiredCrystal):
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

            // Sends clicks on as this view through _Click, which lets the owning list learn which
            // cell was pressed; the subscription is disposed along with the view.
            Disposables.Add(_contentButton.Click.Subscribe(() => _Click.OnNext(this)));
        }
    }

    public class EnemyGallerySelectionContentModel : GallerySelectionContentModelBase
    {
        /// <summary>
        /// Unlocked means killed at least once, so an achievement with KilledCount 0 gives a locked
        /// cell even if other counts are set.
        /// </summary>
        public EnemyGallerySelectionContentModel(int index, GalleryAchievementEnemy enemyAchievement)
            : base(index, enemyAchievement, enemyAchievement.KilledCount > 0)
        {
            EnemyAchievement = enemyAchievement;
        }

        public GalleryAchievementEnemy EnemyAchievement { get; private set; }

        public bool IsAcquiredCrystal
        {
            // True after at least one crystal drop; for example, CrystalDroppedCount 2 gives true.
            get { return EnemyAchievement.CrystalDroppedCount > 0; }
        }

        public bool IsDropCrystal
        {
            get { return EnemyAchievement.EnemyMaster.IsDropCrystal; }
        }

        public bool IsTamed
        {
            // A null IsTamed counts as not tamed.
            get { return EnemyAchievement.IsTamed.GetValueOrDefault(false); }
        }
    }
}
