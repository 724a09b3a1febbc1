/*
 * Lists dungeons and resolves to the chosen dungeon master, or closes with no choice on B. On
 * start it sets the title, the close button and a gamepad scroller. Binding a model plays a help
 * entry, fills the list view, and plays help for each new dungeon one after another. Choosing an
 * entry by click or through the gamepad scroller runs SelectDungeonIterator. That opens the detail
 * dialog and closes this dialog with the dungeon's master only if the detail dialog returns true.
 */
using BrateVo.DotRike.Game.Children;
using WelneLio.UI.Controls;
using WelneLio;
using TaskNavigation.Navigatables.Dialogs;
using BrateVo.DotRike.UI;
using BrateVo.DotRike.ResourceModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GeneratedCommon.Tasks;
using System;
using System.Threading.Tasks;
namespace BrateVo.DotRike.Pages.Home
{
    using UnityEngine.UI;
    using UnityEngine;

    [DataContextType(typeof(DungeonSelectionDialogModel))]
    public partial class DungeonSelectionDialog : TaskNavigation.Navigatables.Dialogs.ResultDialogBase<BrateVo.DotRike.DungeonMaster>, WelneLio.IDataContextType, BrateVo.DotRike.Dialog.IDialogUser, WelneLio.UI.Controls.IComposite, global::IAudioConsumer, global::IDramaConsumer
    {
        #pragma warning disable 0108, 0693, 0162
        System.Type WelneLio.IDataContextType.DataContextType
        {
            get
            {
                return typeof(BrateVo.DotRike.Pages.Home.DungeonSelectionDialogModel);
            }
        }

        public BrateVo.DotRike.Pages.Home.DungeonSelectionDialogModel ViewModel
        {
            get
            {
                return (BrateVo.DotRike.Pages.Home.DungeonSelectionDialogModel)this.DataContext;
            }
        }

        private void SetBindingThis(BrateVo.DotRike.Pages.Home.DungeonSelectionDialogModel value)
        {
            // Starts a help entry by a fixed Id on every binding without waiting for it.
            this.GetDataBagValue<BrateVo.DotRike.HelpManager>().PlayHelpAsync(2001).FireAndForget();
        }

        private void SetContentModels(BrateVo.DotRike.Pages.Home.DungeonSelectionContentModel[] value)
        {
            // The list view receives the content-model array as its data context and creates one
            // entry per model.
            _contentListView.DataContext = value;


            // The click subscription is added to DataContextDisposables, and each click starts a
            // detail-dialog coroutine for the clicked model.
            this.DataContextDisposables.Add(_contentListView.ItemClicked.Subscribe(
                        x => TaskHelper.StartCoroutine(this.SelectDungeonIterator((DungeonSelectionContentModel)x), null).FireAndForget()));

            // Only entries marked new are passed on. The coroutine plays their help one at a time
            // and is not awaited here.
            TaskHelper.StartCoroutine(this.PlayNewAdditionHelpIterator(value.Where(e => e.IsNew)), null).FireAndForget();
        }
        [SerializeField]
        private UnityEngine.UI.Text _titleText;
        [SerializeField]
        private UnityEngine.UI.ScrollRect _scrollRect;
        [SerializeField]
        private WelneLio.UI.Controls.ListView _contentListView;
        [SerializeField]
        private BrateVo.DotRike.UI.CommonButton _closeButton;

        private void OnStart()
        {
            this.DataContextChanged.Subscribe((object dc) =>
            {
                if (this.ViewModel == null)
                {
                    return;
                }

                this.SetBindingThis(this.ViewModel);
                this.SetContentModels(this.ViewModel == null ? default(BrateVo.DotRike.Pages.Home.DungeonSelectionContentModel[]) : this.ViewModel.ContentModels);
            });

            this.SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case nameof(DungeonSelectionDialogModel.ContentModels):
                        this.SetContentModels(this.ViewModel == null ? default(BrateVo.DotRike.Pages.Home.DungeonSelectionContentModel[]) : this.ViewModel.ContentModels);
                        break;
                }
            });

            if (this.ViewModel != null)
            {
                this.SetBindingThis(this.ViewModel);
                this.SetContentModels(this.ViewModel == null ? default(BrateVo.DotRike.Pages.Home.DungeonSelectionContentModel[]) : this.ViewModel.ContentModels);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            this.OnStart();

            this.Play(SoundEffects.SystemOpenDialog);
            _titleText.text = TermDefinition.DungeonSelectionDialog.Title;
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            // Registered into Disposables rather than DataContextDisposables, so it is set up once
            // per start and does not follow data-context changes; Close without a value ends the
            // dialog with no chosen dungeon.
            this.GetDataBagValue<GamePadController>().ClickButtonDown(GamePadController.ButtonType.B, _closeButton, this.Disposables, () =>
            {
                Close();
            });

            this.Disposables.Add(new GamePadScroll(this.GetDataBagValue<GamePadController>(), _scrollRect, index =>
            {
                // The scroller's selected index is read back from the list view's ItemsSource, so
                // indices follow the order of the ContentModels array.
                DungeonSelectionContentModel dataContext = (DungeonSelectionContentModel)_contentListView.ItemsSource[index];
                TaskHelper.StartCoroutine(this.SelectDungeonIterator(dataContext), null).FireAndForget();
            }));
        }

        private IEnumerator PlayNewAdditionHelpIterator(IEnumerable<DungeonSelectionContentModel> value)
        {
            HelpManager helpManager = this.GetDataBagValue<HelpManager>();
            foreach (DungeonSelectionContentModel dataContext in value)
            {
                // Dungeons without a new-addition help entry are skipped.
                HelpMaster help = dataContext.Master.NewAdditionHelpMaster;
                if (help != null)
                {
                    // Each help is awaited before the next starts, so several new dungeons show
                    // their help in list order rather than all at once.
                    yield return helpManager.PlayHelpAsync(help.Id);
                }
            }
        }

        private IEnumerator SelectDungeonIterator(DungeonSelectionContentModel data)
        {
            DungeonDetailDialogModel model = this.GetDataBagValue<BrateVo.DotRike.Pages.DialogModelFactory>().CreateDungeonDetail(data.Master);
            // The detail dialog opens on top of this one and its bool result decides whether a
            // selection is made.
            Task<bool> dialog = this.GetDialogGroup().ShowAsync<bool>(model);
            yield return dialog;
            // False from B leaves this dialog open so another dungeon can be picked; true ends it
            // with this entry's master as the result.
            if (dialog.Result)
            {
                Close(data.Master);
            }
        }
        #pragma warning restore 0108, 0693, 0162
    }
}
