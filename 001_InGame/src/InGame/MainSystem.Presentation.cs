using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrateVo.DotRike;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Pages;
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
        readonly Dictionary<FieldItemContentModel, GameObject> _fieldItemViews = new Dictionary<FieldItemContentModel, GameObject>();

        // ---- messages ----

        public void Message(string message)
        {
            Msg.Message(message);
        }

        /// <summary>Shows a message and waits until every message has been read out.</summary>
        public IEnumerator MessageWithWait(string message)
        {
            Msg.Message(message);
            while (Msg.HasNextMessage)
            {
                yield return null;
            }
        }

        public IEnumerator MessageFormatWithWait(string format, params object[] args)
        {
            return MessageWithWait(string.Format(format, args));
        }

        /// <summary>A message about an effect on the floor, shown after a short pause.</summary>
        public IEnumerator EffectMessage(string message)
        {
            yield return new WaitForSeconds(0.2f);
            yield return MessageWithWait(message);
        }

        /// <summary>
        /// The alarm trap: the whole floor wakes up, and the screen shakes.
        /// </summary>
        public IEnumerator ShowAlermIterator()
        {
            foreach (var enemy in _enemies)
            {
                enemy.RemoveStatusSleepFamily();
            }
            yield return CAction.QuakeScreen(0.5f);
        }

        // ---- sounds ----

        void PlaySound(IPlayList playList)
        {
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
                PlaySound(isPlayerDamage ? SoundEffects.EnemyCriticalDamage : SoundEffects.EnemyDamage);
            }
        }

        // ---- views ----

        /// <summary>
        /// The run's views that last over all floors: the status bar and the floor transition.
        /// </summary>
        void InitViews()
        {
            _floorTransition?.Dispose();
            _floorTransition = new FloorTransition(gameObject, _sceneTransitionMask, null);
            if (_uiView != null)
            {
                _uiView.Init(_dungeon, Player, IsReplaying, this);
            }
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
            var prefab = Resources.Load<GameObject>("Prefabs/Floor/FieldItemContent");
            var view = prefab != null ? Instantiate(prefab) : new GameObject("FieldItemContent", typeof(FieldItemContent));
            view.transform.SetParent(Global.SpriteStudioView, false);
            view.GetComponent<FieldItemContent>().DataContext = fieldItem;
            _fieldItemViews[fieldItem] = view;
        }

        void DestroyFieldItemView(FieldItemContentModel fieldItem)
        {
            if (_fieldItemViews.TryGetValue(fieldItem, out var view))
            {
                _fieldItemViews.Remove(fieldItem);
                Destroy(view);
            }
        }

        // ---- dialogs ----

        DialogModelFactory DialogModelFactory => this.GetDataBagValue<DialogModelFactory>();

        /// <summary>
        /// The bag: the chosen item is used on the player's next turn.
        /// </summary>
        IEnumerator ItemMenuIterator()
        {
            var model = DialogModelFactory.CreateDungeonItemSelection(Player, false, 0f, CanCaptureEnemyDungeon);
            yield return this.GetDialogGroup().ShowAsync(model);
        }

        /// <summary>
        /// The dungeon menu.
        /// </summary>
        IEnumerator MenuIterator()
        {
            var model = DialogModelFactory.CreateDungeonMenu(IsTutorialDungeon);
            yield return this.GetDialogGroup().ShowAsync(model);
        }

        /// <summary>
        /// The expedition's find, with or without the drama that follows it.
        /// </summary>
        public IEnumerator ShowExpeditionResultDialogIterator(Item item, bool hasDrama)
        {
            var model = DialogModelFactory.CreateExpeditionResult(item, hasDrama ? ResultType.Rare : ResultType.Normal);
            yield return this.GetDialogGroup().ShowAsync(model);
        }

        // ---- helps and dramas ----

        public bool ExistsPlayHelp => _helpQueue.ExistsPlayHelp;

        IEnumerator PlayRequestedHelpsIterator()
        {
            foreach (var help in _helpQueue.TakeHelps())
            {
                yield return PlayHelpIf(help.HelpId);
            }
        }

        public bool NeedsPlayHelp(int helpId)
        {
            return !IsReplaying && _helpManager != null && _helpManager.ExistsHelp(helpId);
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
            yield return WaitTask(_helpManager.PlayHelpAsync(helpId, characterMasterId));
        }

        public IEnumerator PlayOpeningDrama(int dramaId, CancellationToken ct)
        {
            yield return WaitTask(PlayDrama(DramaCategory.General, dramaId, ct));
        }

        public Task PlayDrama(DramaCategory category, int dramaId, CancellationToken ct = default)
        {
            var dramaManager = this.GetDataBagValue<DramaManager>();
            if (dramaManager == null || IsReplaying)
            {
                return Task.CompletedTask;
            }
            return dramaManager.Play(category, dramaId, null, ct);
        }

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
            _mapView?.RecalcPassageSpotlightScale();
        }

        public void Debug_ApplyStatusEnemyAll(StatusType statusType, int turns)
        {
            foreach (var enemy in _enemies)
            {
                enemy.ForceApplyStatus(statusType, turns);
            }
        }

        public void Debug_ApplyStatusPlayer(StatusType statusType, int turns)
        {
            Player.ForceApplyStatus(statusType, turns);
        }

        public void Debug_RemoveStatusAllEnemyAll()
        {
            foreach (var enemy in _enemies)
            {
                enemy.RemoveStatusAll();
            }
        }

        public void Debug_RemoveStatusAllPlayer()
        {
            Player.RemoveStatusAll();
        }

        public void Debug_ShowWarningLog()
        {
            Debug.LogWarning("Debug_ShowWarningLog");
        }

        public void Debug_ShowErrorLog()
        {
            Debug.LogError("Debug_ShowErrorLog");
        }
    }
}
