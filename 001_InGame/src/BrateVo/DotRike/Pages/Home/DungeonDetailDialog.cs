/*
 * Shows one dungeon's details in a dialog that resolves to true when the player confirms and false
 * when they back out. On start it plays the open sound and sets the fixed labels and button
 * sounds. OnStart copies each DungeonDetailDialogModel value into its text, image or group through
 * a small setter, both when the data context changes and when a matching property-change name
 * arrives. SetBindingThis ties gamepad A, B and Y, and X for sealed dungeons, to their buttons. It
 * also draws the cleared-achievement toggles, where the icon colour depends on whether every
 * achievement is met and the seal state.
 */
using System;
using System.Linq;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Game.Children;
using WelneLio;
using TaskNavigation.Navigatables.Dialogs;
using BrateVo.DotRike.UI;
using BrateVo.DotRike.ResourceModel;
using WelneLio.UI.Controls;
using GeneratedCommon.Tasks;
namespace BrateVo.DotRike.Pages.Home
{
    using UnityEngine.UI;
    using UnityEngine;

    [DataContextType(typeof(DungeonDetailDialogModel))]
    public partial class DungeonDetailDialog : TaskNavigation.Navigatables.Dialogs.ResultDialogBase<bool>, WelneLio.IDataContextType, BrateVo.DotRike.Dialog.IDialogUser, WelneLio.UI.Controls.IComposite, global::IAudioConsumer
    {
        #pragma warning disable 0108, 0693, 0162
        System.Type WelneLio.IDataContextType.DataContextType
        {
            get
            {
                return typeof(BrateVo.DotRike.Pages.Home.DungeonDetailDialogModel);
            }
        }

        public BrateVo.DotRike.Pages.Home.DungeonDetailDialogModel ViewModel
        {
            get
            {
                return (BrateVo.DotRike.Pages.Home.DungeonDetailDialogModel)this.DataContext;
            }
        }

        /// <summary>
        /// Runs on every data-context change as well as on the initial bind, and each run registers
        /// its gamepad handlers again into DataContextDisposables.
        /// </summary>
        private void SetBindingThis(BrateVo.DotRike.Pages.Home.DungeonDetailDialogModel value)
        {
            GamePadController gamePadController = this.GetDataBagValue<BrateVo.DotRike.GamePadController>();
            // A confirms and ends the dialog with true, which the caller reads as the go-ahead for
            // this dungeon.
            gamePadController.ClickButtonDown(GamePadController.ButtonType.A, _decideButton, this.DataContextDisposables, () =>
            {
                this.Close(true);
            });
            // B ends the dialog with false, which the caller treats as no selection.
            gamePadController.ClickButtonDown(GamePadController.ButtonType.B, _backButton, this.DataContextDisposables, () =>
            {
                this.Close(false);
            });
            // Y opens a nested achievement-detail dialog built from this model's achievement
            // dictionary without closing this one; the task is fired and not awaited.
            gamePadController.ClickButtonDown(GamePadController.ButtonType.Y, _achivementButton, this.DataContextDisposables, () =>
            {
                AchievementDetailDialogModel model = this.GetDataBagValue<BrateVo.DotRike.Pages.DialogModelFactory>().CreateAchievementDetail(value.DungeonAchievement);
                this.GetDialogGroup().ShowAsync<AchievementDetailDialogModel>(model).FireAndForget();
            });
            // The sealed-detail button is visible only when the model has a seal value, and X is
            // bound only in that case, so X does nothing for dungeons without one.
            _sealedDetailButton.gameObject.SetActive(value.Sealed.HasValue);
            if (value.Sealed.HasValue)
            {
                gamePadController.ClickButtonDown(GamePadController.ButtonType.X, _sealedDetailButton, this.DataContextDisposables, () =>
                {
                    // value.Sealed.Value is safe to read here because this handler is registered
                    // only inside the HasValue branch.
                    SealedDetailDialogModel model = this.GetDataBagValue<BrateVo.DotRike.Pages.DialogModelFactory>().CreateSealedDetail(value.Sealed.Value);
                    this.GetDialogGroup().ShowAsync(model).FireAndForget();
                });
            }
            // The icon is drawn from both the achievement dictionary and the seal value, so it
            // needs the whole model and is done here rather than in a single-property setter.
            this.SetClearedIcon(value.DungeonAchievement, value.Sealed);
        }

        private void SetDungeonName(string value)
        {
            _titleText.text = value;

        }

        private void SetDungeonType(BrateVo.DotRike.DungeonType value)
        {
            _dungeonTypeImage.SetDungeonTypeImage(value);

        }

        private void SetDungeonDescription(string value)
        {
            _descriptionText.text = value;

        }

        private void SetDungeonFloorCount(int value)
        {
            // The floor count is inserted into a shared format string; only the number is supplied
            // here.
            _floorCountValueText.text = string.Format(TermDefinition.CharacterSelectionDialog.DungeonFloorCountFormat, value);

        }

        private void SetDungeonClearCount(int value)
        {
            // The count is first converted with ToSeparateString and then placed into the common
            // count format; the total play count is formatted the same way.
            _clearCountValueText.text = string.Format(TermDefinition.Common.CountFormat, value.ToSeparateString());

        }

        private void SetDungeonTotalPlayCount(int value)
        {
            _totalPlayCountValueText.text = string.Format(TermDefinition.Common.CountFormat, value.ToSeparateString());

        }

        /// <summary>
        /// Hides or shows the whole group of clear and play counts at once; the model turns it off
        /// for puzzle dungeons.
        /// </summary>
        private void SetDungeonRecordGroupEnabled(bool value)
        {
            _recordGroup.SetActive(value);

        }

        private void SetCanBringItem(bool value)
        {
            // Picks one of two fixed texts; no count or other detail is shown for item bringing.
            _bringingItemValueText.text = value ? TermDefinition.DungeonDetailDialog.CanBringItem : TermDefinition.DungeonDetailDialog.CanNotBringItem;

        }
        [SerializeField]
        private UnityEngine.UI.Text _titleText;
        [SerializeField]
        private UnityEngine.UI.Image _dungeonTypeImage;
        /// <summary>
        /// One toggle per achievement slot; SetClearedIcon switches on and shows the first as many
        /// as the achievement dictionary has entries, so at least that many are needed.
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Toggle[] _clearedIconToggles;
        /// <summary>
        /// Index 0 is the gold icon and index 1 the rainbow icon, as read by GoldIconSprite and
        /// RainbowIconSprite, so the array needs at least two entries.
        /// </summary>
        [SerializeField]
        private UnityEngine.Sprite[] _clearTypeSprites;
        [SerializeField]
        private BrateVo.DotRike.UI.CommonButton _achivementButton;
        [SerializeField]
        private UnityEngine.UI.Text _descriptionText;
        [SerializeField]
        private UnityEngine.UI.Text _floorCountLabelText;
        [SerializeField]
        private UnityEngine.UI.Text _floorCountValueText;
        [SerializeField]
        private UnityEngine.UI.Text _bringingItemLabelText;
        [SerializeField]
        private UnityEngine.UI.Text _bringingItemValueText;
        [SerializeField]
        private UnityEngine.GameObject _recordGroup;
        [SerializeField]
        private UnityEngine.UI.Text _clearCountLabelText;
        [SerializeField]
        private UnityEngine.UI.Text _clearCountValueText;
        [SerializeField]
        private UnityEngine.UI.Text _totalPlayCountLabelText;
        [SerializeField]
        private UnityEngine.UI.Text _totalPlayCountValueText;
        [SerializeField]
        private BrateVo.DotRike.UI.CommonButton _sealedDetailButton;
        [SerializeField]
        private BrateVo.DotRike.UI.CommonButton _backButton;
        [SerializeField]
        private BrateVo.DotRike.UI.CommonButton _decideButton;

        /// <summary>
        /// Subscribes to data-context changes and to property-change names, then binds the current
        /// model. All three paths go through the same setters.
        /// </summary>
        private void OnStart()
        {
            this.DataContextChanged.Subscribe((object dc) =>
            {
                // A null context leaves the current display and bindings untouched instead of
                // clearing them.
                if (this.ViewModel == null)
                {
                    return;
                }

                this.SetBindingThis(this.ViewModel);
                // These null checks cannot be hit after the early return above; they keep every
                // setter call in the same form.
                this.SetDungeonName(this.ViewModel == null ? default(string) : this.ViewModel.DungeonName);
                this.SetDungeonType(this.ViewModel == null ? default(BrateVo.DotRike.DungeonType) : this.ViewModel.DungeonType);
                this.SetDungeonDescription(this.ViewModel == null ? default(string) : this.ViewModel.DungeonDescription);
                this.SetDungeonFloorCount(this.ViewModel == null ? 0 : this.ViewModel.DungeonFloorCount);
                this.SetDungeonClearCount(this.ViewModel == null ? 0 : this.ViewModel.DungeonClearCount);
                this.SetDungeonTotalPlayCount(this.ViewModel == null ? 0 : this.ViewModel.DungeonTotalPlayCount);
                this.SetDungeonRecordGroupEnabled(this.ViewModel == null ? false : this.ViewModel.DungeonRecordGroupEnabled);
                this.SetCanBringItem(this.ViewModel == null ? false : this.ViewModel.CanBringItem);
            });

            this.SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    // Each name maps to one setter. Only properties listed here refresh on a
                    // change notification; any other name is ignored.
                    case nameof(DungeonDetailDialogModel.DungeonName):
                        this.SetDungeonName(this.ViewModel == null ? default(string) : this.ViewModel.DungeonName);
                        break;
                    case nameof(DungeonDetailDialogModel.DungeonType):
                        this.SetDungeonType(this.ViewModel == null ? default(BrateVo.DotRike.DungeonType) : this.ViewModel.DungeonType);
                        break;
                    case nameof(DungeonDetailDialogModel.DungeonDescription):
                        this.SetDungeonDescription(this.ViewModel == null ? default(string) : this.ViewModel.DungeonDescription);
                        break;
                    case nameof(DungeonDetailDialogModel.DungeonFloorCount):
                        this.SetDungeonFloorCount(this.ViewModel == null ? 0 : this.ViewModel.DungeonFloorCount);
                        break;
                    case nameof(DungeonDetailDialogModel.DungeonClearCount):
                        this.SetDungeonClearCount(this.ViewModel == null ? 0 : this.ViewModel.DungeonClearCount);
                        break;
                    case nameof(DungeonDetailDialogModel.DungeonAchievement):
                        break;
                    case nameof(DungeonDetailDialogModel.DungeonTotalPlayCount):
                        this.SetDungeonTotalPlayCount(this.ViewModel == null ? 0 : this.ViewModel.DungeonTotalPlayCount);
                        break;
                    case nameof(DungeonDetailDialogModel.DungeonRecordGroupEnabled):
                        this.SetDungeonRecordGroupEnabled(this.ViewModel == null ? false : this.ViewModel.DungeonRecordGroupEnabled);
                        break;
                    case nameof(DungeonDetailDialogModel.CanBringItem):
                        this.SetCanBringItem(this.ViewModel == null ? false : this.ViewModel.CanBringItem);
                        break;
                }
            });

            // Same full refresh as a context change, for a model already set when OnStart runs.
            if (this.ViewModel != null)
            {
                this.SetBindingThis(this.ViewModel);
                this.SetDungeonName(this.ViewModel == null ? default(string) : this.ViewModel.DungeonName);
                this.SetDungeonType(this.ViewModel == null ? default(BrateVo.DotRike.DungeonType) : this.ViewModel.DungeonType);
                this.SetDungeonDescription(this.ViewModel == null ? default(string) : this.ViewModel.DungeonDescription);
                this.SetDungeonFloorCount(this.ViewModel == null ? 0 : this.ViewModel.DungeonFloorCount);
                this.SetDungeonClearCount(this.ViewModel == null ? 0 : this.ViewModel.DungeonClearCount);
                this.SetDungeonTotalPlayCount(this.ViewModel == null ? 0 : this.ViewModel.DungeonTotalPlayCount);
                this.SetDungeonRecordGroupEnabled(this.ViewModel == null ? false : this.ViewModel.DungeonRecordGroupEnabled);
                this.SetCanBringItem(this.ViewModel == null ? false : this.ViewModel.CanBringItem);
            }
        }
        private Sprite GoldIconSprite
        {
            get { return _clearTypeSprites[0]; }
        }

        private Sprite RainbowIconSprite
        {
            get { return _clearTypeSprites[1]; }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            this.OnStart();

            // Sound and labels are set after OnStart, once per start, and do not depend on the
            // model.
            this.Play(SoundEffects.SystemOpenDialog);
            _floorCountLabelText.text = TermDefinition.DungeonDetailDialog.FloorCountLabel;
            _bringingItemLabelText.text = TermDefinition.DungeonDetailDialog.BringingItemLabel;
            _clearCountLabelText.text = TermDefinition.DungeonDetailDialog.ClearCountLabel;
            _totalPlayCountLabelText.text = TermDefinition.DungeonDetailDialog.TotalPlayCountLabel;
            _achivementButton.Label = TermDefinition.DungeonDetailDialog.AcquisitionCondition;
            _decideButton.Label = TermDefinition.Common.Confirmation;
            _backButton.Label = TermDefinition.Common.Back;
            _decideButton.Sound = SoundEffects.SystemOk;
            _backButton.Sound = SoundEffects.SystemCancel;
        }
        /// <summary>
        /// All toggles get the same sprite. The first value.Count toggles are turned on or off from
        /// the dictionary entries in enumeration order and made visible; later toggles are left as
        /// they are.
        /// </summary>
        private void SetClearedIcon(System.Collections.Generic.Dictionary<DungeonAchievementType, bool> value, BrateVo.DotRike.SealType? sealType)
        {
            // Rainbow only when every achievement is true and the seal value equals SealType.None;
            // a null seal compares unequal, giving gold. Example: {A:true, B:true} with None gives
            // rainbow, {A:true, B:false} gives gold, and an empty dictionary with None gives
            // rainbow.
            UnityEngine.Sprite sprite = value.All(x => x.Value) && sealType == SealType.None ? this.RainbowIconSprite : this.GoldIconSprite;
            foreach (UnityEngine.UI.Toggle toggle in this._clearedIconToggles)
            {
                toggle.graphic.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
            }
            for (int i = 0; i < value.Count; i++)
            {
                // ElementAt walks the dictionary from the start on each pass; the i-th entry fills
                // the i-th toggle.
                this._clearedIconToggles[i].isOn = value.ElementAt(i).Value;
                this._clearedIconToggles[i].gameObject.SetActive(true);
            }
        }
        #pragma warning restore 0108, 0693, 0162
    }
}
