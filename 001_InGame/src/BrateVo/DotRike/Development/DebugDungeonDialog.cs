/*
 * Builds an in-game debug dialog in which each tab button refills one shared list view with titled
 * entries. Each entry is a callback that acts on the main system, player or dungeon taken from the
 * bound view model. Binding runs when the dialog starts and again whenever the data context
 * changes. It caches those objects and wires the tab buttons, the close button and the list's
 * click stream. Sub-lists such as the item, ability, trap and enemy pickers replace the list
 * contents and re-point the close button, so it either goes back a level or closes. Numeric
 * settings open a range-editor dialog through coroutines whose value-changed callbacks apply each
 * change at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BrateVo.DotRike.Development
{
    /// <summary>
    /// Ties the dialog to DebugDungeonDialogModel: ViewModel casts DataContext to that type, and
    /// IDataContextType reports the same type.
    /// </summary>
    [DataContextType(typeof(DebugDungeonDialogModel))]
    public class DebugDungeonDialog : DialogBase, IDataContextType, IDialogUser, IComposite
    {
        /// <summary>
        /// Container of the tab buttons. It is hidden when the list reports a click with a false
        /// result, and nothing in this class shows it again.
        /// </summary>
        [SerializeField] private GameObject _tabGroup;
        [SerializeField] private CommonButton _generalButton;
        [SerializeField] private CommonButton _statusButton;
        [SerializeField] private CommonButton _settingButton;
        [SerializeField] private CommonButton _otherButton;
        [SerializeField] private CommonButton _stageButton;
        /// <summary>
        /// The single list that every tab and sub-list clears and refills. Entries are shown in the
        /// order their AddContent calls run.
        /// </summary>
        [SerializeField] private InGame.DebugListView _debugListView;
        [SerializeField] private CommonButton _closeButton;
        /// <summary>
        /// Set from the view model in SetBindingThis. It stays null until a view model is bound,
        /// and every menu callback dereferences it.
        /// </summary>
        private InGame.Player _player;
        private InGame.Dungeon _dungeon;
        /// <summary>
        /// Main game system that most menu actions call into. Like _player, it comes from the view
        /// model's MainSystem.
        /// </summary>
        private InGame.MainSystem _sys;
        /// <summary>
        /// Only the close button's subscription is kept here. The sub-list builders dispose it and
        /// subscribe a new handler, so the close button can switch between closing the dialog and
        /// going back one list.
        /// </summary>
        private IDisposable _disposable;

        Type IDataContextType.DataContextType => typeof(DebugDungeonDialogModel);

        public DebugDungeonDialogModel ViewModel
        {
            get { return (DebugDungeonDialogModel)DataContext; }
        }

        /// <summary>
        /// Caches the system, player and dungeon, then subscribes every button and the list's click
        /// stream. It must run before any sub-list builder, because those builders dispose
        /// _disposable, which is first assigned here.
        /// </summary>
        private void SetBindingThis(DebugDungeonDialogModel value)
        {
            _sys = value.MainSystem;
            _player = _sys.Player;
            _dungeon = value.Dungeon;
            // Each tab handler clears the list and rebuilds it, so switching tabs never mixes
            // entries from two menus.
            _generalButton.Click.Subscribe(_ => ShowMenuGeneral());
            _statusButton.Click.Subscribe(_ => ShowMenuStatus());
            _settingButton.Click.Subscribe(_ => ShowMenuSetting());
            _otherButton.Click.Subscribe(_ => ShowMenuInterruption());
            _stageButton.Click.Subscribe(_ => ShowMenuStage());
            _disposable = _closeButton.Click.Subscribe(_ => Close());

            // The list reports a bool per click. True closes the whole dialog. False keeps it open
            // but hides the tabs, which is the result the sub-list builders return.
            _debugListView.ObserveItemClick.Subscribe(isClose => {
                if (isClose)
                {
                    Close();
                }
                else
                {
                    _tabGroup.SetActive(false);
                }
            });
        }

        /// <summary>
        /// Subscribes so that binding reruns on every data-context change where the cast view model
        /// is non-null. It then binds once right away in case a context is already set before
        /// Start.
        /// </summary>
        private void OnStart()
        {
            DataContextChanged.Subscribe(dc => {
                if (ViewModel == null) return;
                SetBindingThis(ViewModel);
            });
            SourcePropertyChangedEvent.Subscribe(value => {
                var propertyName = value.EventArgs.PropertyName;
            });

            // Covers a data context that was assigned before OnStart subscribed to
            // DataContextChanged, since that change would not be seen by the subscription.
            if (ViewModel != null)
                SetBindingThis(ViewModel);
        }

        /// <summary>
        /// Runs the base start, then binds, then sets the button captions. Last, it fills the list
        /// with the general tab so the dialog never opens empty.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            _generalButton.Label = "チート";
            _statusButton.Label = "状態異常";
            _settingButton.Label = "設定";
            _otherButton.Label = "その他";
            _stageButton.Label = "ステージ";
            _closeButton.Label = "閉じる";
            ShowMenuGeneral();
        }

        /// <summary>
        /// The cheat tab. Clear(true) also resets the scroll position, and each DebugMenu_ call
        /// below appends one entry in this order.
        /// </summary>
        private void ShowMenuGeneral()
        {
            _debugListView.Clear(true);
            DebugMenu_ChangeFloor();
            DebugMenu_CompleteDungeon();
            DebugMenu_MoveNextFloor();
            DebugMenu_EditBonusAbility();
            DebugMenu_AddBaggageItem();
            DebugMenu_PlaceItem();
            DebugMenu_PlaceTrap();
            DebugMenu_PlaceEnemy();
            DebugMenu_EditBaggageItemUnidentified();
            DebugMenu_EditBaggageItemCursed();
            DebugMenu_CaptureEnemy();
            DebugMenu_GiveEquipItemToPlayer();
        }

        /// <summary>
        /// Each stage entry passes its own fixed negative number to Debug_MoveDebugFloor. The floor
        /// changer in ShowChangeFloorIterator passes a positive floor number to the same call.
        /// </summary>
        private void ShowMenuStage()
        {
            _debugListView.Clear(true);
            DebugMenu_SeFloor();
            DebugMenu_KingSlimeFloor();
            DebugMenu_BreadPursuerFloor();
            DebugMenu_NpcFloor();
            DebugMenu_QueenSlimeFloor();
            DebugMenu_GeneralKnightFloor();
            DebugMenu_BossFloor();
            DebugMenu_BossDragonFloor();
            DebugMenu_BomberLandmine();
            DebugMenu_BearThrust();
        }

        /// <summary>
        /// The status tab lists enemy-wide entries first and player entries second. Each Apply
        /// entry reuses one helper with a different StatusType and caption.
        /// </summary>
        private void ShowMenuStatus()
        {
            _debugListView.Clear(true);
            DebugMenu_RemoveStatusAllEnemyAll();
            DebugMenu_ApplyStatusEnemyAll(StatusType.Blindness, "目つぶし");
            DebugMenu_ApplyStatusEnemyAll(StatusType.Confusion, "混乱");
            DebugMenu_ApplyStatusEnemyAll(StatusType.High_Speed, "倍速");
            DebugMenu_ApplyStatusEnemyAll(StatusType.Low_Speed, "鈍足");
            DebugMenu_ApplyStatusEnemyAll(StatusType.Sleep, "睡眠");
            DebugMenu_ApplyStatusEnemyAll(StatusType.SkillSeal, "封印");
            DebugMenu_RemoveStatusAllPlayer();
            DebugMenu_ApplyStatusPlayer(StatusType.Invincible, "無敵");
            DebugMenu_ApplyStatusPlayer(StatusType.Blindness, "目つぶし");
            DebugMenu_ApplyStatusPlayer(StatusType.Confusion, "混乱");
            DebugMenu_ApplyStatusPlayer(StatusType.High_Speed, "倍速");
            DebugMenu_ApplyStatusPlayer(StatusType.Low_Speed, "鈍足");
            DebugMenu_ApplyStatusPlayer(StatusType.Sleep, "睡眠");
            DebugMenu_ApplyStatusPlayer(StatusType.Gentleness, "攻撃アップ");
            DebugMenu_ApplyStatusPlayer(StatusType.Encouragement, "防御アップ");
        }

        /// <summary>
        /// The settings tab. Its entries except the minimap toggle open a range editor whose
        /// value-changed callback writes straight into InGame.DebugConfig.
        /// </summary>
        private void ShowMenuSetting()
        {
            _debugListView.Clear(true);
            DebugMenu_WalkingSpeed();
            DebugMenu_SlowMotion();
            DebugMenu_CameraOffsetY();
            DebugMenu_ViewCols();
            DebugMenu_ToggleMinimap();
        }

        private void ShowMenuInterruption()
        {
            _debugListView.Clear(true);
            DebugMenu_WarningLog();
            DebugMenu_ErrorLog();
            DebugMenu_CopyInterruptionData();
            DebugMenu_PlayDrama();
            DebugMenu_GoBackTitle();
        }

        /// <summary>
        /// Thin wrapper over AddContent. The bool the callback returns is what the click stream
        /// handled in SetBindingThis receives: true for one-shot actions, false for entries that
        /// open a sub-list.
        /// </summary>
        private void AddMenu(string title, Func<bool> clickCallback)
        {
            _debugListView.AddContent(title, clickCallback);
        }

        private void DebugMenu_GiveEquipItemToPlayer()
        {
            // Hands the player every weapon and shield through the system, then posts a
            // confirmation message. It returns true so the dialog closes.
            this.AddMenu("全武器、盾をプレイヤーに付与", () => {
                _sys.Debug_GiveEquipItemToPlayer();
                _sys.Message("全ての武器、盾をプレイヤーに付与しました");
                return true;
            });
        }

        private void DebugMenu_ViewCols()
        {
            this.AddMenu("横の表示マス目数の変更", () => {
                // The coroutine is started and not awaited, so the click handler returns true at
                // once while the range editor opens on its own.
                this.ShowViewColsIterator().StartCoroutine().FireAndForget();
                return true;
            });
        }

        private IEnumerator ShowViewColsIterator()
        {
            // Range 1 to 30 columns, starting from the stored DebugConfig value. Every change
            // immediately resizes the main camera and resyncs the player's camera position and the
            // passage spotlight.
            var range = new RangedValue("値:", InGame.DebugConfig.ViewCols, minValue: 1, maxValue: 30, valueChanged: value => {
                // Eight columns is the zero point. For example, value 10 gives adjustCameraSize 2,
                // which widens the view by two map chips, and value 8 leaves the base size.
                var adjustCameraSize = value - 8;
                // With adjustCameraSize 0 this reduces to half of SpriteStudioCameraSize. Each
                // extra column scales that by (ViewWidth + ActualMapChipSize * n) / ViewWidth.
                var cameraSize = InGame.Config.SpriteStudioCameraSize * 0.5f * (InGame.Config.ViewWidth + InGame.Config.ActualMapChipSize * adjustCameraSize) / InGame.Config.ViewWidth;
                UnityEngine.Camera.main.orthographicSize = cameraSize;
                // The new column count is stored before SyncCameraPosition and the spotlight
                // recalculation run.
                InGame.DebugConfig.ViewCols = value;
                _player.SyncCameraPosition();
                _sys.Debug_RecalcPassageSpotlightScale();
            });
            var dialogModel = new DebugRangeEditorDialogModel("横のマス目数", "範囲:1～30", range);
            // Waits until the range editor closes. Changes were already applied live, so nothing
            // happens after the yield.
            yield return GetDialogGroup().ShowAsync(dialogModel);
        }

        private void DebugMenu_CameraOffsetY()
        {
            this.AddMenu("カメラ位置の変更(縦方向)", () => {
                this.ShowCameraOffsetYIterator().StartCoroutine().FireAndForget();
                return true;
            });
        }

        private IEnumerator ShowCameraOffsetYIterator()
        {
            // Accepts -1000 to 1000. The dialog's note says 0 centres the view. Each change is
            // stored and the camera is resynced to the player straight away.
            var range = new RangedValue("値:", InGame.DebugConfig.CameraOffsetY, minValue: -1000, maxValue: 1000, valueChanged: value => {
                InGame.DebugConfig.CameraOffsetY = value;
                _player.SyncCameraPosition();
            });
            var dialogModel = new DebugRangeEditorDialogModel("カメラ位置の変更", "0 で画面中央", range);
            yield return GetDialogGroup().ShowAsync(dialogModel);
        }

        private void DebugMenu_WalkingSpeed()
        {
            this.AddMenu("歩行スピード設定", () => {
                WalkingSpeedIterator().StartCoroutine().FireAndForget();
                return true;
            });
        }

        private IEnumerator WalkingSpeedIterator()
        {
            // The editor's hint marks the negative end as faster and the positive end as slower.
            // Only DebugConfig is updated, with no immediate resync.
            var range = new RangedValue("値:", InGame.DebugConfig.WalkSpeedCorrection, minValue: -22, maxValue: 22, valueChanged: value => {
                InGame.DebugConfig.WalkSpeedCorrection = value;
            });
            var dialogModel = new DebugRangeEditorDialogModel("歩行スピード設定", "速:-22～22:遅", range);
            yield return GetDialogGroup().ShowAsync(dialogModel);
        }

        private void DebugMenu_SlowMotion()
        {
            this.AddMenu("スローモーション設定", () => {
                this.ShowSlowMotionIterator().StartCoroutine().FireAndForget();
                return true;
            });
        }

        private IEnumerator ShowSlowMotionIterator()
        {
            // The minimum of 1 keeps the time scale above zero, so the game cannot freeze.
            var range = new RangedValue("値:", InGame.DebugConfig.SlowMotion, minValue: 1, maxValue: 100, valueChanged: value => {
                InGame.DebugConfig.SlowMotion = value;
                // Maps the percentage to Unity's time scale: 100 gives 1.0 (normal speed) and 50
                // gives 0.5.
                Time.timeScale = value / 100f;
            });
            var dialogModel = new DebugRangeEditorDialogModel("スローモーション設定", "範囲:1～100", range);
            yield return GetDialogGroup().ShowAsync(dialogModel);
        }

        private void DebugMenu_ToggleMinimap()
        {
            this.AddMenu("ミニマップ表示 ON/OFF", () => {
                // Flips the minimap layer's active flag. The message then reads the flag after the
                // flip, so it reports the new state.
                var layer = InGame.LayerManager.GetLayer("Minimap Layer");
                layer.SetActive(!layer.activeSelf);
                _sys.Message($"ミニマップ表示 {(layer.activeSelf ? "ON" : "OFF")} にしました");
                return true;
            });
        }

        private void DebugMenu_EditBonusAbility()
        {
            this.AddMenu("ランダムプリフィックス編集", () => {
                // Opens the bag list in bonus-ability mode with the scroll reset. The result is
                // false, so the dialog stays open and the tabs hide.
                return SetBaggageItemList(DebugItemType.BonusAbility, true);
            });
        }

        /// <summary>
        /// Selects what SetBaggageItemList shows for each bag item and which handler a click on
        /// that item runs.
        /// </summary>
        private enum DebugItemType
        {
            BonusAbility = 0,
            ToUnidentified,
            ToCursed
        }

        /// <summary>
        /// Lists every item in the player's bag and restores the close button to closing the
        /// dialog. The later toggles call this with resetScrollPosition false, so the list
        /// refreshes in place after each edit.
        /// </summary>
        private bool SetBaggageItemList(DebugItemType type, bool resetScrollPosition)
        {
            _disposable.Dispose();
            _disposable = _closeButton.Click.Subscribe(_ => Close());
            _closeButton.Label = "閉じる";
            _debugListView.Clear(resetScrollPosition);
            foreach (var item in _player.Items)
            {
                var nameText = item.DisplayNameWithColor;
                switch (type)
                {
                    case DebugItemType.BonusAbility:
                        if (item.BonusAbility != null)
                        {
                            // In ability mode the item's current bonus ability is appended on a
                            // second line in the bonus-ability colour. Items without one show only
                            // their name.
                            nameText += "\n" + item.BonusAbility.Ability.Debug_GetAbilityText(true).ToRichText(ColorConstants.BonusAbilityColor);
                        }
                        // Clicking an item opens the ability picker for that item.
                        _debugListView.AddContent(nameText, () => ItemClickCallback(item, true));
                        break;
                    case DebugItemType.ToUnidentified:
                        if (item.IsUnidentified)
                        {
                            // The tags are prefixed each time the list is rebuilt. A toggle then
                            // rebuilds the list, so a tag appears or disappears right after the
                            // click.
                            nameText = "[未鑑定] " + nameText; 
                        }
                        _debugListView.AddContent(nameText, () => ToggleUnidentified(item));
                        break;
                    case DebugItemType.ToCursed:
                        if (item.IsCursed)
                        {
                            nameText = "[呪] " + nameText;
                        }
                        
                        _debugListView.AddContent(nameText, () => ToggleCursed(item));
                        break;
                }

            }
            // Returns false so the caller's click result keeps the dialog open.
            return false;
        }

        /// <summary>
        /// Shows every AbilityType as a choice for one item. The close button is re-pointed to go
        /// back to the bag list in bonus-ability mode, keeping the scroll position.
        /// </summary>
        private bool ItemClickCallback(InGame.DungeonItem item, bool resetScrollPosition)
        {
            _disposable.Dispose();
            _disposable = _closeButton.Click.Subscribe(_ => SetBaggageItemList(DebugItemType.BonusAbility, false));
            _closeButton.Label = "戻る";
            _debugListView.Clear(resetScrollPosition);
            // Without a bonus, an Ability built from zeros stands in. That means the AbilityType
            // with value 0 is the one drawn in brackets as current.
            var baseAbility = item.BonusAbility != null ? item.BonusAbility.Ability : new Ability(0, 0);

            // Each enum name is parsed back to its value, so the list follows the enum's
            // declaration order.
            foreach (var name in Enum.GetNames(typeof(AbilityType)))
            {
                var ability = (AbilityType)Enum.Parse(typeof(AbilityType), name);
                var text = "";
                Ability addingAbility;
                // The current ability is shown in brackets with its value text. Every other type
                // is offered as a fresh Ability with value 0.
                if (ability == baseAbility.Id)
                {
                    addingAbility = baseAbility;
                    text = "[" + addingAbility.Debug_GetAbilityText(true) + "]";
                }
                else
                {
                    addingAbility = new Ability(ability, 0);
                    text = addingAbility.Debug_GetAbilityText(false);
                }

                _debugListView.AddContent(text, () => {
                    // Choosing None removes the bonus ability and redraws the picker at once.
                    if (addingAbility.Id == AbilityType.None)
                    {
                        item.Debug_AddBonusAbility(null);
                        ItemClickCallback(item, false);
                    }
                    else
                    {
                        item.Debug_AddBonusAbility(addingAbility);
                        // Any other choice attaches the ability and then opens the value editor on
                        // item.BonusAbility.Ability. The picker is redrawn only after that
                        // coroutine succeeds, so the list shows the edited value.
                        this.AbilityValueEditIterator(item.BonusAbility.Ability).StartCoroutine().OnSuccess(() => ItemClickCallback(item, false));
                    }
                    return false;
                });
            }
            return false;
        }

        /// <summary>
        /// Range -999 to 999, starting from the ability's current Value. Each change is written
        /// into Value immediately.
        /// </summary>
        private IEnumerator AbilityValueEditIterator(Ability a)
        {
            var range = new RangedValue("補正値:", a.Value, minValue: -999, maxValue: 999, valueChanged: value => {
                a.Value = value;
            });
            var dialogModel = new DebugRangeEditorDialogModel(a.GetAbilityText(false), "範囲:-999～+999", range);
            yield return GetDialogGroup().ShowAsync(dialogModel);
        }

        private void DebugMenu_PlaceItem()
        {
            this.AddMenu("足元にアイテムを配置", () => {
                return SetPlaceItemList(false, true);
            });
        }

        private void DebugMenu_AddBaggageItem()
        {
            this.AddMenu("バッグにアイテムを追加", () => {
                return SetPlaceItemList(true, true);
            });
        }

        /// <summary>
        /// The item-category menu shared by placing at the player's feet and adding to the bag;
        /// toBaggage picks which. The close button closes the dialog from this level.
        /// </summary>
        private bool SetPlaceItemList(bool toBaggage, bool resetScrollPosition)
        {
            _disposable.Dispose();
            _disposable = _closeButton.Click.Subscribe(_ => Close());
            _closeButton.Label = "閉じる";
            _debugListView.Clear(resetScrollPosition);
            // Each caption is paired with the ItemCategoryType whose masters
            // PlaceItemClickCallback will list. Entries appear in this order.
            var keyValues = new[] {
                new { Name = "武器", Category = ItemCategoryType.Weapon },
                new { Name = "盾", Category = ItemCategoryType.Shield },
                new { Name = "矢", Category = ItemCategoryType.Bow },
                new { Name = "パン", Category = ItemCategoryType.Food },
                new { Name = "ポーション", Category = ItemCategoryType.Potion },
                new { Name = "巻物", Category = ItemCategoryType.Scroll },
                new { Name = "杖", Category = ItemCategoryType.Stick },
                new { Name = "ゴールド", Category = ItemCategoryType.Gold },
                new { Name = "アクセ", Category = ItemCategoryType.Accessory },
                new { Name = "クリスタル", Category = ItemCategoryType.Crystal },
                new { Name = "肉", Category = ItemCategoryType.Medicinal },
            };

            foreach (var keyValue in keyValues)
            {
                var name = keyValue.Name;
                var category = keyValue.Category;
                // name and category are copied into locals, so each entry's callback keeps its own
                // category.
                _debugListView.AddContent($"<{name}>", () => PlaceItemClickCallback(category, toBaggage, true));
            }

            // The first item master serves as the host for mimic entries. If there are no item
            // masters, no mimic entries are added.
            var mimicItemMaster = _sys.Masters.Items.FirstOrDefault();
            if (mimicItemMaster != null)
            {
                // One extra entry is added for each enemy master whose SkillId is Briar, listed by
                // the enemy's name.
                foreach (var enemyMaster in _sys.Masters.Enemys.Where(e => e.SkillId == SkillType.Briar))
                {
                    var master = enemyMaster;

                    _debugListView.AddContent(master.Name, () => {
                        // Creates an ordinary item from the first master and sets it as a mimic of
                        // the chosen enemy. It is then dropped on the player's tile, the message
                        // reports success or failure, and a snapshot is saved.
                        var item = InGame.DungeonItemFactory.Create(mimicItemMaster, null, _sys.Random, _sys.DungeonItemIdentificationFlags);
                        item.SetMimic(master.Id);
                        var content = InGame.FieldItemFactory.CreateWithDiscovered(item, _player.Loc, _player.IsBlindness, false);
                        var result = _sys.DropItemToFloor(_player.Loc, content);
                        _sys.Message($"{master.Name}を配置{(result ? "しました" : "できませんでした")}");
                        _sys.SaveSnapshot();
                        return true;
                    });
                }
            }
            return false;
        }

        /// <summary>
        /// Lists every item master of category t. The close button is re-pointed to go back to the
        /// category list for the same destination.
        /// </summary>
        private bool PlaceItemClickCallback(ItemCategoryType t, bool toBaggage, bool resetScrollPosition)
        {
            _disposable.Dispose();
            _disposable = _closeButton.Click.Subscribe(_ => SetPlaceItemList(toBaggage, false));
            _closeButton.Label = "戻る";
            _debugListView.Clear(resetScrollPosition);
            // Crystals take their value from the first enemy whose DropCrystal points at that
            // master, using that enemy's ImageId. Crystals without such an enemy, and all other
            // types, go through the ordinary random Create.
            Func<ItemMaster, InGame.DungeonItem> createItem = itemMaster => {
                if (itemMaster.Type == ItemCategoryType.Crystal)
                {
                    var enemyMaster = _sys.Masters.Enemys.FirstOrDefault(e => e.DropCrystal != null && e.DropCrystal.ItemMasterId == itemMaster.Id);
                    if (enemyMaster != null)
                    {
                        return InGame.DungeonItemFactory.CreateWithValue(itemMaster, enemyMaster.ImageId, null, _sys.DungeonItemIdentificationFlags);
                    }
                }

                return InGame.DungeonItemFactory.Create(itemMaster, null, _sys.Random, _sys.DungeonItemIdentificationFlags);
            };

            foreach (var itemMaster in _sys.Masters.Items.Where(x => x.Type == t))
            {
                var master = itemMaster;
                var name = itemMaster.Name;

                // For the bag destination, each name gets the amount the player already holds,
                // e.g. two potions of one master become "name (2)". A zero amount adds nothing.
                if (toBaggage)
                {
                    var iCount = 0;
                    if (master.Type == ItemCategoryType.Gold)
                    {
                        // Gold shows the player's total gold, not a count of gold items.
                        iCount = _player.Gold.Value;
                    }
                    else if (master.Type == ItemCategoryType.Bow)
                    {
                        // Arrows show the Value of the first matching stack in the bag.
                        var bow = _player.Items.FirstOrDefault(x => x.MasterId == master.Id);
                        if (bow != null)
                        {
                            iCount = bow.Value;
                        }
                    }
                    else if (master.Type == ItemCategoryType.Crystal)
                    {
                        // Crystals are counted from the player's separate Crystals collection.
                        // Other types are counted as bag items with the same master id.
                        iCount = _player.Crystals.Count(x => x.MasterId == master.Id);
                    }
                    else
                    {
                        iCount = _player.Items.Count(x => x.MasterId == master.Id);
                    }

                    if (iCount > 0)
                    {
                        name += " (" + iCount + ")";
                    }
                }

                // Each click builds a new item, so repeated clicks place separate items. Both
                // paths save a snapshot after acting.
                _debugListView.AddContent(name, () => {
                    var item = createItem(master);
                    if (toBaggage)
                    {
                        var result = _sys.AddPlayerItem(item);
                        _sys.Message($"{master.Name}をバッグに追加{(result ? "しました" : "できませんでした")}");
                        _sys.SaveSnapshot();
                        // After adding to the bag, the same list is rebuilt without a scroll
                        // reset, so the counts shown in the names update.
                        PlaceItemClickCallback(t, toBaggage, false);
                    }
                    else
                    {
                        // Floor placement drops the item on the player's tile, taking the player's
                        // blindness into account. It does not rebuild the list, since no counts
                        // change.
                        var content = InGame.FieldItemFactory.CreateWithDiscovered(item, _player.Loc, _player.IsBlindness, false);
                        var result = _sys.DropItemToFloor(_player.Loc, content);
                        _sys.Message($"{master.Name}を配置{(result ? "しました" : "できませんでした")}");
                        _sys.SaveSnapshot();
                    }

                    return false;
                });
            }

            return false;
        }

        private void DebugMenu_EditBaggageItemUnidentified()
        {
            this.AddMenu("未鑑定化", () => {
                return SetBaggageItemList(DebugItemType.ToUnidentified, true);
            });
        }

        /// <summary>
        /// Identifies an unidentified item directly, or otherwise marks it unidentified again. It
        /// then rebuilds the bag list in place to refresh the tag.
        /// </summary>
        private bool ToggleUnidentified(InGame.DungeonItem item)
        {
            if (item.IsUnidentified)
            {
                item.IdentifyDirectly();
            }
            else
            {
                InGame.DungeonItemFactory.Debug_SetUnidentified(item);
            }

            SetBaggageItemList(DebugItemType.ToUnidentified, false);
            return false;
        }

        private void DebugMenu_EditBaggageItemCursed()
        {
            this.AddMenu("呪い化", () => {
                return SetBaggageItemList(DebugItemType.ToCursed, true);
            });
        }

        /// <summary>
        /// Removes an existing curse or adds one, then rebuilds the bag list in place so the tag
        /// reflects the new state.
        /// </summary>
        private bool ToggleCursed(InGame.DungeonItem item)
        {
            if (item.IsCursed)
            {
                item.RemoveCurse();
            }
            else
            {
                item.SetCurse();
            }

            SetBaggageItemList(DebugItemType.ToCursed, false);
            return false;
        }

        private void DebugMenu_CaptureEnemy()
        {
            this.AddMenu("捕獲", () => {
                return SetEnemyList(true);
            });
        }

        /// <summary>
        /// Builds the capture list from the enemy entries in the gallery masters and restores the
        /// close button to closing the dialog.
        /// </summary>
        private bool SetEnemyList(bool resetScrollPosition)
        {
            _disposable.Dispose();
            _disposable = _closeButton.Click.Subscribe(_ => Close());
            _closeButton.Label = "閉じる";
            _debugListView.Clear(resetScrollPosition);
            foreach (var gallery in _sys.Masters.Gallerys.OfType<GalleryMasterEnemy>())
            {
                // Only the first enemy master of each gallery entry is used. Bosses are skipped.
                var enemyMaster = gallery.EnemyMaster.First();
                if (enemyMaster.IsBoss) continue;
                var nameText = enemyMaster.Name;
                // Enemies already tamed are tagged, and the tag updates whenever SetCaptured
                // rebuilds this list.
                if (_sys.IsTamedEnemy(enemyMaster.Id))
                {
                    nameText = "[済] " + nameText;
                }
                _debugListView.AddContent(nameText, () => SetCaptured(enemyMaster));
            }
            return false;
        }

        /// <summary>
        /// Raises the enemy's kill count, then tries to set it as tamed, in that order. It then
        /// rebuilds the capture list without a scroll reset.
        /// </summary>
        private bool SetCaptured(EnemyMaster enemyMaster)
        {
            _sys.IncreaseEnemyKilledCount(enemyMaster.Id);
            _sys.TrySetTamed(enemyMaster.Id);
            SetEnemyList(false);

            return false;
        }

        private void DebugMenu_PlaceTrap()
        {
            // Replaces the list with one entry per trap master. The entry returns false so the
            // dialog stays open on the trap list.
            this.AddMenu("足元にワナを配置", () => {
                _debugListView.Clear(true);
                foreach (var trapMaster in _sys.Masters.Traps)
                {
                    var master = trapMaster;

                    _debugListView.AddContent(trapMaster.Name, () => {
                        // A trap is placed only on a tile with neither a trap nor an item.
                        // Otherwise only a refusal message is shown, and either way the dialog
                        // closes.
                        var hasExistsTrap = _sys.FindFieldTrap(_player.Loc) != null;
                        var hasExistsItem = _sys.FindFieldItem(_player.Loc) != null;
                        if (hasExistsTrap || hasExistsItem)
                        {
                            _sys.Message("この場所にはワナを配置できません");
                        }
                        else
                        {
                            var trap = InGame.FieldTrapFactory.Create(master, _player.Loc);
                            _sys.AddFieldTrap(trap);
                            _sys.Message($"{master.Name}を配置しました");
                        }
                        return true;
                    });
                }
                return false;
            });
        }

        private void DebugMenu_PlaceEnemy()
        {
            // Lists enemy masters that are neither bosses nor IsQuad. A click places the chosen
            // enemy on a free neighbouring tile.
            this.AddMenu("隣にモンスター配置(ボス除く)", () => {
                _debugListView.Clear(true);
                foreach (var m in _sys.Masters.Enemys.Where(e => !e.IsBoss && !e.IsQuad))
                {
                    var master = m;

                    _debugListView.AddContent(m.Name, () => {
                        // Tiles are tried in the order Neighbors yields them. The first tile
                        // CanPlaceCharacter accepts gets the enemy facing down. If none is free, a
                        // failure message is shown.
                        foreach (var loc in InGame.LocExtensions.Neighbors(_player.Loc))
                        {
                            if (!_sys.CanPlaceCharacter(loc, true)) continue;

                            _sys.Message($"{master.Name}を配置しました");
                            _sys.PlaceEnemy(master.Id, loc, Dir.Down, true);
                            return true;
                        }

                        _sys.Message("モンスターを配置できませんでした");
                        return true;
                    });
                }
                return false;
            });
        }

        private void DebugMenu_MoveNextFloor()
        {
            this.AddMenu("階段を降りる", () => {
                _sys.Debug_MoveNextFloor();
                return true;
            });
        }

        private void DebugMenu_ApplyStatusEnemyAll(StatusType statusType, string statusName)
        {
            // The duration is fixed at 15 turns for every status, matching the caption.
            this.AddMenu($"全モンスターを[{statusName}]にする(15ターン)", () => {
                _sys.Debug_ApplyStatusEnemyAll(statusType, 15);
                return true;
            });
        }

        private void DebugMenu_RemoveStatusAllEnemyAll()
        {
            this.AddMenu("全モンスターの全ての状態異常を解除", () => {
                _sys.Debug_RemoveStatusAllEnemyAll();
                return true;
            });
        }

        private void DebugMenu_ApplyStatusPlayer(StatusType statusType, string statusName)
        {
            // Same as the enemy version but for the player alone, again for a fixed 15 turns.
            this.AddMenu($"プレイヤーを[{statusName}]にする(15ターン)", () => {
                _sys.Debug_ApplyStatusPlayer(statusType, 15);
                return true;
            });
        }

        private void DebugMenu_RemoveStatusAllPlayer()
        {
            this.AddMenu("プレイヤーの全ての状態異常を解除", () => {
                _sys.Debug_RemoveStatusAllPlayer();
                return true;
            });
        }

        private void DebugMenu_PlayDrama()
        {
            AddMenu("ドラマ再生(仮)", () => {
                // Always plays the game-over drama with the number 1 and no cancellation.
                _sys.PlayDrama(DramaCategory.Gameover, 1, System.Threading.CancellationToken.None);
                return true;
            });
        }

        private void DebugMenu_BossFloor()
        {
            AddMenu("魔王戦(仮)", () => {
                _sys.Debug_MoveDebugFloor(-1);
                return true;
            });
        }

        private void DebugMenu_BossDragonFloor()
        {
            AddMenu("魔王竜戦(仮)", () => {
                _sys.Debug_MoveDebugFloor(-2);
                return true;
            });
        }

        private void DebugMenu_NpcFloor()
        {
            AddMenu("NPC の確認", () => {
                _sys.Debug_MoveDebugFloor(-3);
                return true;
            });
        }

        private void DebugMenu_QueenSlimeFloor()
        {
            AddMenu("女王スライム戦(仮)", () => {
                _sys.Debug_MoveDebugFloor(-8);
                return true;
            });
        }

        private void DebugMenu_GeneralKnightFloor()
        {
            AddMenu("ジェネラルナイト戦(仮)", () => {
                _sys.Debug_MoveDebugFloor(-9);
                return true;
            });
        }

        private void DebugMenu_BreadPursuerFloor()
        {
            AddMenu("パン好きモンスターの追跡テスト", () => {
                _sys.Debug_MoveDebugFloor(-11);
                return true;
            });
        }

        private void DebugMenu_KingSlimeFloor()
        {
            AddMenu("キング/マザースラピの動作テスト", () => {
                _sys.Debug_MoveDebugFloor(-12);
                return true;
            });
        }

        private void DebugMenu_SeFloor()
        {
            AddMenu("SE確認フロア", () => {
                _sys.Debug_MoveDebugFloor(-10);
                return true;
            });
        }

        private void DebugMenu_ChangeFloor()
        {
            this.AddMenu("階層、プレイヤーレベル変更", () => {
                this.ShowChangeFloorIterator().StartCoroutine().FireAndForget();
                return true;
            });
        }

        /// <summary>
        /// Edits floor and level together in one range dialog. Both chosen values are applied only
        /// after the dialog closes.
        /// </summary>
        private IEnumerator ShowChangeFloorIterator()
        {
            var newFloor = _sys.FloorNumber;
            var newLevel = _player.LevelValue;

            var minLevel = _player.LevelValue;
            var expTable = _sys.MasterGetter.PlayerExpTable;
            // Floors run from 1 to the dungeon's FloorCount, starting at the current floor. The
            // callback only records the choice.
            var floorRange = new RangedValue("Floor:", newFloor, minValue: 1, maxValue: _dungeon.FloorCount, valueChanged: value => {
                newFloor = value;
            });
            // The minimum is the current level, so the level can only be raised, up to the exp
            // table's PlayerMaxLevel.
            var levelRange = new RangedValue("Level:", newLevel, minValue: minLevel, maxValue: expTable.PlayerMaxLevel, valueChanged: value => {
                newLevel = value;
            });
            var rangedDescription = $"階層:1～{_dungeon.FloorCount}\nプレイヤーレベル:{minLevel}～{expTable.PlayerMaxLevel}";
            var dialogModel = new DebugRangeEditorDialogModel("階層、プレイヤーレベル変更", rangedDescription, floorRange, levelRange);
            yield return GetDialogGroup().ShowAsync(dialogModel);

            // The floor move uses the same debug floor call as the stage menu, with the chosen
            // positive floor number, and is skipped when unchanged.
            if (_sys.FloorNumber != newFloor)
            {
                _sys.Debug_MoveDebugFloor(newFloor);
            }

            if (_player.LevelValue != newLevel)
            {
                var p = _player;
                // Levels are forced one at a time until the target is reached. For example, going
                // from level 3 to 6 takes three ForceLevelUp calls, and the level-up action then
                // plays once for the whole jump.
                while (_player.LevelValue < newLevel)
                {
                    _player.ForceLevelUp(expTable, _sys.Random);
                }
                yield return p.ActionLevelUp();
            }
        }

        private void DebugMenu_CompleteDungeon()
        {
            AddMenu("ダンジョン即クリア", () => {
                _sys.Debug_CompleteDungeon();
                return true;
            });
        }

        private void DebugMenu_GoBackTitle()
        {
            AddMenu("タイトルに戻る", () => {
                _sys.Debug_GoBackTitle();
                return true;
            });
        }

        private void DebugMenu_BomberLandmine()
        {
            AddMenu("地雷を踏んで爆弾兵が誘爆テスト", () => {
                _sys.Debug_MoveDebugFloor(-4);
                return true;
            });
        }

        private void DebugMenu_BearThrust()
        {
            AddMenu("ベア系の吹き飛ばし攻撃テスト", () => {
                _sys.Debug_MoveDebugFloor(-5);
                return true;
            });
        }

        private void DebugMenu_WarningLog()
        {
            AddMenu("警告ログ", () => {
                _sys.Debug_ShowWarningLog();
                return true;
            });
        }

        private void DebugMenu_ErrorLog()
        {
            AddMenu("エラーログ", () => {
                _sys.Debug_ShowErrorLog();
                return true;
            });
        }

        private void DebugMenu_CopyInterruptionData()
        {
            AddMenu("中断データをクリップボードにコピー", () => {
                // The view model serialises the dungeon interruption data to JSON. The clipboard
                // controller fetched from the system's data bag then copies it, and the dialog
                // closes.
                var json = ViewModel.CreateDebugDungeonInterruptionDataJson();
                _sys.GetDataBagValue<ClipboardController>().CopyToClipboard(json);
                return true;
            });
        }
    }
}
