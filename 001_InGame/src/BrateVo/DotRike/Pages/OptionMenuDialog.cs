/*
 * Shows the option menu as a dialog. When a model is bound, it asks the model for menu entries,
 * turns each one into a content model that carries a label and a click action, and gives the array
 * to the list view. A click on the list and a gamepad selection both run the same per-entry
 * action. That action may toggle a setting, open another dialog or a URL, run the credit sequence,
 * or close this dialog with a result. The client config is saved when the app pauses or quits and
 * when the dialog closes.
 */
using System.Collections;
using System.Linq;
using WelneLio;
using WelneLio.ComponentModel;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.Pages.Home;
using BrateVo.DotRike.Pages.Startup;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using WelneLio.Audio;
using UniRx;
using Object = UnityEngine.Object;
using UnityRuntimePlatform = UnityEngine.RuntimePlatform;
using UnityTextAlignment = UnityEngine.TextAlignment;
using UnityText = UnityEngine.UI.Text;
using UnityScrollRect = UnityEngine.UI.ScrollRect;
using UnityApplication = UnityEngine.Application;

namespace BrateVo.DotRike.Pages
{
    /// <summary>
    /// The result is BackStartup from the title button and Opening from the opening entry; plain
    /// Close() calls pass no result.
    /// </summary>
    [DataContextType(typeof(OptionMenuDialogModel))]
    public class OptionMenuDialog : ResultDialogBase<OptionMenuDialogResult>, IDialogUser, IAudioConsumer
    {
        [SerializeField]
        UnityText _titleText;

        [SerializeField]
        UnityScrollRect _scrollRect;

        [SerializeField]
        ListView _contentListView;

        [SerializeField]
        CommonButton _closeButton;

        [SerializeField]
        CommonButton _backTitleButton;

        /// <summary>
        /// Captured in StartInternal before any menu action can run, so CreditIterator can replay
        /// the music that was playing when the dialog opened.
        /// </summary>
        IPlayList _currentBgm;

        public OptionMenuDialogModel ViewModel => (OptionMenuDialogModel)DataContext;

        /// <summary>
        /// Called from OnStart and again on each DataContextChanged, so a model can be bound more
        /// than once; its subscriptions are kept in DataContextDisposables.
        /// </summary>
        void SetBindingThis(OptionMenuDialogModel value)
        {
            // コンテンツをバインドする
            DataContextDisposables.Add(
                value.HideAdBannerChanged.Subscribe(_ =>
                    _contentListView.DataContext = CreateContentModels(value).ToArray()));
            // This is the first build; the subscription above rebuilds only on ad-banner changes
            // and replaces the whole array, so every label and action is recreated from
            // GetOptionMenuItems.
            _contentListView.DataContext = CreateContentModels(value).ToArray();
            // Each item carries its own action and receives itself, so entries that change their
            // label can update it in place.
            DataContextDisposables.Add(
                _contentListView.ItemClicked.Subscribe(m => m.SelectedAction(m)));

            // ポーズ時とダイアログを閉じる時はオプションを保存する
            var suspend = this.GetDataBagValue<ISuspend>();
            DataContextDisposables.Add(suspend.PausedOrQuitted.Subscribe(() => value.SaveClientConfig()));
            DataContextDisposables.Add(Closing.Subscribe(() => value.SaveClientConfig()));

            // ヘルプ
            this.GetDataBagValue<HelpManager>().PlayHelpAsync(2006).FireAndForget();
        }

        /// <summary>
        /// The DataContextChanged handler is registered before the check at the end, so a model set
        /// later by the popup activator is bound the same way as one already present.
        /// </summary>
        void OnStart()
        {
            // PopupActivatorによってDataContextがセットされた時
            DataContextChanged
                .Subscribe(dc =>
                {
                    if (ViewModel == null) return;
                    SetBindingThis(ViewModel);
                });

            // ViewModelのプロパティ変更時
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                // The sign-in, push and live-broadcast cases take no action here; those labels are
                // refreshed by the item actions themselves.
                switch (value.EventArgs.PropertyName)
                {
                    case "IsLiveBroadcasting":
                        break;

                    case nameof(ViewModel.IsSignin):
                        break;

                    case nameof(ViewModel.UsePushNotifications):
                        break;
                }
            });

            // コンテキストがセットされていたら、実行する
            if (ViewModel != null) SetBindingThis(ViewModel);
        }

        /// <summary>
        /// Runs once on start: it binds the model, plays the open sound, records the current BGM,
        /// and wires the close, back-to-title and gamepad input.
        /// </summary>
        protected override void StartInternal()
        {
            // 開始処理
            base.StartInternal();
            OnStart();

            // 開く
            this.Play(SoundEffects.SystemOpenDialog);
            _currentBgm = this.GetCurrentBgm();

            // 文言
            _titleText.text = TermDefinition.OptionMenuDialog.Title;
            _closeButton.Label = TermDefinition.Common.Close;

            // システム音
            _closeButton.Sound = SoundEffects.SystemCancel;

            // ゲームパッド
            var gamePadController = this.GetDataBagValue<GamePadController>();
            // Maps gamepad B to the close button; its handler closes without a result.
            gamePadController.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close(), true);
            // タイトルへ戻る
            Disposables.Add(_backTitleButton.Click.Subscribe(() => Close(OptionMenuDialogResult.BackStartup)));
            // Gamepad selection looks the item up by index in the current ItemsSource and runs the
            // same action a click would; the array it reads is replaced whenever the ad-banner
            // state changes.
            Disposables.Add(new GamePadScroll(gamePadController, _scrollRect,
              (int index) =>
              {
                  var m = (OptionMenuContentModel)_contentListView.ItemsSource[index];
                  m.SelectedAction(m);
              }));
        }

        /// <summary>
        /// Entries for which CreateContentModel returns null are dropped, so the list can be
        /// shorter than the menu items; Restore is removed this way on non-iPhone platforms.
        /// </summary>
        IEnumerable<OptionMenuContentModel> CreateContentModels(OptionMenuDialogModel model) =>
            model.GetOptionMenuItems().Select(x => CreateContentModel(model, x)).Where(x => x != null);

        /// <summary>
        /// Maps one menu item to a content model by its discriminator. The label defaults to the
        /// item title and labelType to empty, and each case picks the action. An unknown
        /// discriminator throws, which stops the whole list from being built.
        /// </summary>
        OptionMenuContentModel CreateContentModel(OptionMenuDialogModel model, OptionMenu item)
        {
            Action<OptionMenuContentModel> action;
            var label = item.Title;
            var labelType = "";
            switch (item.Discriminator)
            {
                case OptionMenuType.PurchaseExpand:
                    action = (_) =>
                    {
                        var dialogModel = this.GetDataBagValue<DialogModelFactory>().CreatePurchase(
                            model.HideAdBannerProductMaster,
                            TermDefinition.PurchaseDialog.ConfirmPurchaseExpandMessageFormat,
                            TermDefinition.ConfirmWatchMovieRewardDialog.ResultTextFormat);
                        this.GetDialogGroup().ShowAsync<bool>(dialogModel)
                            .OnSuccess(r =>
                            {
                                // A true result means the purchase went through; only then is the
                                // banner hidden, and the resulting change event rebuilds the list.
                                if (r)
                                {
                                    model.HideAdBanner();
                                }
                            });
                    };
                    break;

                case OptionMenuType.SoundSetting:
                    action = (_) =>
                        this.GetDialogGroup().ShowAsync(this.GetDataBagValue<DialogModelFactory>().CreateSoundSetting()).FireAndForget();
                    break;

                case OptionMenuType.Account:
                    // On iPhone the label uses a dedicated sign-in format instead of the item
                    // title; the same format is passed on so later sign-in or sign-out updates
                    // keep that wording.
                    var titleFormat = UnityApplication.platform == UnityRuntimePlatform.IPhonePlayer
                        ? TermDefinition.OptionMenuDialog.SignInForIOSFormat
                        : item.Title;
                    label = model.IsSignin.Format(titleFormat);
                    // Only the account entry sets a label type; every other entry passes an empty
                    // string.
                    labelType = "Controller";
                    action = (m) => OnSocialButtonClick(model, m, titleFormat);
                    break;

                case OptionMenuType.PushNotification:
                    label = model.UsePushNotifications.Format(item.Title);
                    action = m =>
                    {
                        // The setting is toggled before the label is reformatted, so the label
                        // shows the new value: a true setting becomes false and the label is
                        // formatted from false.
                        model.ToggleUsePushNotifications();
                        m.Label = model.UsePushNotifications.Format(item.Title);
                    };
                    break;

                case OptionMenuType.Support_1:
                    action = (_) =>
                    {
                        var dialogModel = this.GetDataBagValue<DialogModelFactory>()
                            .CreateSupportMenu(((OptionMenuSupport)item));

                        this.GetDialogGroup().ShowAsync(dialogModel).FireAndForget();
                        // The support dialog is shown without waiting and this dialog closes at
                        // once; how-to-play, license and privacy policy follow the same pattern.
                        Close();
                    };
                    break;

                case OptionMenuType.Credit:
                    // The credits run as a coroutine that hides the home screen and this dialog
                    // while the credit dialog is open.
                    action = _ => CreditIterator().StartCoroutine().FireAndForget();
                    break;

                case OptionMenuType.Opening:
                    action = m => Close(OptionMenuDialogResult.Opening);
                    break;

                case OptionMenuType.Restore:
                    // Returning null removes the entry, because CreateContentModels filters out
                    // nulls.
                    if (UnityApplication.platform != UnityRuntimePlatform.IPhonePlayer)
                    {
                        // Android:Nothing to do
                        return null;
                    }

                    // Asks yes/no first. On yes it starts the restore and then shows a message
                    // that the restore ran. On no it returns an already-completed task so the
                    // chain still finishes.
                    action = m =>
                        this.GetDialogGroup().ShowAsync(TermDefinition.OptionMenuDialog.ConfirmRestore, TaskNavigation.Navigatables.Dialogs.CommonDialogMode.YesNo)
                            .OnSuccessWithTask(r =>
                            {
                                if (r)
                                {
                                    this.GetDataBagValue<IAPManager>().RestorePurchases();
                                    return this.GetDialogGroup().ShowAsync(TermDefinition.OptionMenuDialog.RestoreExecuted);
                                }

                                return System.Threading.Tasks.Task.CompletedTask;
                            });
                    break;

                case OptionMenuType.SelectLanguage:
                    action = _ => { };
                    break;

                case OptionMenuType.Release:
                    action = m => UnityApplication.OpenURL(((OptionMenuOpenUrl)item).Url);
                    break;

                case OptionMenuType.HowToPlay:
                    action = _ =>
                    {
                        var dialogModel = this.GetDataBagValue<DialogModelFactory>()
                            .CreateGameGuide(TermDefinition.OptionMenuDialog.HowToPlay, ((OptionMenuHowToPlay)item).Items);

                        this.GetDialogGroup().ShowAsync(dialogModel).FireAndForget();
                        Close();
                    };
                    break;

                case OptionMenuType.License:
                    action = _ =>
                    {
                        var dialogModel = this.GetDataBagValue<DialogModelFactory>()
                            .CreateLicense(item.Title);
                        this.GetDialogGroup().ShowAsync(dialogModel).FireAndForget();
                        Close();
                    };
                    break;

                case OptionMenuType.IsUseGamePad:
                    label = model.IsUseGamePad.Format(item.Title);
                    action = m =>
                    {
                        // The message only informs the player; the toggle still runs, and
                        // ToggleIsUseGamePad forces the setting to false when no pad is connected,
                        // so the label then shows false.
                        if (!GamePadController.IsConnected)
                        {
                            this.GetDialogGroup().ShowAsync(TermDefinition.OptionMenuDialog.GamePadNotConnected).FireAndForget();
                        }

                        model.ToggleIsUseGamePad();
                        m.Label = model.IsUseGamePad.Format(item.Title);
                    };
                    break;

                case OptionMenuType.PrivacyPolicy:
                    action = _ =>
                    {
                        var privacyPolicy = (OptionMenuPrivacyPolicy)item;
                        // Players in the EEA or with an unknown location get the opt-out dialog;
                        // others go straight to the policy URL. In both cases this dialog closes.
                        if (GdprController.IsRequestLocationInEeaOrUnknown)
                        {
                            var dialogModel = this.GetDataBagValue<DialogModelFactory>().CreateOptOut(privacyPolicy);
                            this.GetDialogGroup().ShowAsync(dialogModel).FireAndForget();
                        }
                        else
                        {
                            UnityApplication.OpenURL(privacyPolicy.Url);
                        }

                        Close();
                    };
                    break;

                default:
                    throw new Exception("想定外のオプションタイプです" + item.Discriminator);
            }

            return new OptionMenuContentModel(label, action, labelType);
        }

        /// <summary>
        /// Fades the BGM out over half a second, then plays the title music and hides the home
        /// screen and this dialog before showing the credits. It yields on the credit dialog, so
        /// the coroutine ends only after the credits close. At that point it restores visibility,
        /// fades out, and replays _currentBgm.
        /// </summary>
        private IEnumerator CreditIterator()
        {
            // BGM を切り替え
            this.FadeOut(AudioCategories.Bgm, TimeSpan.FromSeconds(0.5))
                .Then(_ =>
                {
                    this.Stop(AudioCategories.Bgm);
                    this.Play(Musics.BgmTitle);
                });

            ShowHomeAndOptionDialog(false);
            var dialogModel = this.GetDataBagValue<DialogModelFactory>().CreateCreditTitle(false);
            yield return this.GetDialogGroup().ShowAsync(dialogModel).Then(_ =>
            {
                ShowHomeAndOptionDialog(true);
                this.FadeOut(AudioCategories.Bgm).Then(_1 =>
                {
                    this.Stop(AudioCategories.Bgm);
                    this.Play(_currentBgm);
                });
            });
        }

        /// <summary>
        /// ホーム・オプション画面の表示・非表示
        /// </summary>
        private void ShowHomeAndOptionDialog(bool isEnabled)
        {
            // The ad manager may be absent from the data bag; banner handling is then skipped
            // while the rest still runs.
            var adManager = this.GetDataBagValue<AdManager>();
            if (adManager != null)
            {
                if (isEnabled)
                {
                    adManager.ShowAdBanner();
                }
                else
                {
                    adManager.HideAdBanner();
                }
            }

            // One flag drives the animator, this dialog's foreground alpha, the home page's
            // foreground and background alpha, and the camera view object, so hiding and showing
            // are symmetric.
            Animator.enabled = isEnabled;
            ForegroundCanvasGroup.alpha = isEnabled ? 1 : 0;
            var homePage = MainSceneBase.GroupNavigator.CurrentPage as HomePage;
            homePage.Foreground.alpha = isEnabled ? 1 : 0;
            homePage.Background.alpha = isEnabled ? 1 : 0;
            this.GetDataBagValue<Transform>("SpriteStudioCameraView").gameObject.SetActive(isEnabled);
        }

        /// <summary>
        /// ソーシャルボタンを押下された処理
        /// </summary>
        void OnSocialButtonClick(OptionMenuDialogModel dialogModel, OptionMenuContentModel contentModel, string format)
        {
            // The label is refreshed only after sign-out or sign-in finishes. It is read from the
            // model's IsSignin or from the sign-in result, using the format chosen when the entry
            // was built.
            var socialController = this.GetDataBagValue<SocialController>();
            if (dialogModel.IsSignin)
            {
                    socialController.SignOutAsync().OnSuccess(() => contentModel.Label = dialogModel.IsSignin.Format(format)).FireAndForget();
            }
            else
            {
                OnSignIn(socialController, contentModel, format).FireAndForget();
            }
        }

        private System.Threading.Tasks.Task OnSignIn(SocialController socialController, OptionMenuContentModel contentModel, string format)
        {
            return socialController.SignIn(true).Then(t =>
            {
                // Unity's null comparison is true for a destroyed component, so a dialog closed
                // while sign-in was pending leaves the label alone.
                if (this == null)
                {
                    return;
                }

                // The sign-in task's Result flag formats the label, not the model's IsSignin.
                contentModel.Label = t.Result.Format(format);
            });
        }
    }
}
