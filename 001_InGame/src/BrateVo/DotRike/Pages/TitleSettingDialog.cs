/*
 * Shows a title-screen settings dialog that returns a bool. It shows one of two menus in a list
 * view, chosen by the model's IsCloudMenu flag: an option menu (volume and language) or a cloud
 * menu (back up and restore save data). Each list item carries its own SelectedAction, which runs
 * on a list click or through the gamepad scroll callback. The cloud actions run as coroutines that
 * check preconditions, read or write cloud storage behind a loading indicator, ask for
 * confirmation, and report the outcome in further dialogs. Client config is saved on close and on
 * pause or quit. The dialog closes with true only after a successful language change, and gamepad
 * B closes it with false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GeneratedCommon.Data;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.ComponentModel;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using TextAlignment = UnityEngine.TextAlignment;

namespace BrateVo.DotRike.Pages
{
    [DataContextType(typeof(TitleSettingDialogModel))]
    public class TitleSettingDialog : ResultDialogBase<bool>, IDataContextType, IDialogUser, IComposite, IAudioConsumer
    {
        [SerializeField]
        Text _titleText = null;

        [SerializeField]
        ScrollRect _scrollRect = null;

        [SerializeField]
        ListView _contentListView = null;

        [SerializeField]
        CommonButton _closeButton = null;

        Type IDataContextType.DataContextType => typeof(TitleSettingDialogModel);

        public TitleSettingDialogModel ViewModel => (TitleSettingDialogModel)DataContext;

        void SetBindingThis(TitleSettingDialogModel value)
        {
            if (value.IsCloudMenu)
            {
                _titleText.text = TermDefinition.TitleSettingDialog.CloudMenuTitle;
                // ToArray runs the iterator once, so the items and their actions are built once
                // per binding.
                _contentListView.DataContext = CreateCloudMenuContentModels(value).ToArray();
            }
            else
            {
                _titleText.text = TermDefinition.OptionMenuDialog.Title;
                _contentListView.DataContext = CreateOptionContentModels(value).ToArray();
            }

            // Each item's action receives the item itself as its argument.
            DataContextDisposables.Add(_contentListView.ItemClicked.Subscribe(m => m.SelectedAction(m)));

            // Saving on PausedOrQuitted as well as on Closing keeps setting changes even when the
            // app is suspended or quit while the dialog is still open.
            var suspend = this.GetDataBagValue<ISuspend>();
            DataContextDisposables.Add(suspend.PausedOrQuitted.Subscribe(() => value.SaveClientConfig()));
            DataContextDisposables.Add(Closing.Subscribe(() => value.SaveClientConfig()));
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
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                var propertyName = value.EventArgs.PropertyName;
                switch (propertyName)
                {
                    // No property name triggers a rebind; the menu is fixed once SetBindingThis
                    // has run.
                    default:
                        break;
                }
            });

            // This binds a model that was already set before the DataContextChanged subscription.
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();

            this.Play(SoundEffects.SystemOpenDialog);

            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            // This maps gamepad B to the close button, with Close(false) as the action, and
            // registers the mapping with Disposables.
            var gamePad = this.GetDataBagValue<GamePadController>();
            gamePad.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close(false));
            // GamePadScroll reports a selected row index, which is looked up in ItemsSource and
            // cast back to the item model so its action runs exactly as on a click.
            Disposables.Add(new GamePadScroll(gamePad, _scrollRect, index =>
            {
                var item = (OptionMenuContentModel)_contentListView.ItemsSource[index];
                item.SelectedAction(item);
            }));
        }

        IEnumerable<OptionMenuContentModel> CreateOptionContentModels(TitleSettingDialogModel model)
        {
            // 音量調整
            yield return new OptionMenuContentModel(TermDefinition.OptionMenuDialog.VolumeSettings, _ =>
            {
                var dialog = this.GetDataBagValue<DialogModelFactory>().CreateSoundSetting();
                // The sound dialog is shown without awaiting it, so this dialog stays open beneath
                // it.
                DialogExtensions.GetDialogGroup(this).ShowAsync(dialog).FireAndForget();
            });

            // 言語設定
            var localizationManager = this.GetDataBagValue<LocalizationManager>();
            // The label is formatted once when the list is built with the current language's
            // display name.
            yield return new OptionMenuContentModel(GetLanguageLabel(localizationManager), _ =>
            {
                // Only a true result from language selection closes this dialog with true; false
                // leaves it open.
                Startup.StartupTitlePage.SelectLanguageAsync(this, NavigationToken)
                    .OnSuccess(r =>
                    {
                        if (r)
                        {
                            Close(true);
                        }
                    })
                    .FireAndForget();
            });
        }

        IEnumerable<OptionMenuContentModel> CreateCloudMenuContentModels(TitleSettingDialogModel model)
        {
            // セーブデータバックアップ
            yield return new OptionMenuContentModel(TermDefinition.TitleSettingDialog.SaveToCloud, _ =>
            {
                // The coroutine is started and not awaited, so the click handler returns at once
                // while the save proceeds.
                TaskHelper.StartCoroutine(SaveToCloudIterator(model)).FireAndForget();
            });

            // クラウドセーブデータ復元
            yield return new OptionMenuContentModel(TermDefinition.TitleSettingDialog.RestoreFromCloud, _ =>
            {
                TaskHelper.StartCoroutine(RestoreFromCloudIterator(model)).FireAndForget();
            });
        }

        IEnumerator SaveToCloudIterator(TitleSettingDialogModel model)
        {
            // A save is refused while a dungeon run is suspended or before the tutorial is
            // cleared; each case shows its own message and ends the coroutine.
            if (model.IsDungeonSuspended)
            {
                yield return this.GetDialogGroup().ShowAsync(TermDefinition.TitleSettingDialog.SaveToCloudIsDungeonSuspendedError);
                yield break;
            }
            if (!model.IsTutorialCleared)
            {
                yield return this.GetDialogGroup().ShowAsync(TermDefinition.TitleSettingDialog.SaveToCloudIsTutorialNotClearedError);
                yield break;
            }
            var cloud = this.GetDataBagValue<CloudStorage>();

            // Existing cloud data is read first only to fill the overwrite confirmation. The task
            // starts here, and LoadingOn just waits on it behind the indicator.
            var readTask = cloud.Read();
            yield return this.GetDataBagValue<ILoading>().LoadingOn(ct => readTask, NavigationToken);
            var readResult = readTask.Result;
            Backup readData = null;
            // A failed read is not treated as an error when saving: readData stays null, as it
            // also does when Deserialize swallows an exception, and the confirmation then shows no
            // cloud play time.
            if (readResult.Status.IsSuccess)
            {
                readData = model.Deserialize(readResult.Data);
            }

            // 上書き確認
            var playTime = readData != null ? TimeSpan.FromSeconds(readData.SyncResult.TotalDungeonPlayTimeSeconds) : (TimeSpan?)null;
            // The date falls back to the storage's last-modified timestamp when there is no parsed
            // backup or the backup has no SavedDate.
            var lastUpdatedDate = readData?.SavedDate ?? readResult.LastModifiedTimestamp;
            // The first argument is true here and false in the restore path, which selects the
            // save variant of the shared confirmation dialog.
            var vm = this.GetDataBagValue<DialogModelFactory>().CreateCloudSaveAndRestore(true, playTime, lastUpdatedDate, model.TotalDungeonPlayTime);
            var checkDialogTask = this.GetDialogGroup().ShowAsync(vm);
            yield return checkDialogTask;
            // Declining the overwrite confirmation ends the coroutine without writing anything.
            if (!checkDialogTask.Result)
            {
                yield break;
            }

            // The backup is taken from the current local state only after confirmation, then
            // serialized and written.
            var backup = model.GetBackupData();
            var writeData = model.Serialize(backup);
            var writeTask = cloud.Write(writeData);
            yield return this.GetDataBagValue<ILoading>().LoadingOn(ct => writeTask, NavigationToken);
            // A failed write shows the storage's own error message; a success shows the fixed
            // success term.
            if (!writeTask.Result.IsSuccess)
            {
                yield return this.GetDialogGroup().ShowAsync(writeTask.Result.ErrorMessage);
            }
            else
            {
                yield return this.GetDialogGroup().ShowAsync(TermDefinition.TitleSettingDialog.SaveToCloudIsSuccessful);
            }
        }

        IEnumerator RestoreFromCloudIterator(TitleSettingDialogModel model)
        {
            // Restore is blocked only by a suspended dungeon; unlike saving, it does not check
            // whether the tutorial is cleared.
            if (model.IsDungeonSuspended)
            {
                yield return this.GetDialogGroup().ShowAsync(TermDefinition.TitleSettingDialog.RestoreFromCloudIsDungeonSuspendedError);
                yield break;
            }

            var cloud = this.GetDataBagValue<CloudStorage>();

            var readTask = cloud.Read();
            yield return this.GetDataBagValue<ILoading>().LoadingOn(ct => readTask, NavigationToken);
            var readResult = readTask.Result;

            // Unlike saving, a failed read ends the restore with the storage's error message.
            if (!readResult.Status.IsSuccess)
            {
                yield return this.GetDialogGroup().ShowAsync(readResult.Status.ErrorMessage);
                yield break;
            }

            var backup = model.Deserialize(readResult.Data);
            // A null here covers both unreadable data, where Deserialize catches the exception,
            // and the backup model returning null.
            if (backup == null)
            {
                yield return this.GetDialogGroup().ShowAsync(TermDefinition.TitleSettingDialog.CloudDataNotFound);
                yield break;
            }

            // 復元確認
            var playTime = TimeSpan.FromSeconds(backup.SyncResult.TotalDungeonPlayTimeSeconds);
            var lastUpdatedDate = backup.SavedDate != null
                ? backup.SavedDate
                : readResult.LastModifiedTimestamp;
            var vm = this.GetDataBagValue<DialogModelFactory>().CreateCloudSaveAndRestore(false, playTime, lastUpdatedDate, model.TotalDungeonPlayTime);
            var checkDialogTask = this.GetDialogGroup().ShowAsync(vm);
            yield return checkDialogTask;
            if (!checkDialogTask.Result)
            {
                yield break;
            }

            // DungeonPlayTimeが現在のものより古かったら確認を挟む
            if (model.TotalDungeonPlayTime > playTime)
            {
                var confirmTask = this.GetDialogGroup().ShowAsync(
                    TermDefinition.TitleSettingDialog.ConfirmRestoreFromCloud,
                    CommonDialogMode.YesOrNo);
                yield return confirmTask;
                if (!confirmTask.Result)
                {
                    yield break;
                }
            }

            // Local data is replaced only after every confirmation has passed.
            model.ResetFromBackup(backup);
            yield return this.GetDialogGroup().ShowAsync(TermDefinition.TitleSettingDialog.RestoreFromCloudIsSuccessful);
        }

        /// <summary>
        /// Deletes the cloud copy and awaits the task directly, without the loading indicator, then
        /// shows either the storage's error message or a fixed message.
        /// </summary>
        IEnumerator DeleteCloudDataIterator(TitleSettingDialogModel model)
        {
            var cloud = this.GetDataBagValue<CloudStorage>();

            var deleteTask = cloud.Delete();
            yield return deleteTask;
            if (!deleteTask.Result.IsSuccess)
            {
                yield return this.GetDialogGroup().ShowAsync(deleteTask.Result.ErrorMessage);
            }
            else
            {
                yield return this.GetDialogGroup().ShowAsync("削除しました。");
            }
        }

        private static string GetLanguageLabel(LocalizationManager localizationManager)
        {
            // The interpolation wraps a single String.Format call, so the label is the format term
            // with the current language display name substituted in.
            return $"{String.Format(TermDefinition.OptionMenuDialog.ChangeLanguageSettingFormat, localizationManager.CurrentLanguageDisplayName)}";
        }
    }
}
