/*
 * Shows one unlocked item's gallery entry in a dialog with its name, description and icon, and
 * lets the player step through the other unlocked entries. The model keeps an index into the entry
 * array and publishes the current entry through ItemAchievement. The Left/Right buttons call
 * AddIndex, and the resulting property change reaches the dialog through
 * SourcePropertyChangedEvent, which redraws through SetItemAchievement.
 */
using WelneLio;
using WelneLio.UI.Controls;

using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using System.ComponentModel;

using BrateVo.DotRike.UI;

namespace BrateVo.DotRike.Pages
{
    public class ItemGalleryDetailDialogModel
        : WelneLio.ComponentModel.DisposeOnDetachingBindableBase
    {
        private readonly ItemGallerySelectionContentModel[] _contentModels;
        private int _index = 0;
        public bool PrevButtonEnable { get; private set; }
        public bool NextButtonEnable { get; private set; }
        /// <summary>
        /// Both arrows show together only when more than one entry is unlocked. AddIndex(0)
        /// publishes the starting entry, but a step of 0 cannot move the index, so the given index
        /// must name an unlocked entry once wrapped.
        /// </summary>
        public ItemGalleryDetailDialogModel(int index, ItemGallerySelectionContentModel[] contentModels)
        {
            _contentModels = contentModels;
            _index = index;
            NextButtonEnable =
            PrevButtonEnable = _contentModels.Count(x => x.IsUnlocked) > 1;
            AddIndex(0);
        }

        /// <summary>
        /// Moves by value until an unlocked entry is reached, wrapping to 0 past the end and to the
        /// last slot below 0, then publishes that entry. For entries [unlocked, locked, locked],
        /// AddIndex(-1) from 0 wraps to 2, steps to 1, then 0, and republishes the same entry. At
        /// least one entry must be unlocked for the loop to end.
        /// </summary>
        public void AddIndex(int value)
        {
            do
            {
                _index += value;
                if (_index >= _contentModels.Length)
                {
                    _index = 0;
                }
                else if (_index < 0)
                {
                    _index = _contentModels.Length - 1;
                }
            }
            while (_contentModels[_index].IsUnlocked == false);
            ItemAchievement = _contentModels[_index].ItemAchievement;
        }

        /// <summary>
        /// Event args reused for every ItemAchievement change notification.
        /// </summary>
        private static readonly PropertyChangedEventArgs ItemAchievementProperty = new PropertyChangedEventArgs(nameof(ItemAchievement));

        private struct NotifyRecord
        {
            public GalleryAchievementItem ItemAchievement;
        };

        NotifyRecord _value;
        public GalleryAchievementItem ItemAchievement
        {
            get { return _value.ItemAchievement; }
            set { this.SetProperty(ref _value.ItemAchievement, value, ItemAchievementProperty); }
        }
    }

    [DataContextType(typeof(ItemGalleryDetailDialogModel))]
    public class ItemGalleryDetailDialog
        : TaskNavigation.Navigatables.Dialogs.DialogBase
        , IDataContextType
        , IAudioConsumer
        , IComposite
    {
        [SerializeField]
        private Text _titleText = null;
        [SerializeField]
        private CommonButton _prevButton = default;
        [SerializeField]
        private CommonButton _nextButton = default;
        [SerializeField]
        private Image _thumbnailImage = null;

        [SerializeField]
        private Text _descriptionText = null;
        [SerializeField]
        private CommonButton _closeButton = default;

        System.Type IDataContextType.DataContextType { get { return typeof(ItemGalleryDetailDialogModel); } }

        public ItemGalleryDetailDialogModel ViewModel { get { return (ItemGalleryDetailDialogModel)DataContext; } }

        /// <summary>
        /// Arrow handlers are held in DataContextDisposables and call AddIndex on the model passed
        /// in here.
        /// </summary>
        private void SetBindingThis(ItemGalleryDetailDialogModel value)
        {
            var pad = this.GetDataBagValue<GamePadController>();
            _prevButton.gameObject.SetActive(value.PrevButtonEnable);
            pad.ClickButtonDown(GamePadController.ButtonType.Left, _prevButton, DataContextDisposables, () => value.AddIndex(-1));
            _nextButton.gameObject.SetActive(value.NextButtonEnable);
            pad.ClickButtonDown(GamePadController.ButtonType.Right, _nextButton, DataContextDisposables, () => value.AddIndex(1));
        }

        /// <summary>
        /// Reads only the item master; the achievement's own values are not displayed.
        /// </summary>
        private void SetItemAchievement(GalleryAchievementItem value)
        {
            var achivement = value;
            var master = achivement.ItemMaster;
            _titleText.text = master.Name;
            _descriptionText.text = master.Description;
            _thumbnailImage.SetItemIcon(master);

        }

        /// <summary>
        /// The subscriptions cover a model assigned later; the trailing check covers one already
        /// present at start.
        /// </summary>
        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                    return;

                SetBindingThis(ViewModel);
                SetItemAchievement(ViewModel?.ItemAchievement);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case "ItemAchievement":
                        SetItemAchievement(ViewModel?.ItemAchievement);
                        break;
                    // The arrow flags are set only in the model constructor, so nothing is redone
                    // here.
                    case "PrevButtonEnable":
                        break;
                    case "NextButtonEnable":
                        break;
                }
            });

            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetItemAchievement(ViewModel?.ItemAchievement);
            }
        }



        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();

            this.Play(ResourceModel.SoundEffects.SystemOpenDialog);

            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = ResourceModel.SoundEffects.SystemCancel;

            // B closes the dialog, the same as the close button.
            this.GetDataBagValue<GamePadController>().ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close());
        }
    }
}
