/*
 * A dialog that lists adventure results for a dungeon. It works either as a ranking, which may
 * also summarise the latest run, or as a history list. The model supplies the title, the entries
 * and the latest-result summary. When no latest result is shown, clicking an entry or choosing one
 * with the gamepad opens a detail dialog for that result. If the detail dialog returns Replay,
 * this dialog closes with that result. The close button and the gamepad B button close it with
 * null. Bindings are refreshed in full on DataContext change and at start, and only ContentModels
 * and Title are refreshed one property at a time.
 */
namespace BrateVo.DotRike
{
    using GeneratedCommon.Tasks;
    using WelneLio;
    using WelneLio.UI.Controls;
    using BrateVo.DotRike;
    using BrateVo.DotRike.Dialog;
    using BrateVo.DotRike.Game.Children;
    using BrateVo.DotRike.Pages;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.UI;
    using System;
    using System.Collections;
    using TaskNavigation.Navigatables.Dialogs;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// AdventureResultSelectionView component.
    /// </summary>
    [DataContextTypeAttribute(typeof(AdventureResultSelectionDialogModel))]
    public class AdventureResultSelectionDialog : ResultDialogBase<AdventureResult>, IDataContextType, IAudioConsumer, IDialogUser
    {
        [SerializeField]
        private Text _titleText;

        [SerializeField]
        private GameObject _resultGroup;

        [SerializeField]
        private Image _resultCharacterImage;

        [SerializeField]
        private Text _resultLabelText;

        [SerializeField]
        private Text _resultRankText;

        [SerializeField]
        private Text _resultScoreText;

        [SerializeField]
        private Text _contentListText;

        [SerializeField]
        private ScrollRect _scrollRect;

        [SerializeField]
        private ListView _contentListView;

        [SerializeField]
        private CommonButton _closeButton;

        System.Type IDataContextType.DataContextType
        {
            get
            {
                return typeof(AdventureResultSelectionDialogModel);
            }
        }

        /// <summary>
        /// AdventureResultSelectionModel view model.
        /// </summary>
        public AdventureResultSelectionDialogModel ViewModel => (AdventureResultSelectionDialogModel)DataContext;

        /// <summary>
        /// Set binding values to this view.
        /// </summary>
        private void SetBindingThis(AdventureResultSelectionDialogModel value)
        {
            // The summary group is shown only when the model was built with a latest result.
            _resultGroup.SetActive(value.ShowLatelyResult);

            if (value.ShowLatelyResult)
            {
                _resultLabelText.text = value.IsTimeAttack ? TermDefinition.AdventureResultSelectionDialog.MyClearTime :
                                                             TermDefinition.AdventureResultSelectionDialog.MyScore;
                // LatelyRank stays null when the latest result is not among the ranking entries,
                // and the "outside the ranking" text is shown. For example, a LatelyRank of 5 goes
                // into RankingFormat as 5.
                _resultRankText.text = value.LatelyRank.HasValue ? string.Format(TermDefinition.AdventureResultSelectionDialog.RankingFormat, value.LatelyRank.Value) :
                                                                   TermDefinition.AdventureResultSelectionDialog.OutsideTheRanking;
                // A time-attack game over has no clear time, so it shows "--:--" instead of
                // LatelyTime.
                _resultScoreText.text = value.IsTimeAttack ? (value.IsGameOver ? "--:--" : value.LatelyTime.FormatDigital()) :
                                                             value.LatelyScore.ToSeparateString();
            }
            else
            {
                // Entries can be opened only when no latest result is shown. The subscriptions are
                // kept in DataContextDisposables, not in Disposables.
                this.DataContextDisposables.Add(_contentListView.ItemClicked.Subscribe((AdventureResultSelectionContentModel x) =>
                {
                    // The detail flow runs as a coroutine that is started and not awaited, so the
                    // click handler returns at once.
                    WelneLio.TaskHelper.StartCoroutine(this.SelectAdventureResultIterator(x)).FireAndForget();
                }));

                // GamePadScroll drives the scroll view from the gamepad and reports the chosen
                // entry's index to the callback below.
                this.DataContextDisposables.Add(new GamePadScroll(this.GetDataBagValue<GamePadController>(), _scrollRect,
                                                                  index =>
                                                                  {
                                                                      // The index is looked up in ItemsSource, which holds
                                                                      // the array set in SetContentModels.
                                                                      var data = (AdventureResultSelectionContentModel)_contentListView.ItemsSource[index];
                                                                      WelneLio.TaskHelper.StartCoroutine(this.SelectAdventureResultIterator(data)).FireAndForget();
                                                                  }));
            }
            // This runs in both modes. Without a matched latest result, CharacterImageId is 0.
            _resultCharacterImage.SetHeaderCharacterImage(value.CharacterImageId);
        }

        private void SetContentModels(AdventureResultSelectionContentModel[] value)
        {
            // A null or empty array shows the "no results" message. Otherwise the message text is
            // cleared.
            _contentListText.text = (value.EmptyIfNull().Any()) ? "" : TermDefinition.AdventureResultSelectionDialog.NoAdventureResultsFoundMessage;
            _contentListView.DataContext = value;
        }

        private void SetTitle(string value)
        {
            _titleText.text = value;
        }

        private void OnStart()
        {
            // Bind to the DataContext.
            this.DataContextChanged.Subscribe(dc =>
            {
                if (this.ViewModel == null) return;

                this.SetBindingThis(this.ViewModel);
                this.SetContentModels(this.ViewModel == null ? null : this.ViewModel.ContentModels);
                this.SetTitle(this.ViewModel == null ? null : this.ViewModel.Title);
            });

            this.SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case nameof(AdventureResultSelectionDialogModel.ContentModels):
                        this.SetContentModels(this.ViewModel == null ? null : this.ViewModel.ContentModels);
                        break;

                    // These names are listed so they do nothing here. Their values are applied
                    // only by the full refresh in SetBindingThis.
                    case nameof(AdventureResultSelectionDialogModel.ShowLatelyResult):
                    case nameof(AdventureResultSelectionDialogModel.LatelyRank):
                    case nameof(AdventureResultSelectionDialogModel.LatelyScore):
                        break;

                    case nameof(AdventureResultSelectionDialogModel.Title):
                        this.SetTitle(this.ViewModel == null ? null : this.ViewModel.Title);
                        break;
                }
            });

            // If DataContext has been set at this timing, I believe the first notification of DataContext
            // is delayed due to the delay of the startup sequence.
            // To avoid a held state, initialize with this.ViewModel.
            if (this.ViewModel != null)
            {
                this.SetBindingThis(this.ViewModel);
                this.SetContentModels(this.ViewModel == null ? null : this.ViewModel.ContentModels);
                this.SetTitle(this.ViewModel == null ? null : this.ViewModel.Title);
            }
        }

        /// <summary>
        /// Called when Start Methods.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();

            this.OnStart();

            // The open sound plays after the bindings are set up.
            this.Play(SoundEffects.SystemOpenDialog);

            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            // The B button triggers the close button, and closing with null means no result was
            // chosen.
            this.GetDataBagValue<GamePadController>().ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => this.Close(null));
        }

        private IEnumerator SelectAdventureResultIterator(AdventureResultSelectionContentModel data)
        {
            // The detail dialog gets an enabled protect button. List entries keep their protected
            // icon current through their model's ProtectedChanged subscription.
            var dialog = this.GetDataBagValue<DialogModelFactory>().CreateAdventureResultDetail(data.AdventureResult, protectButtonEnabled: true);
            var task = this.GetDialogGroup().ShowAsync<AdventureResultDetailDialogResult>(dialog);

            // Waits until the detail dialog finishes before reading its result.
            yield return task;

            // Any result other than Replay leaves this dialog open.
            if (task.Result == AdventureResultDetailDialogResult.Replay)
            {
                this.Close(data.AdventureResult);
            }
        }
    }
}
