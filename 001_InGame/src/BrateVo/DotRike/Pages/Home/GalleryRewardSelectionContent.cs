/*
 * A list entry for one gallery reward tier. It shows whether the tier is achieved and the count it
 * requires, and its detail button opens a GalleryRewardDetailDialog for the tier's gift. Values
 * are pushed on data context change and once at start; there is no property-change handling,
 * because the model never changes after it is built.
 */
using System;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(GalleryRewardSelectionContentModel))]
    internal class GalleryRewardSelectionContent : CommonView, IDataContextType, IDialogUser, IComposite
    {
        [SerializeField] private Toggle _achievementToggle;
        [SerializeField] private Text _achievementCountText;
        [SerializeField] private CommonButton _detailButton;

        System.Type IDataContextType.DataContextType => typeof(GalleryRewardSelectionContentModel);

        public GalleryRewardSelectionContentModel ViewModel => (GalleryRewardSelectionContentModel) DataContext;

        private void SetBindingThis(GalleryRewardSelectionContentModel value)
        {
            // The click handler captures the model passed in, so each detail button opens the gift
            // of the entry it was bound with. It is kept in DataContextDisposables, which ties it
            // to that data context.
            DataContextDisposables.Add(
                _detailButton.Click
                    .Subscribe(() =>
                    {
                        var model = this.GetDataBagValue<DialogModelFactory>().CreateGalleryRewardDetail(value.GiftMaster);
                        // The detail dialog is shown without waiting for it to close.
                        this.GetDialogGroup().ShowAsync(model).FireAndForget();
                    })
            );
        }

        private void SetIsAchieved(bool value)
        {
            _achievementToggle.isOn = value;
        }

        private void SetRequiredCount(int value)
        {
            // The required count is put into a format string, for example 10 becomes that format
            // with 10 in its placeholder.
            _achievementCountText.text = string.Format(TermDefinition.PlayRecordGalleryRewardContent.AchievementCountFormat, value);
        }

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                // A null context is ignored, and no click handler is added for it.
                if (ViewModel == null) return;
                SetBindingThis(ViewModel);
                SetIsAchieved(ViewModel != null && ViewModel.IsAchieved);
                SetRequiredCount(ViewModel == null ? default : ViewModel.RequiredCount);
            });
            // Covers a model that was present before OnStart subscribed.
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetIsAchieved(ViewModel != null && ViewModel.IsAchieved);
                SetRequiredCount(ViewModel == null ? default : ViewModel.RequiredCount);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            // The label is set after binding and does not depend on the model.
            _detailButton.Label = TermDefinition.GalleryRewardSelectionDialog.Detail;
        }
    }
}
