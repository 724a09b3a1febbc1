/*
 * Shows a titled FAQ document in a dialog. The model carries a title and an array of document
 * items, and the dialog maps each header or text item to a list-row model and hands the resulting
 * array to the list view. Binding happens when a model is assigned or is already present at start;
 * later property notifications change nothing.
 */
using System;
using System.Linq;
using UnityEngine;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Views;
using UnityEngine.UI;
using System.Collections.Generic;
using WelneLio;

namespace BrateVo.DotRike.Pages
{
    [DataContextType(typeof(FaqDialogModel))]
    public class FaqDialog
        : TaskNavigation.Navigatables.Dialogs.DialogBase
        , IDataContextType
        , Dialog.IDialogUser
        , IComposite
        , IAudioConsumer
    {
        [SerializeField]
        private Text _titleText = null;
        [SerializeField]
        private ListView _contentListView = null;
        [SerializeField]
        private UI.CommonButton _closeButton = null;

        System.Type IDataContextType.DataContextType { get { return typeof(FaqDialogModel); } }

        public FaqDialogModel ViewModel { get { return (FaqDialogModel)DataContext; } }

        private void SetBindingThis(FaqDialogModel value)
        {
            _titleText.text = value.Title;
            // ToArray forces the lazy mapping, so the list view receives a fixed array.
            _contentListView.DataContext = ToContentModel(value.DocumentItems).ToArray();
        }

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                    return;

                SetBindingThis(ViewModel);
            });

            // Title and DocumentItems are set only in the model constructor, so these cases have
            // nothing to update.
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case "Title":
                        break;
                    case "DocumentItems":
                        break;
                }
            });

            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();

            this.Play(ResourceModel.SoundEffects.SystemOpenDialog);

            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = ResourceModel.SoundEffects.SystemCancel;

            this.GetDataBagValue<GamePadController>().ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close());
        }

        /// <summary>
        /// Maps items in order, casting each to the subtype its discriminator names. An item whose
        /// discriminator is neither Header nor Text matches no case, yields nothing and is left out
        /// of the list.
        /// </summary>
        private IEnumerable<object> ToContentModel(DocumentItem[] items)
        {
            foreach (var item in items)
            {
                switch (item.Discriminator)
                {
                    case DocumentItemType.Header:
                        yield return new DocumentItemHeaderContentModel(((DocumentItemHeader)item).Text);
                        break;
                    case DocumentItemType.Text:
                        yield return new DocumentItemDetailContentModel(((DocumentItemText)item).Text);
                        break;
                }
            }
            yield break;
        }
    }

    /// <summary>
    /// Dialog data fixed at construction.
    /// </summary>
    public class FaqDialogModel : GeneratedCommon.Data.BindableBase
    {

        public string Title { get; private set; }
        public DocumentItem[] DocumentItems { get; private set; }

        public FaqDialogModel(string title, DocumentItem[] items)
        {
            Title = title;
            DocumentItems = items;
        }

    }
}
