/*
 * Shows one expedition choice as a button with an image, a name and a lock icon. A click is
 * reported by pushing this view into its click stream, from which a listener can read the
 * expedition master as Result.
 */
using System;
using System.Reactive.Linq;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.UI;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(ExpeditionSelectionContentModel))]
    public class ExpeditionSelectionContent : CommonView, IViewResult<ExpeditionMaster>
    {
        [SerializeField] private Image _dungeonImage = default;
        [SerializeField] private CommonButton _contentButton = default;
        [SerializeField] private CanvasGroup _lockIconGroup = default;

        public ExpeditionMaster Result { get; private set; }

        public ExpeditionSelectionContentModel ViewModel => (ExpeditionSelectionContentModel)DataContext;

        void SetBindingThis(ExpeditionSelectionContentModel value)
        {
            // Result is set on every bind, so it matches the master of the current model.
            Result = value.Master;
            _dungeonImage.SetExpeditionImage(value.Master.ImageId);
            _contentButton.Label = value.Master.Name;
        }
        void SetIsLocked(bool value)
        {
            // Only the alpha changes, so the icon keeps its layout space whether or not it is
            // visible.
            _lockIconGroup.alpha = value ? 1 : 0;
        }

        void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null) return;
                SetBindingThis(ViewModel);
                SetIsLocked(ViewModel?.IsLocked ?? default);
            });
            SourcePropertyChangedEvent.Subscribe(e =>
            {
                string propertyName = e.EventArgs.PropertyName;
                switch (propertyName)
                {
                    case nameof(ViewModel.IsLocked):
                        SetIsLocked(ViewModel?.IsLocked ?? default);
                        break;
                    // Master is set only in the model's constructor, so no handler is needed.
                    case nameof(ViewModel.Master):
                        break;
                }
            });
            if (ViewModel == null) return;
            SetBindingThis(ViewModel);
            SetIsLocked(ViewModel?.IsLocked ?? default);
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            // Forwards each content button click as this view, and the subscription is kept in
            // Disposables with the view's other handlers.
            Disposables.Add(_contentButton.Click.Subscribe(() => _Click.OnNext(this)));
        }
    }
}
