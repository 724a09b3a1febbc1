/*
 * Turns the run's state into what the player sees and hears, and turns dialog choices back into
 * turn requests. Each dialog flow is a coroutine that shows a dialog as a Task, polls it with
 * WaitTask once per frame, then reads its result. A chosen action is not carried out here: it
 * becomes a PlayerActRecord handed to RequestAct, or a RequestUseItem call, and runs on the
 * player's turn. Ending the run (suspend or the debug shortcuts) only sets _runEnd. Helps, dramas
 * and floor rewards are skipped while replaying. Item views are kept in _fieldItemViews and follow
 * the floor's item list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrateVo.DotRike;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Pages;
using BrateVo.DotRike.Pages.Dungeon;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;
using WelneLio.UI.Controls;
using WelneLio.Audio;

namespace InGame
{
    /// <summary>
    /// What the player sees and hears of the run: messages, sounds, the views of the floor and its objects, the
    /// dialogs, helps and dramas, and the debug menu's shortcuts.
    /// </summary>
    public partial class MainSystem
    {
        /// <summary>
        /// Each floor item model maps to the GameObject made for it, so DestroyFieldItemView can
        /// find and destroy that object when the item leaves the floor.
        /// </summary>
        readonly Dictionary<FieldItemContentModel, GameObject> _fieldItemViews = new Dictionary<FieldItemContentModel, GameObject>();

        // ---- messages ----

        public void Message(string message)
        {
            // Queues the message and returns at once, without waiting for it to be read.
            Msg.Message(message);
        }

        /// <summary>Shows a message and waits until every message has been read out.</summary>
        public IEnumerator MessageWithWait(string message)
        {
            Msg.Message(message);
            // The condition is checked once per frame; when no message is left, the loop ends
            // without waiting a frame.
            while (Msg.HasNextMessage)
            {
                yield return null;
            }
        }

        /// <summary>
        /// This method has no yield, so string.Format runs at the call itself: a bad format throws
        /// here, not when the coroutine runs.
        /// </summary>
        public IEnumerator MessageFormatWithWait(string format, params object[] args)
        {
            return MessageWithWait(string.Format(format, args));
        }

        /// <summary>A message about an effect on the floor, shown after a short pause.</summary>
        public IEnumerator EffectMessage(string message)
        {
            // WaitForSeconds counts scaled game time, so the pause follows Time.timeScale.
            yield return new WaitForSeconds(0.2f);
            yield return MessageWithWait(message);
        }

        /// <summary>
        /// The alarm trap: the whole floor wakes up, and the screen shakes.
        /// </summary>
        public IEnumerator ShowAlermIterator()
        {
            // Every enemy on the floor is woken before the shake starts, so the wake-up does not
            // depend on the quake finishing.
            foreach (var enemy in _enemies)
            {
                enemy.RemoveStatusSleepFamily();
            }
            yield return CAction.QuakeScreen(0.5f);
        }

        // ---- sounds ----

        void PlaySound(IPlayList playList)
        {
            // The extension method is called in static form, with this object as the audio
            // consumer.
            AudioConsumerExtensions.Play(this, playList);
        }

        /// <summary>
        /// The sound of a hit: the player's own pain, or a blow on an enemy, a strong one when the player dealt it.
        /// </summary>
        public void PlaySeDamage(CharacterBase target, bool isPlayerDamage = true)
        {
            if (target is Player)
            {
                PlaySound(SoundEffects.PlayerDamage);
            }
            else
            {
                // With the default isPlayerDamage of true, a hit on an enemy plays the critical
                // sound; callers pass false for damage the player did not deal.
                PlaySound(isPlayerDamage ? SoundEffects.EnemyCriticalDamage : SoundEffects.EnemyDamage);
            }
        }

        // ---- views ----

        /// <summary>
        /// The run's views that last over all floors: the status bar and the floor transition.
        /// </summary>
        void InitViews()
        {
            // An earlier transition is disposed before the new one is made, so a second init does
            // not leave two; on the first call the field is null and nothing is disposed.
            _floorTransition?.Dispose();
            _floorTransition = new FloorTransition(gameObject, _sceneTransitionMask, null);
            if (_uiView != null)
            {
                // The status view is optional; when it is absent, init skips it.
                _uiView.Init(_dungeon, Player, IsReplaying, this);
            }
            // The elapsed time is reset each time the views are set up.
            _elapsedTime.Value = TimeSpan.Zero;
        }

        public void ShowUi()
        {
            SetUiActive(true);
        }

        public void HideUi()
        {
            SetUiActive(false);
        }

        void SetUiActive(bool active)
        {
            // Either object may be missing, and a missing one is skipped, so showing or hiding
            // works with any mix of the two.
            if (_uiView != null)
            {
                _uiView.gameObject.SetActive(active);
            }
            if (_keyPad != null)
            {
                _keyPad.gameObject.SetActive(active);
            }
        }

        void CreateFieldItemView(FieldItemContentModel fieldItem)
        {
            // The prefab is loaded on every call. When it is missing, a bare object with a
            // FieldItemContent component stands in, so the GetComponent call below always finds
            // one.
            var prefab = Resources.Load<GameObject>("Prefabs/Floor/FieldItemContent");
            var view = prefab != null ? Instantiate(prefab) : new GameObject("FieldItemContent", typeof(FieldItemContent));
            // Passing false keeps the view's local position, scale and rotation instead of its
            // world pose under the new parent.
            view.transform.SetParent(Global.SpriteStudioView, false);
            view.GetComponent<FieldItemContent>().DataContext = fieldItem;
            // AddFieldItem calls this only for a model not yet on the floor, so each model has one
            // view.
            _fieldItemViews[fieldItem] = view;
        }

        void DestroyFieldItemView(FieldItemContentModel fieldItem)
        {
            // A model with no view is ignored. Otherwise the entry is removed before its object is
            // destroyed, so the map never points at a destroyed object.
            if (_fieldItemViews.TryGetValue(fieldItem, out var view))
            {
                _fieldItemViews.Remove(fieldItem);
                Destroy(view);
            }
        }

        // ---- dialogs ----

        DialogModelFactory DialogModelFactory => this.GetDataBagValue<DialogModelFactory>();

        /// <summary>Where the bag was left: its tab and its scroll position.</summary>
        bool _isCrystalTab;
        /// <summary>
        /// Each time the bag opens, the tab and scroll are passed in, and they are replaced by what
        /// the dialog reports when it closes.
        /// </summary>
        float _itemScrollPosition = 1f;

        /// <summary>
        /// The bag: an item chosen from it, or the item underfoot, is handled on the player's next turn.
        /// </summary>
        IEnumerator ItemMenuIterator()
        {
            var model = DialogModelFactory.CreateDungeonItemSelection(Player, _isCrystalTab, _itemScrollPosition, CanCaptureEnemyDungeon);
            var selection = this.GetDialogGroup().ShowAsync<DungeonItemSelectionDialogResult>(model);
            // Once WaitTask ends, the task has completed, so reading Result does not block; a
            // faulted task throws from Result instead.
            yield return WaitTask(selection);
            var result = selection.Result;
            // The tab and scroll are stored before the switch, so they are kept however the dialog
            // closed, including on cancel.
            _isCrystalTab = result.SelectedCrystalTab;
            _itemScrollPosition = result.ScrollPosition;
            // Any other result type, such as closing the bag, leaves this flow with nothing
            // requested.
            switch (result.Type)
            {
                case DungeonItemSelectionDialogResult.ResultType.SelectItem:
                    yield return OwnItemOperationIterator(result.SelectedItem);
                    break;
                case DungeonItemSelectionDialogResult.ResultType.ShowFoot:
                    yield return FootMenuIterator();
                    break;
                case DungeonItemSelectionDialogResult.ResultType.DungeonShop:
                    yield return DungeonShopIterator();
                    break;
            }
        }

        /// <summary>
        /// The special meat shop: the item picked there is paid for in medals after the medal confirmation and goes
        /// into the bag (the bag let the player in only with room in it); the run is saved with it.
        /// </summary>
        IEnumerator DungeonShopIterator()
        {
            var shop = this.GetDialogGroup().ShowAsync<RewardItem>(DialogModelFactory.CreateDungeonShop());
            yield return WaitTask(shop);
            var reward = shop.Result;
            // A null pick means the shop was closed. Otherwise the first shop master whose reward
            // list contains the picked reward supplies the price.
            var master = reward == null ? null : Masters.DungeonShopSettingMaster.DungeonShopMasters.FirstOrDefault(e => e.GetRewardItems().Contains(reward));
            if (master == null)
            {
                // With no matching master, nothing is bought and no medals are asked for.
                yield break;
            }
            yield return WaitTask(BrateVo.DotRike.Pages.Home.PurchaseDialog.BuyMedalAsync(DialogModelFactory.ProductModel,
                (PriceMedal)master.ProductMaster.Price, this.GetDialogGroup(), () =>
                {
                    // The purchased item is created with the reward's value and fully identified.
                    // The snapshot is taken right after adding it, so the saved run holds the
                    // item.
                    AddPlayerItem(DungeonItemFactory.CreateWithValue(reward.ItemMaster, reward.Value, null, ItemIdentificationType.All));
                    SaveSnapshot();
                    return Task.CompletedTask;
                }));
        }

        /// <summary>
        /// What to do with an item of the bag: use (or equip) it, throw it, put it down or swap it with the item
        /// underfoot.
        /// </summary>
        IEnumerator OwnItemOperationIterator(DungeonItem item)
        {
            // true marks an item from the bag (the floor menu passes false). The lambda reads the
            // item underfoot afresh each time the dialog asks for it.
            var model = DialogModelFactory.CreateDungeonItemOperation(Player, item, true, () => FindFieldItem(Player.Loc));
            var operation = this.GetDialogGroup().ShowAsync<DungeonItemOperationResultType>(model);
            yield return WaitTask(operation);
            switch (operation.Result)
            {
                case DungeonItemOperationResultType.Use:
                    yield return UseOwnItemIterator(item);
                    break;
                case DungeonItemOperationResultType.Throw:
                    // The equipped arrows are shot, one at a time.
                    RequestAct(item == Player.EquippedArrow ? new PlayerActRecord(PlayerActType.ShootArrow, Player.Dir, item.Id)
                        : new PlayerActRecord(PlayerActType.ThrowOwnItem2, Player.Dir, item.Id, 0));
                    break;
                case DungeonItemOperationResultType.Put:
                    RequestAct(new PlayerActRecord(PlayerActType.PutOwnItem, Player.Dir, item.Id));
                    break;
                case DungeonItemOperationResultType.Swap:
                    RequestAct(new PlayerActRecord(PlayerActType.SwapFootItem, Player.Dir, item.Id));
                    break;
            }
        }

        /// <summary>
        /// An item that works on another item asks for its target first.
        /// </summary>
        IEnumerator UseOwnItemIterator(DungeonItem item)
        {
            // An item that needs no target is used at once, without a second dialog.
            if (item.SkillExecuteType != SkillExecuteType.TargetSelection)
            {
                RequestUseItem(item);
                yield break;
            }
            var mode = ToOperationMode(item.SkillId);
            // The item itself is never its own target, and identifying offers only unidentified
            // items. Example: a bag of the identify item plus three others, one of them
            // unidentified, offers one candidate.
            var candidates = Player.Items.Where(e => e != item && (mode != DungeonItemOperationMode.IdentifyItem || e.IsUnidentified)).ToArray();
            var choice = this.GetDialogGroup().ShowAsync<DungeonItem>(DialogModelFactory.CreateDungeonTargetItemSelection(mode, candidates));
            yield return WaitTask(choice);
            var target = choice.Result;
            // A null choice means the target dialog was cancelled; no act is requested.
            if (target == null)
            {
                yield break;
            }
            // Identifying has its own act type; every other mode, Normal included, becomes
            // ApplyOwnItemByOwnItem.
            var type = mode == DungeonItemOperationMode.IdentifyItem ? PlayerActType.IdentifyOwnItemByOwnItem : PlayerActType.ApplyOwnItemByOwnItem;
            RequestAct(new PlayerActRecord(type, Player.Dir, item.Id, target.Id));
        }

        /// <summary>
        /// Maps a target-selecting skill to the mode the target dialog uses; any skill not listed
        /// gets Normal.
        /// </summary>
        static DungeonItemOperationMode ToOperationMode(SkillType skillType)
        {
            switch (skillType)
            {
                case SkillType.IdentifyItem:
                    return DungeonItemOperationMode.IdentifyItem;
                case SkillType.RemoveCurse:
                    return DungeonItemOperationMode.RemoveCurse;
                case SkillType.RepairEquipment:
                    return DungeonItemOperationMode.RepairEquipment;
                case SkillType.CrystalRedrawBonusAbility:
                    return DungeonItemOperationMode.RedrawBonusAbility;
                case SkillType.CrystalIncreaseUsageCountForWand:
                    return DungeonItemOperationMode.IncreaseUsageCountForWand;
                default:
                    return DungeonItemOperationMode.Normal;
            }
        }

        /// <summary>
        /// Underfoot: the item there is used, thrown or picked up; a trap found there can be stepped on.
        /// </summary>
        IEnumerator FootMenuIterator()
        {
            var fieldItem = FindFieldItem(Player.Loc);
            // An item underfoot takes precedence: when there is one, the trap on the same cell
            // gets no menu.
            if (fieldItem != null)
            {
                var model = DialogModelFactory.CreateDungeonItemOperation(Player, fieldItem.Item, false, () => FindFieldItem(Player.Loc));
                var operation = this.GetDialogGroup().ShowAsync<DungeonItemOperationResultType>(model);
                yield return WaitTask(operation);
                switch (operation.Result)
                {
                    case DungeonItemOperationResultType.Use:
                        RequestAct(new PlayerActRecord(PlayerActType.UseFootItem, Player.Dir));
                        break;
                    case DungeonItemOperationResultType.Throw:
                        RequestAct(new PlayerActRecord(PlayerActType.ThrowFootItem2, Player.Dir, 0));
                        break;
                    case DungeonItemOperationResultType.Take:
                        RequestAct(new PlayerActRecord(PlayerActType.TakeFootItem, Player.Dir));
                        break;
                }
                yield break;
            }

            var trap = FindFieldTrap(Player.Loc);
            // A trap not yet discovered gives no menu, so the player cannot learn of it here.
            if (trap != null && trap.IsDiscovered)
            {
                var choice = this.GetDialogGroup().ShowAsync<TrapActionType>(DialogModelFactory.CreateDungeonTrapOperation(trap.Trap));
                yield return WaitTask(choice);
                // Only Fire requests an act; any other choice closes the menu with nothing done.
                if (choice.Result == TrapActionType.Fire)
                {
                    RequestAct(new PlayerActRecord(PlayerActType.FireTrapViaFootCommand, Player.Dir));
                }
            }
        }

        /// <summary>
        /// The dungeon menu: the bag, underfoot, the character's status, the messages so far, the settings, or
        /// leaving the run to continue it later.
        /// </summary>
        IEnumerator MenuIterator()
        {
            var group = this.GetDialogGroup();
            var menu = group.ShowAsync<DungeonMenuDialogResult>(DialogModelFactory.CreateDungeonMenu(IsTutorialDungeon));
            yield return WaitTask(menu);
            switch (menu.Result)
            {
                case DungeonMenuDialogResult.Item:
                    yield return ItemMenuIterator();
                    break;
                case DungeonMenuDialogResult.Foot:
                    yield return FootMenuIterator();
                    break;
                case DungeonMenuDialogResult.CharacterStatus:
                {
                    var table = MasterGetter.PlayerExpTable;
                    // nextExp is the total needed for the next level minus the current experience,
                    // or 0 at the top level. Example: at level 5, with level 6 needing 300 and 260
                    // earned, it is 40.
                    var nextExp = Player.LevelValue < table.PlayerMaxLevel ? table.GetExpRequipedToLevel(Player.LevelValue + 1) - Player.Exp : 0;
                    yield return WaitTask(group.ShowAsync(DialogModelFactory.CreateDungeonCharacterStatus(Player, _dungeon.DungeonTurnCount, nextExp, _playTimer,
                        this.GetDataBagValue<DramaManager>().GetActorPortraitPath(_dungeon.CharacterMaster.Actor))));
                    break;
                }
                case DungeonMenuDialogResult.MessageHistory:
                    yield return WaitTask(group.ShowAsync(DialogModelFactory.CreateDungeonMessageHistory(Msg.Messages)));
                    break;
                case DungeonMenuDialogResult.Setting:
                    yield return WaitTask(group.ShowAsync(DialogModelFactory.CreateDungeonSetting()));
                    break;
                case DungeonMenuDialogResult.Suspend:
                    // The snapshot is written before _runEnd is set, so the saved run is the state
                    // the player left.
                    SaveSnapshot();
                    _runEnd = RunEnd.QuitToTitle;
                    break;
            }
        }

        /// <summary>
        /// The expedition's find, with or without the drama that follows it.
        /// </summary>
        public IEnumerator ShowExpeditionResultDialogIterator(Item item, bool hasDrama)
        {
            // hasDrama selects the Rare result type; without it, the result is Normal.
            var model = DialogModelFactory.CreateExpeditionResult(item, hasDrama ? ResultType.Rare : ResultType.Normal);
            yield return this.GetDialogGroup().ShowAsync(model);
        }

        // ---- helps and dramas ----

        public bool ExistsPlayHelp => _helpQueue.ExistsPlayHelp;

        IEnumerator PlayRequestedHelpsIterator()
        {
            // Each queued help goes through PlayHelpIf, so a help already seen, or any help during
            // a replay, is skipped.
            foreach (var help in _helpQueue.TakeHelps())
            {
                yield return PlayHelpIf(help.HelpId);
            }
        }

        public bool NeedsPlayHelp(int helpId)
        {
            // All three must hold: not replaying, a help master for the id, and the help still to
            // be shown.
            return !IsReplaying && Masters.GetHelp(helpId) != null && Help.ExistsHelp(helpId);
        }

        /// <summary>
        /// The dungeon's reward for reaching this floor, given once.
        /// </summary>
        IEnumerator DungeonRewardIf()
        {
            // Replays never get a reward; a null gift means there is nothing for this character,
            // dungeon and floor.
            var gift = IsReplaying ? null : _model.GetDungeonReward(_dungeon.CharacterMaster.Id, _dungeon.Id, _dungeon.FloorNumber);
            if (gift == null)
            {
                yield break;
            }
            yield return WaitTask(this.GetDialogGroup().ShowAsync(DialogModelFactory.CreateOneTimeGiftItem(gift)));
            // The reward is marked as opened only after its dialog has closed.
            _model.OpenDungeonReward(gift.Id);
        }

        /// <summary>
        /// Plays a help the player has not seen yet; replays show none.
        /// </summary>
        public IEnumerator PlayHelpIf(int helpId, int? characterMasterId = null)
        {
            if (!NeedsPlayHelp(helpId))
            {
                yield break;
            }
            // characterMasterId, null by default, is passed on unchanged.
            yield return WaitTask(Help.PlayHelpAsync(helpId, characterMasterId));
        }

        public IEnumerator PlayOpeningDrama(int dramaId, CancellationToken ct)
        {
            yield return WaitTask(PlayDrama(DramaCategory.General, dramaId, ct));
        }

        public Task PlayDrama(DramaCategory category, int dramaId, CancellationToken ct = default)
        {
            var dramaManager = this.GetDataBagValue<DramaManager>();
            // With no drama manager, or while replaying, an already completed task is returned, so
            // callers waiting on it go on at once.
            if (dramaManager == null || IsReplaying)
            {
                return Task.CompletedTask;
            }
            return dramaManager.Play(category, dramaId, null, ct);
        }

        /// <summary>
        /// Polls once per frame until the task has completed, whether it succeeded, faulted or was
        /// cancelled; it never throws, so callers must read Result themselves.
        /// </summary>
        static IEnumerator WaitTask(Task task)
        {
            while (!task.IsCompleted)
            {
                yield return null;
            }
        }

        // ---- debug menu ----

        public void Debug_MoveDebugFloor(int floorNumber)
        {
            // The stored floor number is set one below the number asked for, and the run then ends
            // as NextFloor.
            _dungeon.SetFloorNumber(floorNumber - 1);
            _runEnd = RunEnd.NextFloor;
        }

        public void Debug_MoveNextFloor()
        {
            _runEnd = RunEnd.NextFloor;
        }

        public void Debug_CompleteDungeon()
        {
            _runEnd = RunEnd.Cleared;
        }

        public void Debug_GoBackTitle()
        {
            _runEnd = RunEnd.QuitToTitle;
        }

        /// <summary>Gives the player one of each weapon, shield and accessory of the masters.</summary>
        public void Debug_GiveEquipItemToPlayer()
        {
            // Only the first master of each category is used, and a category with no master is
            // skipped. The result is at most three items, and AddPlayerItem adds none of them once
            // the bag is full.
            foreach (var category in new[] { ItemCategoryType.Weapon, ItemCategoryType.Shield, ItemCategoryType.Accessory })
            {
                var master = Masters.Items.FirstOrDefault(e => e.Type == category);
                if (master != null)
                {
                    AddPlayerItem(_dungeon.CreateItem(master, Random, ItemIdentificationType.All));
                }
            }
        }

        public void Debug_RecalcPassageSpotlightScale()
        {
            // Does nothing when there is no map view.
            _mapView?.RecalcPassageSpotlightScale();
        }

        public void Debug_ApplyStatusEnemyAll(StatusType statusType, int turns)
        {
            foreach (var enemy in _enemies)
            {
                // The status is forced on every enemy of the floor for the given number of turns.
                enemy.ForceApplyStatus(statusType, turns);
            }
        }

        public void Debug_ApplyStatusPlayer(StatusType statusType, int turns)
        {
            // The same forced status, applied to the player alone.
            Player.ForceApplyStatus(statusType, turns);
        }

        public void Debug_RemoveStatusAllEnemyAll()
        {
            foreach (var enemy in _enemies)
            {
                // Every status is removed from each enemy on the floor.
                enemy.RemoveStatusAll();
            }
        }

        public void Debug_RemoveStatusAllPlayer()
        {
            Player.RemoveStatusAll();
        }

        public void Debug_ShowWarningLog()
        {
            // Writes a fixed text to the warning log.
            Debug.LogWarning("Debug_ShowWarningLog");
        }

        public void Debug_ShowErrorLog()
        {
            // Writes a fixed text to the error log.
            Debug.LogError("Debug_ShowErrorLog");
        }
    }
}
