using System.Collections.Generic;
using GeneratedCommon.Data;
using UnityEngine;

namespace TaskNavigation.Navigatables.Dialogs
{
    /// <summary>
    /// The model of a message dialog: its text, its buttons and, when given, their labels
    /// (negative first, then positive).
    /// </summary>
    public class CommonDialogModel : BindableBase
    {
        public CommonDialogMode Mode { get; }

        public string Title { get; }

        public string Message { get; }

        public IList<string> ButtonLabels { get; }

        public TextAlignment Alignment { get; }

        public CommonDialogModel(string message, CommonDialogMode mode, string title, IList<string> buttonLabels, TextAlignment alignment)
        {
            Message = message;
            Mode = mode;
            Title = title;
            ButtonLabels = buttonLabels;
            Alignment = alignment;
        }
    }
}
