/*
 * Shows the same adventure-result detail as the interactive dialog, but with no buttons, and
 * closes itself after a delay. Each bind fills the shared rows and starts the delay, so the dialog
 * finishes without player input. The render view model is applied on bind and again whenever that
 * property changes.
 */
using System;
using BrateVo.DotRike.Pages.Home;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.UI;
using BrateVo.Drama;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using GeneratedCommon.Tasks;
using TaskNavigation.Navigatables.Dialogs;

namespace BrateVo.DotRike
{
    [WelneLio.DataContextType(typeof(AdventureResultDetailReplayDialogModel))]
    public class AdventureResultDetailReplayDialog : AdventureResultDetailDialogBase, WelneLio.IDataContextType
    {
        #region Components

        Type WelneLio.IDataContextType.DataContextType { get { return typeof(AdventureResultDetailReplayDialogModel); } }

        public new AdventureResultDetailReplayDialogModel ViewModel => (AdventureResultDetailReplayDialogModel)DataContext;

        #endregion

        #region Bind
        void SetBindingThis(AdventureResultDetailReplayDialogModel value)
        {
            // Each bind starts its own TaskHelper.Delay(3, this), and its success calls Close with
            // no result argument; a second bind starts a second timer.
            WelneLio.TaskHelper.Delay(3, this)
                .OnSuccess(() => Close());
            
            UpdateAdventureResult(value);
        }
        void SetCharacterRenderViewModel(RenderCharacterViewModel value)
        {
            _characterRenderView.DataContext = value;
        }
        #endregion

        #region Start

        void OnStart()
        {
            DataContextChanged
                .Subscribe(dc =>
                {
                    // Does nothing until a model is set.
                    if (ViewModel == null) return;

                    SetBindingThis(ViewModel);
                    SetCharacterRenderViewModel(ViewModel?.CharacterRenderViewModel);
                });
            
            SourcePropertyChangedEvent
                .Subscribe(value =>
                {
                    // Only CharacterRenderViewModel triggers work; the other names fall through
                    // with no action.
                    switch (value.EventArgs.PropertyName)
                    {
                        case nameof(ViewModel.AdventureResult):
                        case nameof(ViewModel.IsOneTimeDungeon):
                            break;
                        case nameof(ViewModel.CharacterRenderViewModel):
                            SetCharacterRenderViewModel(ViewModel?.CharacterRenderViewModel);
                            break;
                        default:
                            break;
                    }
                });

            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetCharacterRenderViewModel(ViewModel?.CharacterRenderViewModel);
            }
        }

        #endregion

        /// <summary>
        /// No labels or gamepad bindings are set up; Initialize only plays the open sound and sets
        /// the title.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            Initialize();
        }
    }
}
