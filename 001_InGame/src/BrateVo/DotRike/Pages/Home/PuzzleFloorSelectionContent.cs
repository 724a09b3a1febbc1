/*
 * One button in the floor list. It shows the floor number, fades a lock icon in or out, and
 * exposes its floor number as Result. A click on its button pushes the view itself into _Click, so
 * the enclosing list can raise its item click. The lock state is applied when the data context
 * changes and again whenever the model raises IsLocked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BrateVo.DotRike.UI;
using WelneLio;
using WelneLio.UI.Controls;
using GeneratedCommon.Data;
using BrateVo.DotRike.Game.Children;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(PuzzleFloorSelectionContentModel))]
    public class PuzzleFloorSelectionContent : CommonView, IDataContextType, IViewResult<int>
    {
        [SerializeField] CommonButton _contentButton;
        [SerializeField] CanvasGroup _lockIconGroup;

        #region IDataContextTypeの実装

        Type IDataContextType.DataContextType => typeof(PuzzleFloorSelectionContentModel);

        public PuzzleFloorSelectionContentModel ViewModel => (PuzzleFloorSelectionContentModel)DataContext;

        #endregion

        #region DataBindingTarget

        /// <summary>
        /// Holds the bound floor number, which is the view's result; it stays 0 until a model is
        /// bound.
        /// </summary>
        public int Result { get; private set; }
        #endregion

        private void SetBindingThis(PuzzleFloorSelectionContentModel value)
        {
            Result = value.FloorNumber;
            _contentButton.Label = string.Format(
                TermDefinition.PuzzleFloorSelectionContent.FloorNumberFormat, value.FloorNumber);
        }

        /// <summary>
        /// Only the CanvasGroup alpha changes, 1 to show and 0 to hide; the lock icon object stays
        /// active.
        /// </summary>
        private void SetIsLocked(bool value)
        {
            _lockIconGroup.alpha = value ? 1 : 0;
        }

        /// <summary>
        /// Binds on data-context change and binds at once if a model already exists. The IsLocked
        /// listener updates only the icon and leaves the label as it is.
        /// </summary>
        private void OnStart()
        {
            // バインド変更イベントの時にnullの場合、即抜けする
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                {
                    return;
                }

                SetBindingThis(ViewModel);
                SetIsLocked(ViewModel != null ? ViewModel.IsLocked : false);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case "IsLocked":
                        SetIsLocked(ViewModel != null ? ViewModel.IsLocked : false);
                        break;
                }
            });

            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetIsLocked(ViewModel != null ? ViewModel.IsLocked : false);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();

            // The subscription goes into Disposables, the view's lifetime, rather than
            // DataContextDisposables, so it survives data-context changes.
            Disposables.Add(_contentButton.Click.Subscribe(() => _Click.OnNext(this)));
        }
    }
}
