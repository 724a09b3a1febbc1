/*
 * Shows the lap record list for replays, with no buttons, and closes itself after a delay. Each
 * bind fills the list first and then starts TaskHelper.Delay(3, this), whose success calls Close
 * with no result. The property-change switch takes no action for any name.
 */
using System;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.UI;
using BrateVo.Drama;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using GeneratedCommon.Tasks;

namespace BrateVo.DotRike
{
    [WelneLio.DataContextType(typeof(AdventureResultLapRecordReplayDialogModel))]
    public class AdventureResultLapRecordReplayDialog : AdventureResultLapRecordDialogBase, WelneLio.IDataContextType
    {
        #region Components

        Type WelneLio.IDataContextType.DataContextType { get { return typeof(AdventureResultLapRecordReplayDialogModel); } }

        public new AdventureResultLapRecordReplayDialogModel ViewModel => (AdventureResultLapRecordReplayDialogModel)DataContext;

        #endregion

        #region Bind
        void SetBindingThis(AdventureResultLapRecordReplayDialogModel value)
        {
            SetContentModels(value);
            // A repeated bind fills the list again and starts another timer alongside the first.
            WelneLio.TaskHelper.Delay(3, this)
                .OnSuccess(() => Close());
        }

        #endregion

        #region Start

        void OnStart()
        {
            DataContextChanged
                .Subscribe(dc =>
                {
                    if (ViewModel == null) return;

                    SetBindingThis(ViewModel);
                });
            
            SourcePropertyChangedEvent
                .Subscribe(value =>
                {
                    switch (value.EventArgs.PropertyName)
                    {
                        case nameof(ViewModel.DungeonCleared):
                            break;
                        default:
                            break;
                    }
                });

            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
            }
        }

        #endregion

        /// <summary>
        /// Initialize runs after OnStart, so the title and open sound come after any immediate
        /// bind.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            Initialize();
        }
    }
}
