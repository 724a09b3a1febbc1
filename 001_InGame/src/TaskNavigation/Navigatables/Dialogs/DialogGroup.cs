using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using WelneLio;
using WelneLio.UI.Controls;

namespace TaskNavigation.Navigatables.Dialogs
{
    /// <summary>
    /// Shows dialogs for one page (or the scene). The view of a view model is the class marked with
    /// [DataContextType] for the model's type; it is made from the prefab of the class's name under
    /// the upper panel, above the ones already open, while a background under the lower panel
    /// covers what is behind. Every dialog of the group is closed when the group's token is
    /// cancelled.
    /// </summary>
    public class DialogGroup
    {
        readonly GameObject _upperParent;
        readonly GameObject _lowerParent;
        readonly CancellationToken _ct;
        readonly List<DialogBase> _dialogs = new List<DialogBase>();
        GameObject _background;

        internal DialogGroup(GameObject upperParent, GameObject lowerParent, CancellationToken ct)
        {
            _upperParent = upperParent;
            _lowerParent = lowerParent;
            _ct = ct;
        }

        /// <summary>
        /// Shows the dialog for the view model; true when it closed with true.
        /// </summary>
        public Task<bool> ShowAsync(object viewModel, CancellationToken? ct = null)
        {
            return ShowAsync<bool>(viewModel, ct ?? CancellationToken.None);
        }

        /// <summary>
        /// Shows the dialog whose view is marked for the view model's type and completes with the
        /// result it closes with: default when it closed without one or with a result of another
        /// type. Cancelled when <paramref name="ct"/> or the group's token is.
        /// </summary>
        public async Task<T> ShowAsync<T>(object viewModel, CancellationToken ct = default(CancellationToken))
        {
            var dialog = Instantiate(viewModel);
            using (var linked = CancellationTokenSource.CreateLinkedTokenSource(_ct, ct))
            {
                dialog.Open(this, linked.Token);
                _dialogs.Add(dialog);
                UpdateBackground();
                try
                {
                    dialog.DataContext = viewModel;
                    await dialog.StartDialogAsync();
                    var result = await dialog.Closed;
                    return result is T typed ? typed : default(T);
                }
                finally
                {
                    _dialogs.Remove(dialog);
                    UpdateBackground();
                }
            }
        }

        /// <summary>
        /// A message with an OK button.
        /// </summary>
        public Task<bool> ShowAsync(string message)
        {
            return ShowAsync(message, CommonDialogMode.Ok);
        }

        public Task<bool> ShowAsync(string message, CancellationToken ct)
        {
            return ShowAsync<bool>(new CommonDialogModel(message, CommonDialogMode.Ok, null, null, TextAlignment.Center), ct);
        }

        /// <summary>
        /// A titled message with an OK button; with a null message the title is shown as the message.
        /// </summary>
        public Task<bool> ShowAsync(string title, string message)
        {
            if (message == null) return ShowAsync(title);
            return ShowAsync(message, CommonDialogMode.Ok, title);
        }

        /// <summary>
        /// A message with the buttons of <paramref name="mode"/>; <paramref name="buttons"/> replaces
        /// their labels (negative first, then positive). True when the positive button closed it.
        /// </summary>
        public Task<bool> ShowAsync(string message, CommonDialogMode mode, string title = null, IList<string> buttons = null, TextAlignment alignment = TextAlignment.Center)
        {
            return ShowAsync<bool>(new CommonDialogModel(message, mode, title, buttons, alignment));
        }

        DialogBase Instantiate(object viewModel)
        {
            var viewType = DataContextTypeAttribute.FindViewType(viewModel.GetType());
            if (viewType == null) throw new InvalidOperationException("No dialog view is marked for " + viewModel.GetType().FullName);

            var dialog = (DialogBase)CommonView.CreateView(viewType, _upperParent.transform);
            dialog.transform.SetAsLastSibling();
            return dialog;
        }

        void UpdateBackground()
        {
            if (_lowerParent == null) return;

            if (_background == null)
            {
                if (_dialogs.Count == 0) return;
                _background = new GameObject("DialogBackground", typeof(RectTransform), typeof(Image));
                _background.transform.SetParent(_lowerParent.transform, false);
                _background.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
                var rect = (RectTransform)_background.transform;
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.sizeDelta = Vector2.zero;
            }
            _background.SetActive(_dialogs.Count > 0);
        }
    }
}
