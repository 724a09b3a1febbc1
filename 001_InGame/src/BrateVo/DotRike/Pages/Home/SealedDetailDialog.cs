/*
 * Shows which item kinds are sealed, using eight inspector-assigned rows, each made of a toggle
 * and a description text, plus a back button. SealedDetailDialogModel supplies one SealType flag
 * value. SetSealed turns a row's toggle on when that value contains the row's flag, and it fills
 * each row's description. Start wires the data-context and property-change handlers, draws the
 * current model once, then plays the open sound and sets the title, the back label and the gamepad
 * B key.
 */
using System;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using WelneLio;
using WelneLio.UI.Controls;
using TaskNavigation.Navigatables.Dialogs;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(SealedDetailDialogModel))]
    public class SealedDetailDialog : DialogBase, IDataContextType, IAudioConsumer
    {
        [SerializeField] private Text _titleText;
        /// <summary>
        /// Must hold at least eight entries, because SetSealed addresses indexes 0 to 7 directly.
        /// </summary>
        [SerializeField] private ContentProperty[] _contentProperties;
        [SerializeField] private CommonButton _backButton;

        Type IDataContextType.DataContextType => typeof(SealedDetailDialogModel);
        public SealedDetailDialogModel ViewModel => (SealedDetailDialogModel)DataContext;

        /// <summary>
        /// Serializable so that Unity can fill the rows from the inspector.
        /// </summary>
        [Serializable]
        protected struct ContentProperty
        {
            [SerializeField] public CommonToggle Toggle;
            [SerializeField] public Text Description;
        }

        /// <summary>
        /// HasFlag is true when every bit of the tested flag is set in value, so a combined value
        /// can turn on several rows at once. The description texts are rewritten on every call.
        /// </summary>
        private void SetSealed(SealType value)
        {
            _contentProperties[0].Toggle.IsOn = value.HasFlag(SealType.Weapon);
            _contentProperties[1].Toggle.IsOn = value.HasFlag(SealType.Shield);
            _contentProperties[2].Toggle.IsOn = value.HasFlag(SealType.Wand);
            _contentProperties[3].Toggle.IsOn = value.HasFlag(SealType.Potion);
            _contentProperties[4].Toggle.IsOn = value.HasFlag(SealType.Magic);
            _contentProperties[5].Toggle.IsOn = value.HasFlag(SealType.Food);
            _contentProperties[6].Toggle.IsOn = value.HasFlag(SealType.MarketContent);
            _contentProperties[7].Toggle.IsOn = value.HasFlag(SealType.Continuation);
			_contentProperties[0].Description.text = TermDefinition.SealedDetailDialog.SealedWeaponDescription;
			_contentProperties[1].Description.text = TermDefinition.SealedDetailDialog.SealedShieldDescription;
			_contentProperties[2].Description.text = TermDefinition.SealedDetailDialog.SealedWandDescription;
			_contentProperties[3].Description.text = TermDefinition.SealedDetailDialog.SealedPotionDescription;
			_contentProperties[4].Description.text = TermDefinition.SealedDetailDialog.SealedMagicDescription;
			_contentProperties[5].Description.text = TermDefinition.SealedDetailDialog.SealedFoodDescription;
			_contentProperties[6].Description.text = TermDefinition.SealedDetailDialog.SealedCrystalDescription;
			_contentProperties[7].Description.text = TermDefinition.SealedDetailDialog.SealedContinuationDescription;
        }

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                {
                    return;
                }

                // With no view model, the default SealType value is passed.
                SetSealed(ViewModel?.Sealed ?? default);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                var propertyName = value.EventArgs.PropertyName;
                switch (propertyName)
                {
                    case nameof(ViewModel.Sealed):
                    {
                        SetSealed(ViewModel?.Sealed ?? default);
                        break;
                    }
                }
            });

            // Draws the view model that is already in place when Start runs.
            if (ViewModel != null)
            {
                SetSealed(ViewModel?.Sealed ?? default);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            this.Play(SoundEffects.SystemOpenDialog);

            _titleText.text = TermDefinition.SealedDetailDialog.Title;
            _backButton.Label = TermDefinition.Common.Back;
            _backButton.Sound = SoundEffects.SystemCancel;

            // The B key triggers the back button's close action, and the registration is added to
            // Disposables.
            this.GetDataBagValue<GamePadController>()
                .ClickButtonDown(GamePadController.ButtonType.B, _backButton, Disposables, () =>
                {
                    Close();
                }, true);
        }
    }
}
