/*
 * Plays one dungeon session on the page and reports where navigation should go next. When a
 * DungeonPageModel arrives as data context, a coroutine picks a flow by the model's mode: a normal
 * run (fresh, continued from interruption data, or resumed from a stored result), a replay, a
 * replay from json data, an expedition, or the opening. A normal run that was not interrupted then
 * goes through end processing: salvage and save dialogs, the result screen with optional replays,
 * the time attack reward and the achievement animation. Every handled mode ends by pushing one
 * HomeGroupModelParameter into _return, which DungeonNavigator awaits through AwaitReturn.
 */
using JetBrains.Annotations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using InGame;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.Pages.Home;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation.Behaviours;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using WelneLio;
using WelneLio.Audio;
using WelneLio.UI.Controls;
using TaskNavigation.Navigation;

namespace BrateVo.DotRike.Pages.Dungeon
{
    [DataContextType(typeof(DungeonPageModel))]
    public class DungeonPage : PageViewBase<MainScene>,
        IDataContextType,
        IDialogUser,
        IComposite,
        IAudioConsumer,
        IDramaConsumer, INonrecyclablePage
    {
        /// <summary>
        /// Scene system that runs the dungeon, replay, expedition and opening tasks; it is assigned
        /// in the Unity inspector.
        /// </summary>
        [SerializeField] private InGame.MainSystem _mainSystem;


        Type IDataContextType.DataContextType => typeof(DungeonPageModel);

        /// <summary>
        /// Null until a DungeonPageModel is set as data context; the cast throws if some other type
        /// is set.
        /// </summary>
        [CanBeNull]
        public DungeonPageModel ViewModel => (DungeonPageModel)DataContext;

        /// <summary>
        /// Starts the session coroutine without waiting on it, so its only result reaches the
        /// navigator through _return.
        /// </summary>
        private void SetBindingThis(DungeonPageModel value)
        {
            TaskHelper.StartCoroutine(ExecuteIterator(value)).FireAndForget();
        }

        private void OnStart()
        {
            // Every later change to a non-null model starts another session coroutine, and a
            // change to null is ignored.
            DataContextChanged.Subscribe(
                dc =>
                {
                    if (ViewModel == null)
                    {
                        return;
                    }
                    
                    SetBindingThis(ViewModel);
                });

            // Runs the session at once when a model was already set before Start.
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
        }

        private IEnumerator ExecuteIterator(DungeonPageModel model)
        {
            // One manager built from both storages serves every mode below for continuing or
            // replaying.
            var interruptionManager = new InterruptionManager(
                model.DungeonModel.DungeonInterruptionStorage,
                model.DungeonModel.DungeonReplayInterruptionStorage);

            switch (model.Mode)
            {
                case DungeonGroupModel.ExecMode.Dungeon:
                {
                    var dungeonResultManager = new DungeonResultManager(
                        model.DungeonModel.DungeonResultStorage,
                        model.Masters);

                    ReplayManager replayManager = null;
                    // A stored result is resumed rather than played again: the replay comes from
                    // the result with the master's floor replay turns, and the BGM fades out
                    // before the victory sound plays.
                    if (dungeonResultManager.Exists())
                    {
                        dungeonResultManager.Resume();

                        var replayTurns = model.Masters.DungeonSettingMaster.FloorReplayTurns;
                        replayManager = dungeonResultManager.CreateReplayManager(replayTurns);
                        yield return this.FadeOut(AudioCategories.Bgm);
                        this.PlayExclusive(BrateVo.DotRike.ResourceModel.SoundEffects
						.SystemVictory);
                    }
                    else
                    {
                        this.Play(BrateVo.DotRike.ResourceModel.SoundEffects
						.SystemFloorTransition);
                        // Stored interruption data restores the chosen dungeon and character ids
                        // before the run continues, and the replay manager comes from the same
                        // data.
                        if (interruptionManager.Exists())
                        {
                            var interruptionData = interruptionManager.Read();
                            model.SetSelectedIds(interruptionData.DungeonId, interruptionData.PlayerCharacterMasterId);
                            replayManager = interruptionManager.CreateReplayManager();
                            yield return _mainSystem.ContinueDungeonAsync(model, interruptionManager, replayManager, dungeonResultManager, NavigationToken);
                        }
                        else
                        {
                            // With neither a stored result nor interruption data, a fresh run
                            // starts with a new replay manager.
                            replayManager = new ReplayManager();
                            yield return _mainSystem.StartDungeonAsync(model, interruptionManager, replayManager, dungeonResultManager, NavigationToken);
                        }
                    }

                    // An interrupted run goes back to the title without end processing; otherwise
                    // end processing produces the parameter pushed to the navigator.
                    if (dungeonResultManager.IsInterrupted)
                    {
                        _return.OnNext(new HomeGroupModelParameter(NavigationType.Title));
                    }
                    else
                    {
                        // The nested coroutine hands its parameter to the callback, and it is read
                        // here from the task once the task is done.
                        var task = TaskHelper.StartCoroutine<HomeGroupModelParameter>(
                            c => DungeonEndProcessingIterator(
                                c, model, interruptionManager, dungeonResultManager, replayManager));
                        yield return task;
                        _return.OnNext(task.Result);
                    }

                    dungeonResultManager.Delete();
                    break;
                }
                
                case DungeonGroupModel.ExecMode.DungeonReplay:
				{
                    // Replays the model's adventure result through the same replay flow the result
                    // screen uses, then goes home.
                    yield return ExecuteReplayIterator(model.AdventureResult, interruptionManager, model);
					_return.OnNext(new HomeGroupModelParameter(NavigationType.Home));
                    break; 
                }

                // A replay handed over as json has no stored result, so only the play back runs.
                case DungeonGroupModel.ExecMode.DungeonReplayFromJson:
                {
                    var replayTurns = model.Masters.DungeonSettingMaster.FloorReplayTurns;
                    // The arguments match CreateReplayManager below, except that the buffer comes
                    // from the model's replay data and recording stays off.
                    var replayManager = new ReplayManager(replayTurns, ReplayBuffer.From(model.DungeonReplayData), null, null, false, false);
                    yield return _mainSystem.ReplayDungeonAsync(model, interruptionManager, replayManager, NavigationToken);
                    _return.OnNext(new HomeGroupModelParameter(NavigationType.Home));
                    break;
                }

                case DungeonGroupModel.ExecMode.Expedition:
                {
                    // Plays the expedition from the model's expedition result, then goes home.
                    var task = _mainSystem.StartExpeditionAsync(model, model.ExpeditionResult,
                        interruptionManager, NavigationToken);
                    yield return task;
                    _return.OnNext(new HomeGroupModelParameter(NavigationType.Home));
                    break;
                }

                case DungeonGroupModel.ExecMode.Opening:
                {
                    // The opening always ends in the tutorial, which DungeonNavigator turns into a
                    // new dungeon run.
                    yield return ExecuteOpeningIterator(model, interruptionManager);
                    _return.OnNext(new HomeGroupModelParameter(NavigationType.Tutorial));
                    break;
                }
            }

            // メモリー残留対策
            foreach (var items in this.GetDataBagValue<Transform>("SpriteStudioCameraView"))
            {
                // Runs after every mode: each entry under that data bag key is cast to Transform
                // and its game object destroyed.
                Destroy(((Transform)items).gameObject);
            }
        }

        /// <summary>
        /// Turns a finished, non-interrupted run into the parameter for home and hands it to
        /// setResult at the end. The steps run in this order: the salvage decision for losses, the
        /// result build, the replay save and result screens, removal of the stored result, the
        /// adventure result save with the time attack reward, and the achievement animation.
        /// </summary>
        private IEnumerator DungeonEndProcessingIterator(
            Action<HomeGroupModelParameter> setResult,
            DungeonPageModel model,
            InterruptionManager interruptionManager,
            DungeonResultManager dungeonResultManager,
            ReplayManager replayManager)
        {
            var resultType = dungeonResultManager.ResultData.ResultType;
            var dungeoonMaster = model.Masters.GetDungeon(dungeonResultManager.ResultData.DungeonId);
            // Only losses in normal or time attack dungeons offer salvage; other dungeon kinds and
            // other results go straight to the result build.
            if (resultType == DungeonResultType.Lose && (dungeoonMaster.IsNormal || dungeoonMaster.IsTimeAttack))
            {
                // Salvage candidates are equipped weapons and shields plus bag items of the
                // over-curse type; for example, an equipped sword and shield and one over-curse
                // bag item give three candidates.
                var isSiv = model.DungeonModel.IsDungeonSalvation;
                var playerInterruption = dungeonResultManager.ResultData.PlayerInterruptionData;
                // リュック戦利品回収の確認
                var salvageItems = playerInterruption.EquippedItems.Where(x =>
                    x.ItemMaster.Type == ItemCategoryType.Weapon ||
                    x.ItemMaster.Type == ItemCategoryType.Shield).ToArray().Concat(
                    (playerInterruption.Items.Where(e => e.Item.ItemMaster.Type == ItemCategoryType.OverCurseItem)
                        .Select(e => e.Item)).ToList()).ToArray();
                // Without salvation, the player may confirm the movie reward dialog, whose bool
                // becomes isSiv; with salvation, a notice is shown if there are candidates, or a
                // caution if the bag holds only other items.
                if (isSiv == false) // 動画見る
                {
                    if (salvageItems.Any())
                    {
                        var confirmTask = ShowMovieRewardConfirmAsync(salvageItems);
                        yield return confirmTask;
                        isSiv = confirmTask.Result;
                    }
                }
                else if (salvageItems.Any())
                {
                    yield return this.GetDialogGroup().ShowAsync(TermDefinition.DungeonPage.SalvageNotice);
                }
                else if (playerInterruption.Items.Any())
                {
                    yield return this.GetDialogGroup().ShowAsync(TermDefinition.DungeonPage.SalvageCaution);
                }

                // A kept salvation turns the loss into Save both locally and in the stored result,
                // so the result build below sees Save.
                if (isSiv)
                {
                    resultType = DungeonResultType.Save;
                    dungeonResultManager.OverwriteResultType(resultType);
                }
            }

            var result = MainSystem.GetDungeonResult(model.Masters, resultType, dungeonResultManager, dungeoonMaster);
                
            // Normal results outside puzzle dungeons save the replay, show the salvaged items and
            // open the result screen loop; other results skip these steps.
            if (resultType.IsNormalResult() && dungeoonMaster.IsPuzzle == false)
            {
                if (replayManager != null)
                {
                    model.SaveReplayData(result, replayManager);
                }
                yield return ShowDungeonSalvagedItems(result, NavigationToken);
                yield return ExecuteAdventureResultReplayLoop(result, dungeoonMaster, model, interruptionManager);
            }

            dungeonResultManager.Delete();

            // Achievements are read before the adventure result is saved, so the later read can be
            // compared with them.
            var nowAchievement = model.DungeonModel.GetAchievement(dungeoonMaster.Id);
            AdventureResult adventureResult = null;
            var controller = this.GetDataBagValue<SocialController>();
            // The record clear dialog and the time attack reward check run only when saving
            // reports true.
            if (model.SaveAdventureResult(result, controller))
            {
                adventureResult = result.AdventureResult;
                var model1 = this.GetDataBagValue<DialogModelFactory>()
                    .CreateAdventureResultSelection(adventureResult.DungeonMasterId, adventureResult);
                // 記録クリア画面表示
                yield return this.GetDialogGroup().ShowAsync<AdventureResult>(
                    model1);

                if (dungeoonMaster.IsTimeAttack && resultType == DungeonResultType.Win)
                {
                    yield return TimeAttackResultIterator(model, dungeoonMaster, adventureResult, NavigationToken);
                }
            }

            if (!dungeoonMaster.IsTutorial)
            {
                // 達成アニメーション
                var nowAchiementment = model.DungeonModel.GetAchievement(dungeoonMaster.Id);
                // Only keys of the earlier snapshot are compared: {A:1,B:0} against {A:1,B:1}
                // differs at B and plays the animation, while a key present only in the later read
                // is never checked.
                if (nowAchievement.Any(x => x.Value != nowAchiementment.GetValueOrDefault(x.Key)))
                {
                    var model3 = this.GetDataBagValue<DialogModelFactory>()
                        .CreateAchievementAnimation(nowAchievement, nowAchiementment);
                    yield return this.GetDialogGroup().ShowAsync(model3);
                }
            }
            
            Assert.IsTrue(model.DungeonModel.IsTutorialCleared);
            // Home receives the result's adventure result even when saving returned false.
            setResult(new HomeGroupModelParameter(NavigationType.Home, result.AdventureResult));
        }

        private IEnumerator ExecuteOpeningIterator(DungeonPageModel model, InterruptionManager interruptionManager)
        {
            yield return _mainSystem.StartOpeningAsync(model, interruptionManager, NavigationToken);
        }

        /// <summary>
        /// Shows the retrieval dialog for the candidates; its bool answer decides salvation.
        /// </summary>
        private Task<bool> ShowMovieRewardConfirmAsync(Item[] items)
        {
            var itemModel = this.GetDataBagValue<DialogModelFactory>().CreateDungeonItemRetrieval(items);
            return this.GetDialogGroup().ShowAsync<bool>(itemModel);
        }

        /// <summary>
        /// Loads the stored replay file named by the adventure result's prefix, with recording set
        /// by the caller's flag.
        /// </summary>
        private ReplayManager CreateReplayManager(int replayTurns, AdventureResult adventureResult, DungeonModel dungeonModel, bool isEveryplayStartRecording)
        {
            ReplayBuffer replayBuffer = ReplayBuffer.From(dungeonModel.DungeonReplayStorage.Read(adventureResult.ReplayDataFileNamePrefix));
            return new ReplayManager(replayTurns, replayBuffer, null, null, false, isEveryplayStartRecording);
        }

        /// <summary>
        /// Shows the result dialogs and replays on request until the player leaves the detail
        /// dialog with any other choice or the replay file fails validation.
        /// </summary>
        private IEnumerator ExecuteAdventureResultReplayLoop(
            DungeonResult dungeonResult,
            DungeonMaster master,
            DungeonPageModel model,
            InterruptionManager interruptionManager)
        {
            var adventureResult = dungeonResult.AdventureResult;
            var validationResult = ReplayDataFileValidationChecker.Validate(adventureResult, model.DungeonModel);
            // The lap record is shown only for time attack wins and losses, and only before the
            // first replay.
            var needsLapRecord = master.IsTimeAttack &&
                (dungeonResult.ResultType == DungeonResultType.Win || dungeonResult.ResultType == DungeonResultType.Lose);
            // One-time dungeons disable the protect button on the detail dialog.
            var protectButtonEnabled = !master.IsOneTime;
            while (true)
            {
                if (needsLapRecord)
                {
                    var record = this.GetDataBagValue<DialogModelFactory>()
                        .CreateAdventureResultLapRecord(adventureResult);
                    yield return this.GetDialogGroup().ShowAsync(record);
                }

                var detail = this.GetDataBagValue<DialogModelFactory>()
                    .CreateAdventureResultDetail(adventureResult, protectButtonEnabled);
                var task = this.GetDialogGroup().ShowAsync<AdventureResultDetailDialogResult>(detail);
                yield return task;
                // Validation is checked once before the loop, so an invalid file ends the loop
                // even when Replay is chosen.
                if (task.Result != AdventureResultDetailDialogResult.Replay || !validationResult.Ok)
                {
                    break;
                }

                yield return ExecuteReplayIterator(adventureResult, interruptionManager, model);

                needsLapRecord = false;
            }
        }

        /// <summary>
        /// Runs one replay with optional screen recording, then the replay result dialogs, then
        /// sharing or discarding of the recording.
        /// </summary>
        private IEnumerator ExecuteReplayIterator(AdventureResult adventureResult, InterruptionManager interruptionManager, DungeonPageModel model)
        {
            var replayController = this.GetDataBagValue<ReplayController>();

            var isAvailableTask = replayController.IsAvailableAsync();
            yield return isAvailableTask;

            // The overlay question is asked whatever IsAvailableAsync returned; that result only
            // sets the replay manager's recording flag.
            var okCancelTask = this.GetDialogGroup().ShowAsync(TermDefinition.ReplayController.ShowCaptureOverlayConfirmMessage, CommonDialogMode.OkCancel);

            yield return okCancelTask;

            if (okCancelTask.Result)
            {
                var showCaptureOverlayTask = replayController.AndroidShowCaptureOverlayAsync();
                yield return showCaptureOverlayTask;

                var updateRecordStatus = showCaptureOverlayTask.Result;

                // A non-empty status string from the overlay call is shown as a message; an empty
                // one means the await-replay message is shown instead.
                if (!string.IsNullOrEmpty(updateRecordStatus))
                {
                    yield return this.GetDialogGroup().ShowAsync(updateRecordStatus);
                }
                else
                {
                    yield return this.GetDialogGroup().ShowAsync(TermDefinition.ReplayController.AwaitReplayMessage);
                }
            }

            var replayTurns = model.Masters.DungeonSettingMaster.FloorReplayTurns;
            var replayManager = CreateReplayManager(replayTurns, adventureResult, model.DungeonModel, isAvailableTask.Result);

            yield return _mainSystem.ReplayDungeonAsync(model, interruptionManager, replayManager, NavigationToken);

            // Time attack replays show the lap record replay dialog before the detail dialog.
            if (adventureResult.DungeonMaster.IsTimeAttack)
            {
                var record_replay = this.GetDataBagValue<DialogModelFactory>()
                    .CreateAdventureResultLapRecordReplay(adventureResult);
                yield return this.GetDialogGroup().ShowAsync(record_replay);
            }
            var detail_replay = this.GetDataBagValue<DialogModelFactory>()
                .CreateAdventureResultDetailReplay(adventureResult);
            yield return this.GetDialogGroup().ShowAsync<AdventureResultDetailDialogResult>(detail_replay);

            var stopTask = replayController.StopRecordingAsync();
            yield return stopTask;

            var updateVideoStatus = stopTask.Result;

            // A non-empty stop status is shown and skips sharing; otherwise, if a recording
            // exists, OK previews it and cancel discards it, and a failure of either shows an
            // error dialog.
            if (!string.IsNullOrEmpty(updateVideoStatus))
            {
                yield return this.GetDialogGroup().ShowAsync(updateVideoStatus);
            }
            else if (replayController.IsRecordingAvailable)
            {
                var shareConfirmTask = this.GetDialogGroup().ShowAsync(TermDefinition.DungeonPage.ConfirmationEveryplayShare, CommonDialogMode.OkCancel);

                yield return shareConfirmTask;

                if (shareConfirmTask.Result)
                {
                    if (!replayController.Preview())
                    {
                        yield return this.GetDialogGroup().ShowAsync("preview error!!");
                    }
                }
                else if (!replayController.Discard())
                {
                    yield return this.GetDialogGroup().ShowAsync("Discard error!!");
                }
            }
        }

        private Task ShowDungeonSalvagedItems(DungeonResult result, CancellationToken ct)
        {
            // With no baggage items no dialog is shown, and a completed task is returned.
            if (result.BaggageItems.Length == 0)
            {
                return Task.CompletedTask;
            }

            // Any cursed equipped item id flags the dialog, and the predicate marks bag items
            // whose id is among the equipped ids.
            var hasCurseItem = result.CursedEquippedItemIds.Length > 0;

            var model = this.GetDataBagValue<DialogModelFactory>()
                .CreateDungeonSalvagedItem(
                    result.BaggageItems,
                    x => result.EquippedItemIds.Contains(x.Id),
                    hasCurseItem);

            return this.GetDialogGroup().ShowAsync(model, ct);
        }

        /// <summary>
        /// Carries the page's single exit parameter; each handled mode in ExecuteIterator pushes
        /// one value.
        /// </summary>
        private readonly Subject<HomeGroupModelParameter> _return = new Subject<HomeGroupModelParameter>();

        /// <summary>
        /// A Subject keeps no past values, so the navigator has to call this before the page pushes
        /// its result.
        /// </summary>
        internal Task<HomeGroupModelParameter> AwaitReturn(CancellationToken ct)
            => _return.ToFirstTask(ct);

        /// <summary>
        /// Gives the time attack gift unless it is already achieved, the dungeon has no time attack
        /// info, or the run was slower than the target. With a target of 90 seconds, 90 seconds
        /// elapsed still earns the gift and 91 does not.
        /// </summary>
        public IEnumerator TimeAttackResultIterator(DungeonPageModel model, DungeonMaster master, AdventureResult result, CancellationToken ct)
        {
            if (model.DungeonModel.IsAchievedTimeAttack)
            {
                yield break;
            }

            var info = master.TimeAttackInfo;

            if(info == null)
            {
                yield break;
            }

            if(result.ElapsedSeconds > master.TimeAttackInfo.TargetSeconds)
            {
                yield break;
            }

            

            var itemModel = this.GetDataBagValue<DialogModelFactory>().CreateOneTimeGiftItem(info.GiftMaster);
            yield return this.GetDialogGroup().ShowAsync(itemModel, ct);

            // The reward is opened only after the gift dialog closes.
            model.DungeonModel.OpenTimeAttackReward(info.GiftMaster.Id);
        }
    }
}
