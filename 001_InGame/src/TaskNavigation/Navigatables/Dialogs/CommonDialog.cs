using System;
using System.Collections.Generic;
using BrateVo.DotRike.UI;
using UnityEngine;
using UnityEngine.UI;
using WelneLio;
using WelneLio.UI.Controls;

namespace TaskNavigation.Navigatables.Dialogs
{
    /// <summary>
    /// The message dialog behind DialogGroup.ShowAsync(message, ...): it shows a
    /// <see cref="CommonDialogModel"/> and closes with true from the positive button, false from the
    /// negative or close button. The derived class gives the default button labels; its prefab
    /// carries this class's name, so the view found for the model is made from it.
    /// </summary>
    [DataContextType(typeof(CommonDialogModel))]
    public abstract class CommonDialog : ResultDialogBase<bool>
    {
        [SerializeField]
        Text _titleText = null;

        [SerializeField]
        Text _messageText = null;

        [SerializeField]
        CommonButton _closeButton = null;

        [SerializeField]
        CommonButton _negativeButton = null;

        [SerializeField]
        CommonButton _positiveButton = null;

        public CommonView CloseButton => _closeButton;

        public CommonView NegativeButton => _negativeButton;

        public CommonView PositiveButton => _positiveButton;

        protected abstract string CloseButtonText { get; }

        protected abstract string NegativeButtonText { get; }

        protected abstract string PositiveButtonText { get; }

        protected override void AwakeInternal()
        {
            base.AwakeInternal();

            // Close and negative both close with false, so the caller cannot tell them apart.
            Disposables.Add(_closeButton.Click.Subscribe(_ => Close(false)));
            Disposables.Add(_negativeButton.Click.Subscribe(_ => Close(false)));
            Disposables.Add(_positiveButton.Click.Subscribe(_ => Close(true)));
        }

        protected override void OnDataContextChanged()
        {
            base.OnDataContextChanged();

            var model = DataContext as CommonDialogModel;
            // A data context of another type leaves the view as it was.
            if (model == null) return;

            _titleText.text = model.Title ?? "";
            // The title is hidden when null or empty, so no blank heading is shown.
            _titleText.gameObject.SetActive(!string.IsNullOrEmpty(model.Title));
            _messageText.text = model.Message ?? "";
            _messageText.alignment = ToTextAnchor(model.Alignment);

            var labels = model.ButtonLabels;
            var mode = model.Mode;
            // Close shows only in BackOnly and CancelableOk. Negative shows in every mode but
            // those two and Ok. Positive shows in every mode but BackOnly, so BackOnly shows close
            // alone.
            ShowButton(_closeButton, mode == CommonDialogMode.BackOnly || mode == CommonDialogMode.CancelableOk, CloseButtonText);
            ShowButton(_negativeButton, mode != CommonDialogMode.Ok && mode != CommonDialogMode.BackOnly && mode != CommonDialogMode.CancelableOk, Label(labels, 0, NegativeButtonText));
            ShowButton(_positiveButton, mode != CommonDialogMode.BackOnly, Label(labels, 1, PositiveButtonText));
        }

        static string Label(IList<string> labels, int index, string defaultLabel)
        {
            // Index 0 labels the negative button and 1 the positive. A null or short list falls
            // back to the default, so a one-entry list relabels only the negative button. A null
            // entry within range is used as it is.
            return labels != null && index < labels.Count ? labels[index] : defaultLabel;
        }

        static void ShowButton(CommonButton button, bool visible, string label)
        {
            button.gameObject.SetActive(visible);
            // The label is set even on a hidden button.
            button.Label = label;
        }

        static TextAnchor ToTextAnchor(TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.Left:
                    return TextAnchor.MiddleLeft;
                case TextAlignment.Right:
                    return TextAnchor.MiddleRight;
                default:
                    // Center and any other value both map here.
                    return TextAnchor.MiddleCenter;
            }
        }
    }
}
