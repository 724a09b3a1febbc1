/*
 * Dialog listing the rewards of a lottery, with one row per RewardItemContentModel handed to its
 * ListView. The content array reaches the list on a data-context change, on a ContentModels
 * property notice, and once at start. StartInternal then plays the open sound, fills the header
 * and close-button texts, and maps the gamepad B button to closing.
 */
using System;
using GeneratedCommon;
using WelneLio;
using WelneLio.ComponentModel;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Pages;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages
{
    [DataContextType(typeof(RewardListDialogModel))]
    public class RewardListDialog : ResultDialogBase<int>, IDataContextType, IDialogUser
    {
        [SerializeField]
        Text _titleText;

        [SerializeField]
        Text _itemNameText;

        [SerializeField]
        Text _itemProbabilityText;

        [SerializeField]
        ScrollRect _scrollRect;

        [SerializeField]
        ListView _contentListView;

        [SerializeField]
        CommonButton _closeButton;

        Type IDataContextType.DataContextType => typeof(RewardListDialogModel);

        public RewardListDialogModel ViewModel => (RewardListDialogModel)DataContext;

        /// <summary>
        /// The whole array becomes the list's data context, and a null array is passed through
        /// unchanged.
        /// </summary>
        void SetContentModels(RewardItemContentModel[] value)
        {
            _contentListView.DataContext = value;
        }

        void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                // A null context is skipped, so the list keeps its previous rows.
                if(ViewModel is null) return;
                SetContentModels(ViewModel?.ContentModels);
            });
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch(value.EventArgs.PropertyName)
                {
                    case nameof(ViewModel.ContentModels):
                        SetContentModels(ViewModel?.ContentModels);
                        break;
                    default:
                        break;
                }
            });
            if(ViewModel != null)
            {
                SetContentModels(ViewModel?.ContentModels);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            this.Play(SoundEffects.SystemOpenDialog);
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            _titleText.text = TermDefinition.RewardListDialog.Title;
            _itemNameText.text = TermDefinition.RewardListDialog.ItemName;
            _itemProbabilityText.text = TermDefinition.RewardListDialog.DrawingRate;
            
            //GamePad
            var pad = this.GetDataBagValue<GamePadController>();
            // This binding goes into the dialog's Disposables rather than DataContextDisposables,
            // so the B-button close lasts for the dialog's whole lifetime and not just one data
            // context.
            pad.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => this.Close());
        }
    }
}
