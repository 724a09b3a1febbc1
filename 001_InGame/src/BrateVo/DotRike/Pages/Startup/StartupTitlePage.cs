/*
 * Title screen: it binds gamepad buttons, plays title music and hides the wallpaper while active.
 * Starting the game runs a coroutine that may ask for a language and then checks stored dungeon
 * result data, dungeon interruption data and tutorial progress, in that priority order. It decides
 * a NavigationType and completes _startTcs with it. StartupNavigator reads that value through
 * AwaitGameStart. The settings dialogs can also complete it with Refresh. Because completion uses
 * TrySetResult, only the first value reaches the navigator.
 */
using WelneLio;
using WelneLio.UI.Controls;
using GeneratedCommon.Tasks;
using TaskNavigation.Behaviours;
using TaskNavigation.Navigatables.Dialogs;
using System.Collections;
using UnityEngine;
using UniRx;
using System;
using UnityEngine.UI;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using BrateVo.DotRike.Dialog;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Purchasing;
using TaskNavigation.Navigation;
using BrateVo.DotRike.Game;

namespace BrateVo.DotRike.Pages.Startup
{
    [DataContextType(typeof(StartupTitlePageModel))]
    public class StartupTitlePage : PageViewBase<MainScene>, IDialogUser, INonrecyclablePage
    {
        /// <summary>
        /// Completed once per page. Later TrySetResult calls are ignored, so repeated presses
        /// cannot change the chosen navigation.
        /// </summary>
        private TaskCompletionSource<NavigationType> _startTcs = new TaskCompletionSource<NavigationType>();

        [SerializeField] Text _version = null;
        [SerializeField] CommonButton _startButton = null;
        [SerializeField] CommonButton _deleteButton = null;
        [SerializeField] CommonButton _cloudMenuButton = null;
        [SerializeField] CommonButton _optionButton = null;

        public StartupTitlePageModel ViewModel => (StartupTitlePageModel)DataContext;

        void SetBindingThis(StartupTitlePageModel value)
        {
            GamePadController gamePad = this.GetDataBagValue<GamePadController>();

            // Start game
            gamePad.ClickButtonDown(GamePadController.ButtonType.A, this._startButton, DataContextDisposables,
                       () => GameStart(value, GameServer.None, CancellationToken.None));
            // A and Start both begin the start sequence. Each press starts a new coroutine, but
            // only the first to finish decides the result.
            gamePad.ButtonDown(GamePadController.ButtonType.Start, this._startButton, DataContextDisposables,
                       () => GameStart(value, GameServer.None, CancellationToken.None));

            // The delete button is shown and bound only when a dungeon is suspended.
            if (value.IsDungeonSuspended)
            {
                _deleteButton.Label = TermDefinition.Common.DeleteDungeonInterruptionDataAndLogout;
                gamePad.ClickButtonDown(GamePadController.ButtonType.LB, this._deleteButton, DataContextDisposables,
                           () => TaskHelper.StartCoroutine(DeleteDungeonInterruptionDataIterator(value), null).FireAndForget());
                this._deleteButton.gameObject.SetActive(true);
            }
            // RB opens the title settings dialog, and RS opens the same dialog in its cloud-menu
            // form.
            gamePad.ClickButtonDown(GamePadController.ButtonType.RB, this._optionButton, DataContextDisposables,
                           () => this.ShowTitleSettingDialogAsync(value.IsDungeonSuspended, false).FireAndForget());
            gamePad.ClickButtonDown(GamePadController.ButtonType.RS, this._cloudMenuButton, DataContextDisposables,
                           () => this.ShowTitleSettingDialogAsync(value.IsDungeonSuspended, true).FireAndForget());
        }

        void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                {
                    return;
                }
                SetBindingThis(ViewModel);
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

            // 背景とBGMを再生
            this.GetDataBagValue<ScreenSetting>().DisplayWallpaper(false);
            this.Play(Musics.BgmTitle);

            _version.text = "Ver " + Application.version;

            _cloudMenuButton.Label = TermDefinition.TitleSettingDialog.CloudMenuTitle;
        }

        Task ShowTitleSettingDialogAsync(bool isDungeonSuspended, bool isCloudMenu)
        {
            var dialogModelFactory = this.GetDataBagValue<DialogModelFactory>();
            var vm = dialogModelFactory.CreateTitleSetting(isDungeonSuspended, isCloudMenu);
            // A true result from the dialog completes the page with Refresh, so the navigator
            // reloads the title.
            return this.GetDialogGroup().ShowAsync<bool>(vm).OnSuccess(r =>
            {
                if (r)
                {
                    _startTcs.TrySetResult(NavigationType.Refresh);
                }
            });
        }

        private void GameStart(StartupTitlePageModel value, GameServer gameServer, CancellationToken ct)
        {
            TaskHelper.StartCoroutine(this.GameStartIterator(value, GameServer.None, CancellationToken.None), null).FireAndForget();
        }

        IEnumerator GameStartIterator(StartupTitlePageModel value, GameServer gameServer, CancellationToken ct)
        {
            // The starting value is Refresh if a new language was just chosen, otherwise Forward
            // (Home). The checks below may replace it.
            var initializeTask = this.InitializeAsync(ct);
            yield return initializeTask;
            var navigationType = initializeTask.Result;

            // デバッグモードでマスター情報等を上書きする場合は実行
            if (gameServer != GameServer.None)
            {
                yield return DevInitializeAsync(value.GroupModel.GameModel, this.GetDataBagValue<ILoading>(), gameServer, ct);
            }

            // ダンジョン攻略結果が残っていたら表示
            if (value.DungeonResultManager.Exists())
            {
                if (value.DungeonResultManager.Validate() == InGame.ValidateResultType.Success)
                {
                    // 終了演出を見せる
                    navigationType = NavigationType.Dungeon;
                }
                else
                {
                    // データがおかしかったら消す
                    value.DungeonResultManager.Delete();
                }
                // 中断データも同時に消す
                value.InterruptionManager.Delete();
            }
            // ダンジョン中断データが有ったら確認ダイアログを表示して遊んでいたところから再開
            else if (value.InterruptionManager.Exists())
            {
                // Example: valid interruption data and the player answers No: yield break leaves
                // _startTcs unset, so the page stays on the title and can be started again.
                var validateResultType = value.InterruptionManager.Validate();
                if (validateResultType == InGame.ValidateResultType.Success)
                {
                    // ユーザーにゲーム再開させるかを確認
                    var dialog = this.GetDialogGroup().ShowAsync(TermDefinition.StartupTitlePage.ConfirmContinueMessage, CommonDialogMode.DoYouWantTo);
                    yield return dialog;

                    if (dialog.Result)
                    {
                        // ダンジョンに進ませる
                        navigationType = NavigationType.Dungeon;
                    }
                    else
                    {
                        yield break;
                    }
                }
                else
                {
                    // For invalid interruption data the value from InitializeAsync is kept, so
                    // after the message the player goes Home, or back to the title on Refresh.
                    string message = string.Empty;
                    // ユーザーにゲームデータが最新でなくなった為リセットする旨を伝える
                    if (validateResultType == InGame.ValidateResultType.VersionDifference)
                    {
                        // ドロップしたアイテムはすべて救済して持たせる
                        value.DungeonModel.RescueItemsFromDungeonInterruptionData();
                        message = TermDefinition.StartupTitlePage.VersionOfDungeonInterruptionDataIsDifferent;
                    }
                    else
                    {
                        // チートと判断できる為リセットする旨を伝える
                        message = TermDefinition.StartupTitlePage.SaveDataWasDiscarded;
                    }
                    // 中断データを消す。
                    value.InterruptionManager.Delete();
                    yield return this.GetDialogGroup().ShowAsync(message);
                }
            }
            else if (!value.DungeonModel.IsTutorialCleared)
            {
                // Until the tutorial is cleared, the opening is shown first, and once it has been
                // read the tutorial follows. Example: language set, no saved data, opening unread
                // gives Forward, then Opening.
                navigationType = value.DungeonModel.IsOpeningRead ? NavigationType.Tutorial : NavigationType.Opening;
            }
            _startTcs.TrySetResult(navigationType);
        }

        Task<NavigationType> InitializeAsync(CancellationToken ct)
        {
            // Maps the language answer to navigation: true (language changed) gives Refresh, false
            // gives Forward.
            return SelectLanguageAsync().OnSuccess(selectLanguage => selectLanguage ? NavigationType.Refresh : NavigationType.Forward);
        }

        Task<bool> SelectLanguageAsync()
        {
            var manager = this.GetDataBagValue<LocalizationManager>();
            // When a language is already stored, no dialog is shown and the result is false.
            return manager.IsLanguageSelected ? Task.FromResult(false) : SelectLanguageAsync(this, NavigationToken);
        }

        public static Task DevInitializeAsync(GameModel game, ILoading loading, GameServer gameServer, CancellationToken ct)
        {
            // Returns an already completed task, so the debug step in the start sequence finishes
            // at once.
            return Task.CompletedTask;
        }

        IEnumerator ClearCacheIterator()
        {
            // The cache is cleared before the confirmation dialog is shown.
            ViewModel.GroupModel.GameModel.ClearCache();
            yield return this.CreateDialogGroup().ShowAsync(TermDefinition.StartupTitlePage.ClearCacheDescription);
        }

        IEnumerator SaveInterruptionDataIterator(StartupTitlePageModel vm, string json)
        {
            // Null or empty JSON saves nothing and shows no dialog.
            if (string.IsNullOrEmpty(json))
            {
                yield break;
            }
            var message = vm.SaveInterruptionData(json);
            yield return this.GetDialogGroup().ShowAsync(message);
        }

        IEnumerator DeleteDungeonInterruptionDataIterator(StartupTitlePageModel value)
        {
            // Button labels for the confirmation: cancel, or delete and log out.
            string[] SELECT_ITEMS = new string[]
            {
                TermDefinition.Common.Cancel,
                TermDefinition.Common.DeleteDungeonInterruptionDataAndLogout
            };
            var t = this.GetDialogGroup().ShowAsync(TermDefinition.Common.ExceptionDialogManager_ConfirmDeleteDungeonInterruptionData, CommonDialogMode.DoYouWantTo, null, SELECT_ITEMS, TextAlignment.Left);
            yield return t;
            // True means the delete choice was picked. Both interruption and result data are
            // removed so the next start finds neither.
            if (t.Result)
            {
                value.InterruptionManager.Delete();
                value.DungeonResultManager.Delete();
                // The button is hidden so the deleted data cannot be targeted again from this
                // page.
                if (this._deleteButton != null)
                {
                    this._deleteButton.gameObject.SetActive(false);
                }
                yield return this.GetDialogGroup().ShowAsync(TermDefinition.StartupTitlePage.DeletedSaveDataMessage);
            }
        }

        internal Task<NavigationType> AwaitGameStart(CancellationToken ct)
        {
            // The token is not observed. Every caller gets the same task, completed by the start
            // sequence or the settings dialog.
            return _startTcs.Task;
        }

        public static Task<bool> SelectLanguageAsync(IDialogUser dialogUser, CancellationToken ct)
        {
            var dialogModelFactory = dialogUser.GetDataBagValue<DialogModelFactory>();
            var manager = dialogUser.GetDataBagValue<LocalizationManager>();
            var vm = dialogModelFactory.CreateLanguageSelection(manager);
            // Shows the language picker and resolves to true only when a language was newly stored
            // and its masters were loaded.
            return dialogUser.GetDialogGroup().ShowAsync<LanguageMaster>(vm)
                .OnSuccessWithTask(languageMaster =>
                {
                    // Re-picking the current language returns false, so nothing is saved or
                    // reloaded.
                    if (manager.IsLanguageSelected && languageMaster.Code == manager.LanguageCode)
                    {
                        return Task.FromResult(false);
                    }
                    else
                    {
                        // The setting is saved before the masters load, and true is returned only
                        // after loading succeeds.
                        manager.SaveLanguageCodeSetting(languageMaster.Code);
                        return manager.LoadMastersAsync(languageMaster.Code, ct).OnSuccess(() => true);
                    }
                });
        }

        protected override void OnDisableInternal()
        {
            base.OnDisableInternal();
            // Restores the wallpaper hidden in StartInternal when the page is disabled.
            this.GetDataBagValue<ScreenSetting>().DisplayWallpaper(true);
        }
    }
}
