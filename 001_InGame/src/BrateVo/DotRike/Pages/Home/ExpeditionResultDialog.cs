/*
 * Announces an item gained from an expedition. When started, it plays the open sound and sets the
 * title and close button. It then binds the model to show the item's name, any bonus ability, a
 * thumbnail and, for a special result, an extra effect. Both A and B close the dialog without a
 * result value.
 */
using System;
using System.Reactive.Linq;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Common;
using BrateVo.DotRike.Common.Thumbnail;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(ExpeditionResultDialogModel))]
    public class ExpeditionResultDialog : ResultDialogBase<string>, IAudioConsumer, IComposite
    {
        [SerializeField] private Text _titleText = default;
        [SerializeField] private Text _descriptionText = default;
        [SerializeField] private ContentControl _thumbnailControl = default;
        [SerializeField] private GameObject _specialEffect = default;
        [SerializeField] private CommonButton _closeButton = default;

        public ExpeditionResultDialogModel ViewModel => (ExpeditionResultDialogModel)DataContext;

        void SetBindingThis(ExpeditionResultDialogModel value)
        {
            // The effect is switched off for any result other than Special rather than being left
            // as it was.
            _specialEffect.SetActive(value.ResultType == ResultType.Special);
            var item = value.RewardItem;
            var text = item.GetDisplayNameWithColor();
            // When the item has a bonus ability, its text is appended in the bonus color followed
            // by a line break, and the combined text fills the acquire-item message format.
            if (item.BonusAbility != null)
            {
                text = text + item.BonusAbility.Ability.GetAbilityText(true).ToRichText(ColorConstants.BonusAbilityColor) + "\n";
            }
            _descriptionText.text = string.Format(TermDefinition.ExpeditionResultDialog.AcquireItemMessage, text);
            _thumbnailControl.DataContext = new ItemThumbnailContentModel(item);
        }

        void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null) return;
                SetBindingThis(ViewModel);
            });
            // Both listed properties fall through to a bare break, so their changes refresh
            // nothing. The model's setters are private and are set only in its constructor.
            SourcePropertyChangedEvent.Subscribe(e =>
            {
                string propertyName = e.EventArgs.PropertyName;
                switch (propertyName)
                {
                    case nameof(ViewModel.RewardItem):
                    case nameof(ViewModel.ResultType):
                        break;
                }
            });
            if (ViewModel == null) return;
            SetBindingThis(ViewModel);
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            this.Play(SoundEffects.SystemOpenDialog);
            _titleText.text = TermDefinition.ExpeditionResultDialog.Title;
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;

            var gamePadController = this.GetDataBagValue<GamePadController>();
            gamePadController.ClickButtonDown(GamePadController.ButtonType.A, _closeButton, Disposables, () => Close());
            // B goes through ButtonDown with an extra false argument rather than ClickButtonDown,
            // yet both paths call Close().
            gamePadController.ButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close(), false);
        }
    }
}
