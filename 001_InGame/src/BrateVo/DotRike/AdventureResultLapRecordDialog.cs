/*
 * Shows an adventure's lap times, with a close button mapped to the gamepad B button. Binding only
 * forwards the model to the base class's list builder, and the close binding is made once at
 * start. No property change leads to any work here.
 */
using System;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.UI;
using BrateVo.Drama;
using WelneLio.UI.Controls;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using GeneratedCommon.Tasks;

namespace BrateVo.DotRike
{
    [WelneLio.DataContextType(typeof(AdventureResultLapRecordDialogModel))]
    public class AdventureResultLapRecordDialog : AdventureResultLapRecordDialogBase, WelneLio.IDataContextType, IAudioConsumer, IComposite
    {
        [SerializeField]
        CommonButton _closeButton;

        #region Components

        Type WelneLio.IDataContextType.DataContextType { get { return typeof(AdventureResultLapRecordDialogModel); } }

        public new AdventureResultLapRecordDialogModel ViewModel => (AdventureResultLapRecordDialogModel)DataContext;

        #endregion

        #region Bind
        /// <summary>
        /// Rebuilds the whole list from the model on every call.
        /// </summary>
        void SetBindingThis(AdventureResultLapRecordDialogModel value)
        {
            SetContentModels(value);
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
        /// Close is bound with Disposables rather than DataContextDisposables, so it is registered
        /// once here instead of on every bind; Close is called with no result.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            Initialize();
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = ResourceModel.SoundEffects.SystemCancel;
            this.GetDataBagValue<GamePadController>().ClickButtonDown(
                GamePadController.ButtonType.B,
                _closeButton,
                Disposables,
                () =>
                {
                    Close();
                });
        }
    }
}
