/*
 * Lets the player pick a display language from the master list and returns the chosen
 * LanguageMaster as the dialog result. The model builds one content model per language master and
 * records the language code currently held by the localization manager. When binding, the dialog
 * wraps those models in a selectable collection and preselects the entry matching that code. It
 * then hands the collection to the list view and closes with the selected item when OK is pressed.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WelneLio;
using WelneLio.UI;
using WelneLio.UI.Controls;
using TaskNavigation.Navigatables;
using TaskNavigation.Navigatables.Dialogs;
using GeneratedCommon;
using GeneratedCommon.Data;
using GeneratedCommon.Tasks;

namespace BrateVo.DotRike.Pages
{
    // ダイアログのモデル
    public class LanguageSelectionDialogModel : BindableBase
    {
        // バインディングに使用するプロパティ
        public LanguageSelectionContentModel[] ContentModels { get; private set; }
        /// <summary>
        /// The language code active when the model was built; used only to preselect the matching
        /// row.
        /// </summary>
        public LanguageCode Code { get; private set; }

        public LanguageSelectionDialogModel(MasterRepository masters, LocalizationManager manager)
        {
            ContentModels = masters.Languages.Select(x => new LanguageSelectionContentModel(x)).ToArray();
            Code = manager.LanguageCode;
        }
    }

    // ダイアログ
    [DataContextType(typeof(LanguageSelectionDialogModel))]
    public class LanguageSelectionDialog : ResultDialogBase<LanguageMaster>, IDataContextType, IAudioConsumer, IComposite
    {
        [SerializeField] private Text _titleText = default;
        [SerializeField] private ListView _contentListView = default;
        [SerializeField] private UI.CommonButton _okButton = default;

        // Data context を推論するためのヘルパ
        Type IDataContextType.DataContextType { get { return typeof(LanguageSelectionDialogModel); } }

        // View model に対するキャスト済み data context
        public LanguageSelectionDialogModel ViewModel { get { return (LanguageSelectionDialogModel)DataContext; } }

        // Binding 用のメソッド群
        private void SetBindingThis(LanguageSelectionDialogModel value)
        {
            var models = value.ContentModels.ToArray();
            var selectableModels = new SelectableCollection<LanguageSelectionContentModel>(models, true);
            // First throws if no master matches the current code, so the master list must contain
            // the active language. For example, if the second master matches, SelectedIndex
            // becomes 1.
            selectableModels.SelectedIndex = selectableModels.IndexOf(models.First(x => x.LanguageMaster.Code == value.Code));
            _contentListView.DataContext = selectableModels;
            // OK returns whichever row is selected when it is clicked, not necessarily the
            // preselected one.
            DataContextDisposables.Add(_okButton.Click.Subscribe(() => Close(selectableModels.SelectedItem.LanguageMaster)));
        }

        // ハンドラ
        private void OnStart()
        {
            DataContextChanged
                .Subscribe(dc =>
                {
                    if (ViewModel == null) return;
                    SetBindingThis(ViewModel);
                });
            // DataContext 内の任意のプロパティの通知を受け取る
            SourcePropertyChangedEvent
                .Subscribe(value =>
                {
                    // Neither property needs a view update, so both cases do nothing.
                    switch (value.EventArgs.PropertyName)
                    {
                    case "ContentModels":
                        break;
                    case "Code":
                        break;
                    }
                });
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
            }
        }

        // ライフサイクルハンドラ: ダイアログ起動後
        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            this.Play(ResourceModel.SoundEffects.SystemOpenDialog);

            // The title and a smaller subtitle share one text component: the subtitle sits on a
            // second line at size 24 through a rich-text size tag.
            _titleText.text = string.Format(
                "{0}\n<size=24>{1}</size>",
                TermDefinition.SelectLanguageDialog.Title,
                TermDefinition.SelectLanguageDialog.SubText);
            _okButton.Label = TermDefinition.Common.Decide;
        }
    }
}
