/*
 * Lets the player pick a dungeon whose ranking to view. The dialog's int? result is the chosen
 * DungeonMasterId, and the close key closes it with no value. RankingSelectionDialogModel builds
 * the entries once, at construction, from the dungeons that have a ranking record, sorted by
 * Order. The view binds that array to a list view, and either a click or a gamepad scroll
 * selection closes the dialog with the chosen entry's id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GeneratedCommon;
using GeneratedCommon.Data;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using WelneLio;
using WelneLio.ComponentModel;
using WelneLio.UI.Controls;
using TaskNavigation.Navigatables.Dialogs;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(RankingSelectionDialogModel))]
    public class RankingSelectionDialog : ResultDialogBase<int?>, IDataContextType, IAudioConsumer, IDramaConsumer
    {
        [SerializeField] private Text _titleText;
        [SerializeField] private Text _contentListText;
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private ListView _contentListView;
        [SerializeField] private CommonButton _closeButton;

        Type IDataContextType.DataContextType => typeof(RankingSelectionDialogModel);
        public RankingSelectionDialogModel ViewModel => (RankingSelectionDialogModel)DataContext;

        /// <summary>
        /// The B key is registered in DataContextDisposables, which ties it to the current data
        /// context. It is registered again for each new view model.
        /// </summary>
        private void SetBindingThis(RankingSelectionDialogModel value)
        {
            this.GetDataBagValue<GamePadController>()
                .ClickButtonDown(GamePadController.ButtonType.B, _closeButton, DataContextDisposables, () =>
                {
                    Close();
                }, true);
        }

        /// <summary>
        /// A null or empty array shows the Empty term, and any entry clears it.
        /// </summary>
        private void SetContentModels(DungeonSelectionContentModel[] value)
        {
            _contentListText.text = value.EmptyIfNull().Any() ? string.Empty : TermDefinition.RankingSelectionDialog.Empty;
            _contentListView.DataContext = value;
        }

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                {
                    return;
                }

                SetBindingThis(ViewModel);
                SetContentModels(ViewModel?.ContentModels);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                var propertyName = value.EventArgs.PropertyName;
                switch (propertyName)
                {
                    case nameof(ViewModel.ContentModels):
                    {
                        SetContentModels(ViewModel?.ContentModels);
                        break;
                    }

                    // ReadDramaModel changes are matched here and draw nothing.
                    case nameof(ViewModel.ReadDramaModel):
                    {
                        break;
                    }
                }
            });

            // Draws the view model that is already in place when Start runs.
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetContentModels(ViewModel?.ContentModels);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            this.Play(SoundEffects.SystemOpenDialog);

            _titleText.text = TermDefinition.RankingSelectionDialog.Title;
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;

            // Each clicked item carries its DungeonMasterId, which becomes the dialog result.
            Disposables.Add(_contentListView.ItemClicked.Subscribe(x =>
            {
                Close(x.DungeonMasterId);
            }));
            // The gamepad path receives an index and reads ItemsSource at that index. The cast
            // only succeeds when that slot holds a DungeonSelectionContentModel.
            Disposables.Add(new GamePadScroll(this.GetDataBagValue<GamePadController>(), _scrollRect, index =>
            {
                var item = (DungeonSelectionContentModel)_contentListView.ItemsSource[index];
                Close(item.DungeonMasterId);
            }));
        }
    }

    public class RankingSelectionDialogModel : BindableBase
    {
        private struct NotifyRecord
        {
            public DungeonSelectionContentModel[] ContentModels;
        }

        private NotifyRecord _value;

        /// <summary>
        /// These event args are built once and reused for every notification.
        /// </summary>
        private static readonly PropertyChangedEventArgs ContentModelsProperty = new PropertyChangedEventArgs(nameof(ContentModels));

        public DungeonSelectionContentModel[] ContentModels
        {
            get => _value.ContentModels;

            set => SetProperty(ref _value.ContentModels, value, ContentModelsProperty);
        }

        public ReadDramaModel ReadDramaModel { get; private set; }

        /// <summary>
        /// ReadDramaModel is only stored. The entries are computed once, so later ranking changes
        /// do not reach this list.
        /// </summary>
        public RankingSelectionDialogModel(DungeonModel dungeonModel, ReadDramaModel readDramaModel)
        {
            ReadDramaModel = readDramaModel;
            ContentModels = CreateContentModels(dungeonModel).ToArray();
        }

        /// <summary>
        /// Sorts the dungeons by Order, then keeps those whose Id is a key in
        /// RankingStorage.Ranking. For example, dungeons A (Order 2), B (Order 1) and C (Order 3),
        /// with ranking keys only for A and B, give [B, A]. The query stays lazy until the
        /// constructor calls ToArray.
        /// </summary>
        private IEnumerable<DungeonSelectionContentModel> CreateContentModels(DungeonModel dungeonModel)
        {
            return dungeonModel.DungeonItems
                .OrderBy(x => x.Order)
                .Where(x => dungeonModel.RankingStorage.Ranking.ContainsKey(x.Id))
                .Select(x => new DungeonSelectionContentModel(dungeonModel, x, true));
        }
    }
}
