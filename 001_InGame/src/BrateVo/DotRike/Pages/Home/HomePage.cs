/*
 * Home screen view that mirrors HomePageModel values onto a HomeView. Once the page has loaded, it
 * plays a fixed sequence of help, gift, trophy and report dialogs, and it exposes the view's
 * awaiters to the navigator. OnStart, run from StartInternal, wires data-context and
 * property-change events and pushes the current values once. LoadedIterator takes HelpManager,
 * DialogModelFactory and ReviewManager from the data bag, and uses the view model's HomeModel to
 * record which gifts, trophies and review prompts were handled.
 */
namespace BrateVo.DotRike.Pages.Home
{
    using WelneLio;
    using WelneLio.UI.Controls;
    using BrateVo.DotRike.Dialog;
    using BrateVo.DotRike.Game.Children;
    using BrateVo.DotRike.Pages.Dungeon;
    using System.Collections;
    using System.Linq;
    using TaskNavigation;
    using TaskNavigation.Behaviours;
    using TaskNavigation.Navigatables.Dialogs;
    using UnityEngine;
    using System;
    using System.Threading.Tasks;
    using System.Threading;
    using TaskNavigation.Navigation;
    using BrateVo.DotRike.Game;
    using Drama.ViewModels;



    [DataContextType(typeof(HomePageModel))]

    public class HomePage : PageViewBase<MainScene>, IDataContextType, IDialogUser, IComposite, IAudioConsumer, IDramaConsumer
    {
        #region Type fields

        [SerializeField]
        CanvasGroup _background;

        [SerializeField]
        CanvasGroup _foreground;

        [SerializeField] HomeView _view;

        Type IDataContextType.DataContextType => typeof(HomePageModel);

        /// <summary>
        /// Null when no context is set or when the context is not a HomePageModel.
        /// </summary>
        public HomePageModel ViewModel => this.DataContext as HomePageModel;

        public CanvasGroup Background => _background;

        public CanvasGroup Foreground => _foreground;
        #endregion


        #region Type bindings

        /// <summary>
        /// Hands the whole model to the view together with this page's NavigationToken.
        /// </summary>
        private void SetBindingThis(HomePageModel value)
        {
            _view.SetBinding(value, NavigationToken);
        }

        private void SetGold(int value)
        {
            _view.SetGold(value);
        }

        private void SetRemainingTime(TimeSpan? value)
        {
            _view.SetRemainingTime(value);
        }

        private void SetIsNewSellingItem(bool value)
        {
            _view.SetIsNewSellingItem(value);
        }

        private void SetIsNewDungeonItem(bool value)
        {
            _view.SetIsNewDungeonItem(value);
        }

        private void SetCanAcquisitionBread(bool value)
        {
            _view.SetCanAcquisitionBread(value);
        }

        private void SetIsBoosting(bool value)
        {
            _view.SetIsBoosting(value);
        }

        #endregion


        #region Type events

        private void OnStart()
        {
            // On each new data context the full set of view values is applied again; a null or
            // non-HomePageModel context returns early and leaves the view as it was.
            DataContextChanged.Subscribe(dc =>
            {
                var viewModel = this.ViewModel;
                if (viewModel == null)
                {
                    return;
                }

                SetBindingThis(viewModel);
                SetGold(viewModel?.Gold ?? 0);
                SetRemainingTime(viewModel?.RemainingTime);
                SetIsNewSellingItem(viewModel?.IsNewSellingItem ?? false);
                SetIsNewDungeonItem(viewModel?.IsNewDungeonItem ?? false);
                SetCanAcquisitionBread(viewModel?.CanAcquisitionBread ?? false);
                SetIsBoosting(viewModel?.IsBoosting ?? false);
            });

            // Only the properties that have a Set method are forwarded on change; the other listed
            // names, including ExpeditionTicket, fall through with no update. A null view model
            // falls back to 0 gold and false flags.
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case nameof(this.ViewModel.DungeonModel):
                    case nameof(this.ViewModel.ItemModel):
                    case nameof(this.ViewModel.HomeModel):
                    case nameof(this.ViewModel.OptionModel):
                    case nameof(this.ViewModel.GalleryModel):
                    case nameof(this.ViewModel.ReadDramaModel):
                    case nameof(this.ViewModel.CurrentExpedition):
                    case nameof(this.ViewModel.LatestSelectedCharacterMaster):
                    case nameof(this.ViewModel.LatestAdventureResult):
                    case nameof(this.ViewModel.StorehouseCapacity):
                    case nameof(this.ViewModel.OneTimeGifts):
                    case nameof(this.ViewModel.IsBaggageFull):
                    case nameof(this.ViewModel.BreadItem):
                    default:
                        break;
                    case nameof(this.ViewModel.Gold):
                        {
                            SetGold(ViewModel?.Gold ?? 0);
                        }
                        break;
                    case nameof(this.ViewModel.ExpeditionTicket):
                        break;
                    case nameof(this.ViewModel.RemainingTime):
                        {
                            SetRemainingTime(ViewModel?.RemainingTime);
                        }
                        break;
                    case nameof(this.ViewModel.IsNewSellingItem):
                        {
                            SetIsNewSellingItem(ViewModel?.IsNewSellingItem ?? false);
                        }
                        break;
                    case nameof(this.ViewModel.IsNewDungeonItem):
                        {
                            SetIsNewDungeonItem(ViewModel?.IsNewDungeonItem ?? false);
                        }
                        break;
                    case nameof(this.ViewModel.CanAcquisitionBread):
                        {
                            SetCanAcquisitionBread(ViewModel?.CanAcquisitionBread ?? false);
                        }
                        break;
                    case nameof(this.ViewModel.IsBoosting):
                        {
                            SetIsBoosting(ViewModel?.IsBoosting ?? false);
                        }
                        break;
                }
            });

            // Applies the context already present when Start runs, so the view is filled even if
            // no change event follows.
            var viewModel = this.ViewModel;
            if (viewModel != null)
            {
                SetBindingThis(viewModel);
                SetGold(viewModel?.Gold ?? 0);
                SetRemainingTime(viewModel?.RemainingTime);
                SetIsNewSellingItem(viewModel?.IsNewSellingItem ?? false);
                SetIsNewDungeonItem(viewModel?.IsNewDungeonItem ?? false);
                SetCanAcquisitionBread(viewModel?.CanAcquisitionBread ?? false);
                SetIsBoosting(viewModel?.IsBoosting ?? false);
            }

        }

        protected override void StartInternal()
        {
            base.StartInternal();

            this.OnStart();
        }
        #endregion

        /// <summary>
        /// Runs after the page has loaded and yields each help or dialog task in order: help 2000,
        /// the one-time gifts, the daily gift with an optional charge shop, the trophy image, the
        /// gallery reward animation, the tamed-enemy help, then the reports on the latest
        /// adventure.
        /// </summary>
        protected override IEnumerator LoadedIterator
        {
            get
            {
                // Every help entry below goes through this one HelpManager taken from the data
                // bag.
                var helpManager = this.GetDataBagValue<HelpManager>();

                yield return helpManager.PlayHelpAsync(2000);

                // 一回だけ配られるギフト
                foreach (var gift in ViewModel.OneTimeGifts.ToArray())
                {
                    // ToArray copies the gift list before the loop, so marking a gift opened
                    // inside the loop cannot change the sequence being enumerated.
                    var dialogModel = this.GetDataBagValue<DialogModelFactory>().CreateOneTimeGiftItem(gift);
                    // Each gift is recorded as opened only after its dialog has been yielded.
                    yield return this.GetDialogGroup().ShowAsync(dialogModel, NavigationToken);

                    // 開いたら削除
                    ViewModel.HomeModel.OpenOneTimeGift(gift.Id);
                }

                // 一日一回だけ配られるギフト
                if (this.ViewModel.TryGetDailyGift(out var masterDailyGift, out var dateTime))
                {
                    // The daily gift reuses the one-time gift dialog; the dateTime returned by
                    // TryGetDailyGift is the value that OpenDailyGift stores afterwards.
                    var dialogModel = this.GetDataBagValue<DialogModelFactory>().CreateOneTimeGiftItem(masterDailyGift);
                    yield return this.GetDialogGroup().ShowAsync(dialogModel, NavigationToken);

                    // 開いた記録を残す
                    ViewModel.HomeModel.OpenDailyGift(dateTime);

                    // 自動でスクラップ購入画面が出現する.
                    var productType = ViewModel.GetRecommendedProductType();
                    // A null product type means no recommendation, so the charge shop is skipped;
                    // unlike the gift dialogs, this one is shown without NavigationToken.
                    if (productType != null)
                    {
                        var chargeShopDialogModel = this.GetDataBagValue<DialogModelFactory>().CreateChargeShop(productType.Value);
                        yield return this.GetDialogGroup().ShowAsync<string>(chargeShopDialogModel);
                    }
                }

                // 一回だけ配られるメダル
                if (ViewModel.HomeModel.CanAcquireTrophy())
                {
                    // SetAcquireTrophy is called only after this image dialog has been yielded.
                    var dialogModel = this.GetDataBagValue<DialogModelFactory>().CreateImage(TermDefinition.ImageDialog.TitleTrophy, 1);
                    yield return this.GetDialogGroup().ShowAsync(dialogModel, NavigationToken);
                    ViewModel.HomeModel.SetAcquireTrophy();
                }

                // ギャラリー報酬受け取りアニメの再生
                yield return _view.ShowGalleryRewardAsync(this.ViewModel, NavigationToken);



                // 新規登録魔物のご報告
                if (ViewModel.ExistsTamedEnemy)
                {
                    // The view's new-enemy flag is set from whether help 2101 exists, before that
                    // help plays.
                    _view.SetIsNewRegisteredEnemy(helpManager.ExistsHelp(2101));
                    yield return helpManager.PlayHelpAsync(2101);
                }

                // Without a latest adventure result, no dungeon report is shown.
                var adventureResult = ViewModel.LatestAdventureResult;
                if (adventureResult != null)
                {
                    // ダンジョン失敗報告
                    if (adventureResult.ResultType == DungeonResultType.Failure)
                    {
                        yield return helpManager.PlayHelpAsync(2010);
                    }

                    //ダンジョン成功報告
                    if (adventureResult.ResultType == DungeonResultType.Clear)
                    {
                        // After a clear, the review request takes precedence; help 2011 plays only
                        // when no review prompt is due and the dungeon master is normal.
                        if (ViewModel.HomeModel.IsShowReviewRequest(adventureResult.DungeonMaster))
                        {
                            //レビューのご案内
                            var controls = new[] { TermDefinition.Common.Close, TermDefinition.HomeView.ToReview };
                            // Yes/No dialog with Close and ToReview labels; its Boolean result is
                            // read only after the task has been yielded.
                            var reviewDialogTask = this.GetDialogGroup().ShowAsync(TermDefinition.HomeView.ConfirmReviewRequest, CommonDialogMode.YesNo, buttons: controls);
                            yield return reviewDialogTask;

                            // True asks ReviewManager for a review and records it with
                            // SetReviewed; false records nothing.
                            if (reviewDialogTask.Result)
                            {
                                this.GetDataBagValue<ReviewManager>().Request();
                                ViewModel.HomeModel.SetReviewed();
                            }
                        }
                        else if (adventureResult.DungeonMaster.IsNormal)
                        {
                            yield return helpManager.PlayHelpAsync(2011);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The four Await methods forward to HomeView with the given token; HomeNavigator turns
        /// their results into transition keys.
        /// </summary>
        public Task<ExpeditionResult> AwaitExpeditionFinished(CancellationToken ct)
        {
            return this._view.AwaitExpeditionFinished(ct);
        }

        public Task<DungeonGroupModelParameter> AwaitClickDungeonButton(CancellationToken ct)
        {
            return _view.AwaitClickDungeonButton(ct);
        }

        public Task AwaitClickRanchButton(CancellationToken ct)
        {
            return _view.AwaitClickRanch(ct);
        }

        public Task AwaitStartUp(CancellationToken ct)
        {
            return _view.AwaitStartUp(ct);
        }
    }
}
