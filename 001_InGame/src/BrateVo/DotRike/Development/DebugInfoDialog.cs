/*
 * A debug settings dialog that binds a row of buttons to actions on its model and shows live
 * gamepad input. StartInternal runs OnStart first, which subscribes to data-context and
 * property-change notifications and binds any model already present, then sets every button label
 * and wires the close button. SetBindingThis maps each button's click to one model call, and many
 * of them close the dialog afterwards. Five toggle buttons taken from _settingButtons mirror model
 * booleans through their color. Update rewrites the gamepad status text every frame.
 */
using System;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Pages;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BrateVo.DotRike.Development
{
    /// <summary>
    /// The attribute, the explicit DataContextType property and the ViewModel cast all name
    /// DebugInfoDialogModel, so changing the model type means changing all three together.
    /// </summary>
    [WelneLio.DataContextType(typeof(DebugInfoDialogModel))]
    public class DebugInfoDialog : DialogBase, WelneLio.IDataContextType, BrateVo.DotRike.Dialog.IDialogUser, WelneLio.UI.Controls.IComposite
    {
        [SerializeField]
        private Text _titleText;
        /// <summary>
        /// Needs at least five entries, because the toggle properties read indexes 0 to 4 and a
        /// shorter list throws when they are accessed.
        /// </summary>
        [SerializeField]
        private System.Collections.Generic.List<CommonButton> _settingButtons;
        /// <summary>
        /// Needs five entries; index 0 to 4 map to -1000, -100, +100, +1000 and +10000 gold in both
        /// SetBindingThis and StartInternal, so the two lists of indexes must stay in step.
        /// </summary>
        [SerializeField]
        private System.Collections.Generic.List<CommonButton> _addGoldButtons;
        /// <summary>
        /// Two entries: index 0 subtracts one ticket and index 1 adds one, matching the labels set
        /// in StartInternal.
        /// </summary>
        [SerializeField]
        private System.Collections.Generic.List<CommonButton> _addTicketButtons;
        /// <summary>
        /// Same layout as the ticket list: index 0 is -1 medal and index 1 is +1.
        /// </summary>
        [SerializeField]
        private System.Collections.Generic.List<CommonButton> _addMedalButtons;
        [SerializeField]
        private CommonButton _deleteSavedataButton;
        [SerializeField]
        private CommonButton _clearExpeditionLogButton;
        [SerializeField]
        private CommonButton _exitButton;
        [SerializeField]
        private CommonButton _resetDramaButton;
        [SerializeField]
        private CommonButton _resetTipsButton;
        [SerializeField]
        private CommonButton _resetOpeningButton;
        [SerializeField]
        private CommonButton _resetEndingButton;
        [SerializeField]
        private CommonButton _resetRankingButton;
        [SerializeField]
        private CommonButton _resetClientConfigButton;
        [SerializeField]
        private CommonButton _resetAllButton;
        [SerializeField]
        private CommonButton _dramaTestButton;
        [SerializeField]
        private CommonButton _tipsTestButton;
        [SerializeField]
        private CommonButton _resetTimeAttackButton;
        [SerializeField]
        private CommonButton _unlockAllEnemyAchievementsButton;
        /// <summary>
        /// Differs from the first unlock button only by passing true to UnlockAllEnemyAchievements.
        /// </summary>
        [SerializeField]
        private CommonButton _unlockAllEnemyAchievementsButton2;        
        [SerializeField]
        private CommonButton _lockAllEnemyAchievementsButton;
        [SerializeField]
        private CommonButton _tameAllEnemiesButton;
        [SerializeField]
        private CommonButton _ReleaseAllEnemiesButton;
        [SerializeField]
        private CommonButton _unlockCharacter2Button;
        [SerializeField]
        private CommonButton _unlockCharacter3Button;
        [SerializeField]
        private CommonButton _unlockCharacter4Button;
        [SerializeField]
        private CommonButton _unlockAllDungeonsButton;
        [SerializeField]
        private CommonButton _unopenedAllGiftsButton;
        [SerializeField]
        private CommonButton _unopenedDungeonRewardsButton;
        [SerializeField]
        private CommonButton _hideAdBannerButton;
        [SerializeField]
        private CommonButton _showAdBannerButton;
        [SerializeField]
        private CommonButton _resetTrophyButton;
        [SerializeField]
        private CommonButton _purchasedBoostItemButton;
        [SerializeField]
        private CommonButton _resetWatchedAdButton;
        /// <summary>
        /// Shows the model's InfoText, copied at binding and refreshed on the InfoText property
        /// change.
        /// </summary>
        [SerializeField]
        private Text _descriptionText;
        /// <summary>
        /// Overwritten every frame by Update with the state of twelve gamepad buttons.
        /// </summary>
        [SerializeField]
        private Text _gamePadText;
        /// <summary>
        /// Wired in StartInternal instead of SetBindingThis, so its click subscription is not added
        /// to DataContextDisposables.
        /// </summary>
        [SerializeField]
        private CommonButton _closeButton;

        Type WelneLio.IDataContextType.DataContextType { get { return typeof(DebugInfoDialogModel); } }
        /// <summary>
        /// Null when there is no data context; the direct cast throws if the data context is some
        /// other type.
        /// </summary>
        public DebugInfoDialogModel ViewModel { get { return (DebugInfoDialogModel)this.DataContext; } }

        /// <summary>
        /// Both colors share alpha 0.862; "on" is yellow-green (0.5, 1, 0) and "off" is light grey
        /// (0.8, 0.8, 0.8).
        /// </summary>
        private static UnityEngine.Color ButtonOnColor = new Color(0.5f, 1.0f, 0.0f, 0.862f);
        private static UnityEngine.Color ButtonOffColor = new Color(0.8f, 0.8f, 0.8f, 0.862f);

        /// <summary>
        /// Hooks every button to the given model and adds each subscription to
        /// DataContextDisposables. The toggle handlers only flip a model flag, and the button color
        /// changes later through the property-change handler in OnStart.
        /// </summary>
        private void SetBindingThis(DebugInfoDialogModel value)
        {
            // Copied once here; later changes arrive through the InfoText case in OnStart.
            _descriptionText.text = value.InfoText;
            DataContextDisposables.Add(ToggleDebugButton.Click.Subscribe(() => value.IsDebug = !value.IsDebug));
            DataContextDisposables.Add(FpsButton.Click.Subscribe(() => value.IsFps = !value.IsFps));
            DataContextDisposables.Add(MemoryButton.Click.Subscribe(() => value.IsMemoryUsage = !value.IsMemoryUsage));
            DataContextDisposables.Add(BuildNumberButton.Click.Subscribe(() => value.IsBuildNumber = !value.IsBuildNumber));
            DataContextDisposables.Add(ShowLogButton.Click.Subscribe(() => value.ShowLog = !value.ShowLog));

            // The deltas match the labels set at the same indexes in StartInternal, so clicking
            // index 0 removes 1000 gold.
            DataContextDisposables.Add(_addGoldButtons[0].Click.Subscribe(() => value.AddGold(-1000)));
            DataContextDisposables.Add(_addGoldButtons[1].Click.Subscribe(() => value.AddGold(-100)));
            DataContextDisposables.Add(_addGoldButtons[2].Click.Subscribe(() => value.AddGold(100)));
            DataContextDisposables.Add(_addGoldButtons[3].Click.Subscribe(() => value.AddGold(1000)));
            DataContextDisposables.Add(_addGoldButtons[4].Click.Subscribe(() => value.AddGold(10000)));
            DataContextDisposables.Add(_addTicketButtons[0].Click.Subscribe(() => value.AddExpeditionTicket(-1)));
            DataContextDisposables.Add(_addTicketButtons[1].Click.Subscribe(() => value.AddExpeditionTicket(1)));
            DataContextDisposables.Add(_addMedalButtons[0].Click.Subscribe(() => value.AddMedal(-1)));
            DataContextDisposables.Add(_addMedalButtons[1].Click.Subscribe(() => value.AddMedal(1)));
            // These resource and reset actions leave the dialog open so they can be clicked
            // repeatedly.
            DataContextDisposables.Add(_deleteSavedataButton.Click.Subscribe(() => value.DeleteSavedata()));
            DataContextDisposables.Add(_clearExpeditionLogButton.Click.Subscribe(() => value.ClearCompleteInstantlyLog()));            
            DataContextDisposables.Add(_resetDramaButton.Click.Subscribe(() => value.ResetReadDramas()));
            DataContextDisposables.Add(_resetTipsButton.Click.Subscribe(() => value.ResetReadTips()));
            DataContextDisposables.Add(_resetRankingButton.Click.Subscribe(() => value.ResetRanking()));
            DataContextDisposables.Add(_resetClientConfigButton.Click.Subscribe(() => value.ResetClientConfig()));
            DataContextDisposables.Add(_resetOpeningButton.Click.Subscribe(() => value.ResetOpening()));
            DataContextDisposables.Add(_resetEndingButton.Click.Subscribe(() => value.ResetEndingUnread()));            
            DataContextDisposables.Add(_resetAllButton.Click.Subscribe(() => value.ResetAll()));
            // The test dialog is shown without being awaited, so Close runs right away and does
            // not wait for the new dialog to finish.
            DataContextDisposables.Add(_dramaTestButton.Click.Subscribe(() => { ShowDramaTestDialog(); Close(); } ));
            DataContextDisposables.Add(_tipsTestButton.Click.Subscribe(() => { ShowTipsTestDialog(); Close(); }));
            // From here through the trophy reset, each action is followed by Close.
            DataContextDisposables.Add(_resetTimeAttackButton.Click.Subscribe(() => { value.ResetTimeAttack(); Close(); } ));
            DataContextDisposables.Add(_unlockAllEnemyAchievementsButton.Click.Subscribe(() => { value.UnlockAllEnemyAchievements(false); Close(); } ));            
            DataContextDisposables.Add(_unlockAllEnemyAchievementsButton2.Click.Subscribe(() => { value.UnlockAllEnemyAchievements(true); Close(); } ));
            DataContextDisposables.Add(_lockAllEnemyAchievementsButton.Click.Subscribe(() => { value.LockAllEnemyAchievements(); Close(); } ));
            DataContextDisposables.Add(_tameAllEnemiesButton.Click.Subscribe(() => { value.TameAllEnemies(); Close(); } ));
            DataContextDisposables.Add(_ReleaseAllEnemiesButton.Click.Subscribe(() => { value.ReleaseAllEnemies(); Close(); } ));
            // UnlockCharacter receives 2, 3 and 4 from the three buttons; no button passes 1.
            DataContextDisposables.Add(_unlockCharacter2Button.Click.Subscribe(() => { value.UnlockCharacter(2); Close(); } ));
            DataContextDisposables.Add(_unlockCharacter3Button.Click.Subscribe(() => { value.UnlockCharacter(3); Close(); } ));
            DataContextDisposables.Add(_unlockCharacter4Button.Click.Subscribe(() => { value.UnlockCharacter(4); Close(); } ));
            DataContextDisposables.Add(_unlockAllDungeonsButton.Click.Subscribe(() => { value.UnlockAllDungeons(); Close(); } ));
            DataContextDisposables.Add(_unopenedAllGiftsButton.Click.Subscribe(() => { value.UnopenedAllGifts(); Close(); } ));
            DataContextDisposables.Add(_unopenedDungeonRewardsButton.Click.Subscribe(() => { value.UnopenedDungeonRewards(); Close(); } ));
            DataContextDisposables.Add(_hideAdBannerButton.Click.Subscribe(() => { value.HideAdBanner(); Close(); } ));
            DataContextDisposables.Add(_showAdBannerButton.Click.Subscribe(() => { value.ShowAdBanner(); Close(); } ));
            DataContextDisposables.Add(_resetTrophyButton.Click.Subscribe(() => { value.ResetTrophy(); Close(); } ));
            // The boost and watched-ad resets do not close the dialog.
            DataContextDisposables.Add(_purchasedBoostItemButton.Click.Subscribe(() => value.NotPurchasedBoostItem() ));
            DataContextDisposables.Add(_resetWatchedAdButton.Click.Subscribe(() => value.ResetWatchedAd()));
            // Loads the scene named OnExitScene in place of the current scenes, skipping any
            // dialog close; the name must match a scene included in the build.
            DataContextDisposables.Add(_exitButton.Click.Subscribe(() => { SceneManager.LoadScene("OnExitScene"); }));
        }

        /// <summary>
        /// The five SetIs methods share one pattern: tint the button's target graphic with the on
        /// or off color.
        /// </summary>
        private void SetIsDebug(bool value)
        {
            ToggleDebugButton.UIButton.targetGraphic.color = value
                ? ButtonOnColor
                : ButtonOffColor;
        }

        private void SetIsFps(bool value)
        {
            FpsButton.UIButton.targetGraphic.color = value
                ? ButtonOnColor
                : ButtonOffColor;
        }

        private void SetIsMemoryUsage(bool value)
        {
            MemoryButton.UIButton.targetGraphic.color = value
                ? ButtonOnColor
                : ButtonOffColor;
        }

        private void SetIsBuildNumber(bool value)
        {
            BuildNumberButton.UIButton.targetGraphic.color = value
                ? ButtonOnColor
                : ButtonOffColor;
        }
        private void SetShowLog(bool value)
        {
            ShowLogButton.UIButton.targetGraphic.color = value
                ? ButtonOnColor
                : ButtonOffColor;
        }

        /// <summary>
        /// Sets up two subscriptions and then binds immediately. This order lets a model assigned
        /// later, or already present, both end up bound with correct toggle colors.
        /// </summary>
        private void OnStart()
        {
            // A change to a null data context returns early, so the button colors keep their last
            // values.
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                    return;
                SetBindingThis(ViewModel);
                SetIsDebug(ViewModel != null && ViewModel.IsDebug);
                SetIsFps(ViewModel != null && ViewModel.IsFps);
                SetIsMemoryUsage(ViewModel != null && ViewModel.IsMemoryUsage);
                SetIsBuildNumber(ViewModel != null && ViewModel.IsBuildNumber);
                SetShowLog(ViewModel != null && ViewModel.ShowLog);
            });

            // Dispatches on the property name string, so each case label must match the model's
            // property name exactly; any other name falls through and does nothing.
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                // The description text is copied during binding and refreshed here when it changes.
                case "InfoText":
                    if (ViewModel != null)
                        _descriptionText.text = ViewModel.InfoText;
                    break;
                case "IsDebug":
                    SetIsDebug(ViewModel != null && ViewModel.IsDebug);
                    break;
                case "IsFps":
                    SetIsFps(ViewModel != null && ViewModel.IsFps);
                    break;
                case "IsMemoryUsage":
                    SetIsMemoryUsage(ViewModel != null && ViewModel.IsMemoryUsage);
                    break;
                case "IsBuildNumber":
                    SetIsBuildNumber(ViewModel != null && ViewModel.IsBuildNumber);
                    break;
                 case "ShowLog":
                    SetShowLog(ViewModel != null && ViewModel.ShowLog);
                    break;
                }
            });

            // Binds a data context that is already present when OnStart runs, without waiting for
            // a change notification.
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetIsDebug(ViewModel != null && ViewModel.IsDebug);
                SetIsFps(ViewModel != null && ViewModel.IsFps);
                SetIsMemoryUsage(ViewModel != null && ViewModel.IsMemoryUsage);
                SetIsBuildNumber(ViewModel != null && ViewModel.IsBuildNumber);
                SetShowLog(ViewModel != null && ViewModel.ShowLog);
            }
        }

        // 本来は外側から作成するべき
        private CommonButton ToggleDebugButton { get => _settingButtons[0]; }
        /// <summary>
        /// The positions in _settingButtons are fixed: 0 debug, 1 FPS, 2 memory, 3 build number, 4
        /// log. Each property is used for both label and click, so the two stay together if the
        /// serialized list is reordered.
        /// </summary>
        private CommonButton FpsButton { get => _settingButtons[1]; }
        private CommonButton MemoryButton { get => _settingButtons[2]; }
        private CommonButton BuildNumberButton { get => _settingButtons[3]; }
        private CommonButton ShowLogButton { get => _settingButtons[4]; }

        /// <summary>
        /// The base start runs first, then bindings, then labels. Labels are plain assignments, so
        /// their order relative to the bindings does not matter.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            _titleText.text = "デバッグ設定";
            ToggleDebugButton.Label = "Debug Button";
            FpsButton.Label = "FPS";
            MemoryButton.Label = "Memory";
            BuildNumberButton.Label = "Build Number";
            ShowLogButton.Label = "Log";
            _addGoldButtons[0].Label = "-1,000G";
            _addGoldButtons[1].Label = "-100G";
            _addGoldButtons[2].Label = "+100G";
            _addGoldButtons[3].Label = "+1,000G";
            _addGoldButtons[4].Label = "+10,000G";
            _addTicketButtons[0].Label = "Ticket -1";
            _addTicketButtons[1].Label = "Ticket +1";
            _addMedalButtons[0].Label = "Medal -1";
            _addMedalButtons[1].Label = "Medal +1";
            _clearExpeditionLogButton.Label = "遠征即完回数クリア";
            _deleteSavedataButton.Label = "セーブデータ削除";
            _resetDramaButton.Label = "ドラマ既読リセット";
            _resetTipsButton.Label = "Tips既読リセット";
            _resetRankingButton.Label = "ランキングリセット";
            _resetClientConfigButton.Label = "ゲーム設定削除";
            _resetOpeningButton.Label = "オープニング再表示";
            _resetEndingButton.Label = "エンディング未読化";
            _resetAllButton.Label = "※全てのデータを削除し\n初期状態に戻す※";
            _dramaTestButton.Label = "ドラマテスト";
            _tipsTestButton.Label = "Tipsテスト";
            _resetTimeAttackButton.Label = "タイムアタック未達成化";
            _unlockAllEnemyAchievementsButton.Label = "図鑑全解放";
            _unlockAllEnemyAchievementsButton2.Label = "図鑑全解放(クリスタル込)";
            _lockAllEnemyAchievementsButton.Label = "図鑑全閉鎖";
            _tameAllEnemiesButton.Label = "全テイム";
            _ReleaseAllEnemiesButton.Label = "全テイム開放";
            _unlockCharacter2Button.Label = "キャラ(ユウト)解放";
            _unlockCharacter3Button.Label = "キャラ(アヤメ)解放";
            _unlockCharacter4Button.Label = "キャラ(ラピス)解放";
            _unlockAllDungeonsButton.Label = "ダンジョン全開放";
            _unopenedAllGiftsButton.Label = "プレゼント未受取化";
            _unopenedDungeonRewardsButton.Label = "ダンジョン階層ボーナス\n未受取化";
            _hideAdBannerButton.Label = "広告バナー消し";
            _showAdBannerButton.Label = "広告バナー表示";
            _resetTrophyButton.Label = "トロフィー未獲得化";
            _purchasedBoostItemButton.Label = "ブースト未購入化";
            _resetWatchedAdButton.Label = "広告視聴回数クリア";
            // The exit button plays no sound, while the close button below plays the system cancel
            // sound.
            _exitButton.Sound = null;
            _exitButton.Label = "強制終了";
            
            _closeButton.Label = "閉じる";
            _closeButton.Sound = SoundEffects.SystemCancel;
            // This subscription is held by nothing in this class, unlike those in SetBindingThis.
            _closeButton.Click.Subscribe(_ => Close());
        }

        /// <summary>
        /// Casts 0 to 11 to ButtonType and appends one rich-text entry per button. For example, a
        /// pressed button 3 yields "BT3:&lt;color=#FF0000&gt;ON&lt;/color&gt; ", and a released one
        /// shows OFF in black.
        /// </summary>
        private void Update()
        {
            var gamePadText = "";
            for (int i = 0; i < 12; i++)
            {
                bool pressed = GamePadController.ButtonPressed((GamePadController.ButtonType)i);
                gamePadText += $"BT{i}:<color=#{(pressed ? "FF0000" : "000000")}>{(pressed ? "ON" : "OFF")}</color> ";
            }
            _gamePadText.text = gamePadText;
        }


        /// <summary>
        /// Gets the dialog factory from the data bag, builds the drama test model and shows it in
        /// this dialog's group without awaiting it. The caller closes this dialog straight after.
        /// </summary>
        private void ShowDramaTestDialog()
        {
            var dialogModel = this.GetDataBagValue<DialogModelFactory>().CreateDebugDramaTest();
            this.GetDialogGroup().ShowAsync(dialogModel).FireAndForget();
        }

        /// <summary>
        /// Same flow as ShowDramaTestDialog, but builds the tips test model.
        /// </summary>
        private void ShowTipsTestDialog()
        {
            var dialogModel = this.GetDataBagValue<DialogModelFactory>().CreateDebugTipsTest();
            this.GetDialogGroup().ShowAsync(dialogModel).FireAndForget();
        }
    }
}
