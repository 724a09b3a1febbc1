/*
 * Lists the gallery reward tiers as GalleryRewardSelectionContent entries and closes on the close
 * button or gamepad B. It rebinds the list when the data context changes, when RewardContentModels
 * changes, and once at start.
 */
using System;
using GeneratedCommon.Data;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(GalleryRewardSelectionDialogModel))]
    public class GalleryRewardSelectionDialog : DialogBase, IDataContextType
    {
        [SerializeField] private Text _titleText;
        [SerializeField] private ListView _rewardListView;
        [SerializeField] private CommonButton _closeButton;

        System.Type IDataContextType.DataContextType => typeof(GalleryRewardSelectionDialogModel);

        public GalleryRewardSelectionDialogModel ViewModel => (GalleryRewardSelectionDialogModel) DataContext;

        private void SetRewardContentModels(GalleryRewardSelectionContentModel[] value)
        {
            // The list view builds one entry per element, in array order.
            _rewardListView.DataContext = value;
        }

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                // A null context is ignored and the old list stays shown.
                if (ViewModel == null) return;
                SetRewardContentModels(ViewModel == null ? default : ViewModel.RewardContentModels);
            });
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                // An "IsRanchReward" notification is matched and deliberately ignored.
                case "IsRanchReward":
                    break;
                case nameof(GalleryRewardSelectionDialogModel.RewardContentModels):
                    SetRewardContentModels(ViewModel == null ? default : ViewModel.RewardContentModels);
                    break;
            }
            });
            // Catches a model that was assigned before the subscriptions.
            if (ViewModel != null)
            {
                SetRewardContentModels(ViewModel == null ? default : ViewModel.RewardContentModels);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            _titleText.text = TermDefinition.GalleryRewardSelectionDialog.Title;
            _closeButton.Label = TermDefinition.Common.Close;
            // The B handler and close button are tied to Disposables, so they end with the dialog.
            this.GetDataBagValue<GamePadController>().ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close());
        }
    }
}
