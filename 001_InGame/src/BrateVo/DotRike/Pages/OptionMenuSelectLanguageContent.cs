/*
 * Shows one language choice as a toggle in a list. On binding, it joins the nearest ToggleGroup
 * above it so choices are exclusive, and it writes the model's label into the toggle's child text.
 * The toggle's on state follows the model's IsSelected on each data-context change and each
 * IsSelected change. A pointer click on the toggle is reported through the view's click stream,
 * with this view as the item.
 */
using System;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.UI;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Triggers;

namespace BrateVo.DotRike.Pages
{
    [DataContextType(typeof(OptionMenuSelectLanguageContentModel))]
    public class OptionMenuSelectLanguageContent :CommonView
    {
        [SerializeField]
        Toggle _contentToggle;

        public OptionMenuSelectLanguageContentModel ViewModel => (OptionMenuSelectLanguageContentModel)DataContext;

        void SetBindingThis(OptionMenuSelectLanguageContentModel value)
        {
            // If no group is found the toggle stays independent, so several choices could be on at
            // once.
            var toggleGroup = GetComponentInParent<ToggleGroup>();
            if (toggleGroup != null)
            {
                _contentToggle.group = toggleGroup;
            }

            // The label goes into the first Text found under the toggle; if there is none, no
            // label is shown.
            var text = _contentToggle.GetComponentInChildren<Text>();
            if (text != null)
            {
                text.text = value.Label;
            }
        }

        void SetIsSelected(bool value)
        {
            _contentToggle.isOn = value;
        }

        /// <summary>
        /// The handlers are subscribed before the check at the end, so a model set later is bound
        /// the same way as one present at start.
        /// </summary>
        void OnStart()
        {
            // DataContexctが変化した時
            DataContextChanged
                .Subscribe(dc =>
                {
                    if (ViewModel == null) return;
                    SetBindingThis(ViewModel);
                    SetIsSelected(ViewModel != null ? ViewModel.IsSelected : false);

                });

            // ViewModelのPropertyChangedEvent
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    // Only IsSelected changes reach the toggle; label and language changes are not
                    // applied after binding.
                    case nameof(OptionMenuSelectLanguageContentModel.IsSelected):
                        SetIsSelected(ViewModel != null ? ViewModel.IsSelected : false);
                        break;
                    case "LanguageCode":
                        break;
                    case nameof(OptionMenuSelectLanguageContentModel.Label):
                        break;
                }

            });

            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetIsSelected(ViewModel != null ? ViewModel.IsSelected : false);
            }
        }


        protected override void StartInternal()
        {
            base.StartInternal();

            // Binding runs after base start. The click subscription that follows listens to
            // pointer events, not to the toggle's value change, so setting isOn from the model
            // never raises a click.
            OnStart();

            // クリックを通知する
            Disposables.Add(_contentToggle.OnPointerClickAsObservable().Subscribe(() => _Click.OnNext(this)));
        }
    }
}
