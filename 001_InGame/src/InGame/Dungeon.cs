/*
 * Holds the state of one dungeon run: dungeon master data, floor number, turn counters, the
 * game-logic random generator, alias generation, event managers and time-attack lap records. A run
 * is created either by the constructor or by FromInterruptionData, which builds a fresh instance
 * and then overwrites the counters, floor and laps from saved data. ToInterruptionData writes
 * those same values back out. The constructor also reinitializes the static DungeonItemFactory, so
 * constructing a Dungeon changes item id state that is shared beyond this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using WelneLio.Randoms;
using BrateVo.DotRike;
using UniRx;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// ダンジョンの進行状態を管理するクラス
    /// </summary>
    public class Dungeon
    {
        /// <summary>
        /// Every id, name, floor count and flag property below reads through this master, so it
        /// must be set before anything else in the constructor.
        /// </summary>
        DungeonMaster _dungeonMaster;

        /// <summary>
        /// ダンジョンID
        /// </summary>
        public int Id => _dungeonMaster.Id;

        /// <summary>
        /// ダンジョン名
        /// </summary>
        public string DungeonName => _dungeonMaster.DungeonName;

        /// <summary>
        /// 最深階数
        /// </summary>
        public int FloorCount => _dungeonMaster.FloorCount;

        /// <summary>
        /// アイテム未識別フラグ
        /// </summary>
        public ItemIdentificationType ItemIdentificationFlags { get; }

        /// <summary>
        /// アイテムの識別フラグを取得する
        /// </summary>
        ItemIdentificationType GetItemIdentificationFlags()
        {
            // Starts with every defined flag set and then clears the types the master lists. The
            // XOR therefore acts as a removal, because each listed flag is guaranteed to be set at
            // that point.
            var identificationFlags = ItemIdentificationType.None;
            foreach (ItemIdentificationType e in Enum.GetValues(typeof(ItemIdentificationType)))
            {
                identificationFlags |= e;
            }

            // 未識別の状態で始まるアイテムの種別
            switch (_dungeonMaster.UnidentifiableItemType)
            {
                case DungeonUnidentifiableItemType.GrassBox:
                    identificationFlags ^= ItemIdentificationType.Wand;
                    break;
                case DungeonUnidentifiableItemType.GrassBoxScrolls:
                    identificationFlags ^= ItemIdentificationType.Potion | ItemIdentificationType.Wand;
                    break;
                case DungeonUnidentifiableItemType.WoodenBox:
                    identificationFlags ^= ItemIdentificationType.Potion |
                                           ItemIdentificationType.Accessory |
                                           ItemIdentificationType.Wand;
                    break;
                case DungeonUnidentifiableItemType.WeaponAndShieldOffering:
                    identificationFlags ^= ItemIdentificationType.Potion |
                                           ItemIdentificationType.Shield |
                                           ItemIdentificationType.Wand |
                                           ItemIdentificationType.Weapon;
                    break;
                case DungeonUnidentifiableItemType.WeaponShieldAccessoryOffering:
                    identificationFlags ^= ItemIdentificationType.Potion |
                                           ItemIdentificationType.Accessory |
                                           ItemIdentificationType.Shield |
                                           ItemIdentificationType.Wand |
                                           ItemIdentificationType.Weapon;
                    break;
                case DungeonUnidentifiableItemType.WeaponShieldAccessoryScrollsOffering:
                    identificationFlags ^= ItemIdentificationType.Magic |
                                           ItemIdentificationType.Potion |
                                           ItemIdentificationType.Accessory |
                                           ItemIdentificationType.Shield |
                                           ItemIdentificationType.Wand |
                                           ItemIdentificationType.Weapon;
                    break;
                case DungeonUnidentifiableItemType.ScrollsOffering:
                    identificationFlags ^= ItemIdentificationType.Accessory |
                                           ItemIdentificationType.Wand;
                    break;
                // 識別済みで始まる
                case DungeonUnidentifiableItemType.None:
                    // None and any unlisted type keep the full set.
                    default:
                    break;
            }

            return identificationFlags;
        }

        /// <summary>
        /// Masterデータから生成する
        /// </summary>
        public Dungeon(
            DungeonMaster dungeonMaster,
            CharacterMaster characterMaster,
            IEnumerable<ItemMaster> itemMasters,
            AliasMaster aliasMaster,
            int initialItemIdCounter,
            int floorGenerationRandomSeed,
            byte[] gameLogicRandomState,
            ActionLimitInfo[] actionLimitInfos,
            GuardianEvent[] guardianEvents,
            bool isStartFromCheckpoint)
        {
            _dungeonMaster = dungeonMaster;
            // Must run after _dungeonMaster is assigned, because the switch reads its
            // UnidentifiableItemType.
            ItemIdentificationFlags = GetItemIdentificationFlags();

            InitialItemIdCounter = initialItemIdCounter;
            CharacterMaster = characterMaster;
            // The generator keeps its default initial state unless saved state bytes are supplied.
            // This lets a resumed run continue the same random sequence.
            Random = new XorshiftRandom();
            if (gameLogicRandomState != null)
            {
                Random.LoadState(gameLogicRandomState, 0);
            }

            // Alias generation uses a separate generator seeded from the floor seed, so aliases
            // depend only on that seed and not on game-logic rolls.
            AliasMaker = new AliasMaker(itemMasters, aliasMaster, new XorshiftRandom((uint)floorGenerationRandomSeed));
            // New runs start on floor 1 with both turn counters at 1. FromInterruptionData
            // overwrites these after construction.
            _floorNumber.Value = 1;
            ResetDungeonTurnCount();
            ResetFloorTurnCount();
            FloorGenerationRandomSeed = floorGenerationRandomSeed;
            // Reinitializes the shared static item factory with the starting counter. A resume
            // calls Initialize again with the saved counter.
            DungeonItemFactory.Initialize(initialItemIdCounter, AliasMaker);
            SquallEventManager = new SquallEventManager(dungeonMaster.FloorCount, actionLimitInfos);
            GuardianEventManager = new GuardianEventManager(guardianEvents);
            IsStartFromCheckpoint = isStartFromCheckpoint;

            if (dungeonMaster.IsTimeAttack)
            {
                // One slot per floor, indexed by floor number − 1. The array exists only for
                // time-attack dungeons, so the lap accessors check IsTimeAttack before touching
                // it.
                LapRecordsSeconds = new int[dungeonMaster.FloorCount];
            }
        }

        public static Dungeon FromInterruptionData(DungeonInterruptionData data, MasterRepository masters)
        {
            // First throws if the saved dungeon or character id has no matching master entry.
            var dungeonMaster = masters.Dungeons.First(e => e.Id == data.DungeonId);
            var characterMaster = masters.Characters.First(e => e.Id == data.PlayerCharacterMasterId);
            var itemMasters = masters.Items;
            var aliasMaster = masters.Aliass.First();
            var actionLimitInfos = masters.DungeonSettingMaster.ActionLimitInfos;
            var guardianEvents = masters.DungeonSettingMaster.GuardianEvents;

            // The object initializer runs after the constructor body, so the saved turn counts
            // replace the constructor's reset to 1.
            var dungeon = new Dungeon(dungeonMaster, characterMaster, itemMasters, aliasMaster,
                data.InitialItemIdCounter, data.FloorGenerationRandomSeed, data.GameLogicRandomState, actionLimitInfos,
                guardianEvents, data.IsStartFromCheckpoint)
            {
                DungeonTurnCount = data.DungeonTurnCount,
                FloorTurnCount = data.FloorTurnCount,
            };

            dungeon.SetFloorNumber(data.FloorNumber);
            if (data.LapRecordsSeconds != null)
            {
                for (var i = 0; i < data.LapRecordsSeconds.Length; i++)
                {
                    // Saved laps are stored per index, so floor number i + 1 restores slot i. For
                    // a dungeon that is not time attack, SetLapRecordSeconds ignores the call.
                    dungeon.SetLapRecordSeconds(i + 1, data.LapRecordsSeconds[i]);
                }
            }
            // Replaces the constructor's starting item counter with the counter at the moment of
            // saving, so newly created items continue the saved sequence.
            DungeonItemFactory.Initialize(data.ItemIdCounter, dungeon.AliasMaker);

            return dungeon;
        }

        public DungeonInterruptionData ToInterruptionData(
            Player player,
            List<Enemy> enemies,
            IEnumerable<FieldItemContentModel> fieldItems,
            List<FieldTrap> fieldTraps,
            List<FieldTips> fieldTips,
            Floor floor,
            ReplayManager replayManager,
            PlayTimer playTimer,
            DungeonAchievementRecorder achievementRecorder,
            EnemyCrystalDropCountdownManager enemyCrystalDropCountdownManager)
        {
            var room = floor.GetEnemyHouseRoom();
            var roomId = room?.Id;

            // Saved at offset 0 into a buffer of exactly StateLength bytes, matching the
            // LoadState(…, 0) call in the constructor.
            var randomState = new byte[Random.StateLength];
            Random.SaveState(randomState,0);
            return new DungeonInterruptionData
            {
                Version = 18,
                DungeonId = _dungeonMaster.Id,
                GameLogicRandomState = randomState,
                FloorGenerationRandomSeed = FloorGenerationRandomSeed,
                DungeonTurnCount = DungeonTurnCount,
                FloorTurnCount = FloorTurnCount,
                FloorNumber = FloorNumber,
                ElapsedTime = (int) playTimer.ElapsedTime.TotalSeconds,
                LapRecordsSeconds = LapRecordsSeconds,
                IsStartFromCheckpoint = IsStartFromCheckpoint,
                EnemyHouseRoomNo = roomId,
                EnemyHouseVisited = room != null && room.IsEntered,
                Minimap = floor.GetMinimapInterruptionData(),
                InitialItemIdCounter = InitialItemIdCounter,
                ItemIdCounter = DungeonItemFactory.GetItemIdCounter(),

                ItemInterruptionDataArray = fieldItems
                    .Select(e => e.ToInterruptionData()).ToArray(),
                TrapInterruptionDataArray = fieldTraps
                    .Select(e => e.ToInterruptionData()).ToArray(),
                TipsInterruptionDataArray = fieldTips
                    .Select(e => e.ToInterruptionData()).ToArray(),
             
                PlayerCharacterMasterId = CharacterMaster.Id,
                PlayerInterruptionData = player.ToInterruptionData(replayManager),
                EnemyInterruptionDataArray = enemies
                    .Select(e => e.ToInterruptionData()).ToArray(),
                
                EnemyAchievements = achievementRecorder.ToEnemyAchievementInterruptionData(),
                ItemAchievements = achievementRecorder.ToItemAchievementInterruptionData(),
                EnemyCrystalDropCountdownCounter = enemyCrystalDropCountdownManager.Counter
            };
        }

        /// <summary>
        /// 指定した階層番号に対応するIDを返す。
        /// </summary>
        public int CalcFloorId(int floorNumber)
        {
            // Floors occupy consecutive ids after the master's FloorId. For example, a FloorId of
            // 300 gives 300 for floor 1 and 304 for floor 5.
            return _dungeonMaster.FloorId + floorNumber - 1;
        }

        /// <summary>
        /// 全階層を合わせたターン数を数える
        /// </summary>
        public void IncreaseTurnCount()
        {
            // Both counters advance together each turn, and only the floor counter is reset when
            // changing floors.
            DungeonTurnCount++;
            FloorTurnCount++;
        }

        public void ResetDungeonTurnCount()
        {
            DungeonTurnCount = 1;
        }

        public void ResetFloorTurnCount()
        {
            FloorTurnCount = 1;
        }

        /// <summary>
        /// Holds the current floor. The field initializer's 0 is replaced by 1 in the constructor
        /// body.
        /// </summary>
        ReactiveProperty<int> _floorNumber = new ReactiveProperty<int>(0);

        /// <summary>
        /// Exposes the UniRx property as a read-only stream, so observers see floor changes made
        /// through SetFloorNumber.
        /// </summary>
        public System.IObservable<int> ObserveFloorNumberChanged =>
            _floorNumber.AsObservable();

        public int FloorNumber => _floorNumber.Value;
        
        /// <summary>
        /// 指定した階床番号でダンジョンを進める
        /// </summary>
        public void SetFloorNumber(int floorNumber)
        {
            _floorNumber.Value = floorNumber;
        }

        /// <summary>
        /// 現在の階層が固定レイアウトかどうかを返す
        /// </summary>
        public bool IsFixedFloor(MasterGetter masterGetter)
        {
            var floorSettingMaster = masterGetter.GetFloorSettingMasterOrDefault(FloorId);
            // Uses the current floor's id, so the answer changes whenever SetFloorNumber is
            // called.
            return floorSettingMaster.FixedFloorId.HasValue;
        }

        /// <summary>
        /// 階層生成用乱数のシード
        /// </summary>
        public int FloorGenerationRandomSeed { get; private set; }

        public SquallEventManager SquallEventManager { get; private set; }
        public GuardianEventManager GuardianEventManager { get; private set; }

        public int FirstFloorId => _dungeonMaster.FloorId;

        /// <summary>
        /// プレイ開始階からプレイしているかどうか
        /// </summary>
        public bool IsStartFromCheckpoint { get; private set; }

        public int FloorId => CalcFloorId(FloorNumber);

        /// <summary>
        /// 一番下の階であるか？
        /// </summary>
        public bool IsBottomFloor => FloorNumber == FloorCount;

        public bool? CanCaptureEnemy => _dungeonMaster.CanCaptureEnemy;

        public bool IsTimeAttack => _dungeonMaster.IsTimeAttack;
        public bool IsTutorial => _dungeonMaster.IsTutorial;
        public bool IsPuzzle => _dungeonMaster.IsPuzzle;
        /// <summary>
        /// ボスラッシュのダンジョンかどうか
        /// </summary>
        public bool IsBossRush => _dungeonMaster.IsBossRush;

        public DungeonItem CreateItem(ItemMaster itemMaster, RandomBase random, ItemIdentificationType itemIdentificationFlags)
        {
            return DungeonItemFactory.Create(itemMaster, _dungeonMaster, FloorNumber, random, itemIdentificationFlags);
        }

        /// <summary>
        /// アイテムの種別ごとの呪いを受ける確率(%)を返す
        /// </summary>
        public int CurseProbability(ItemCategoryType itemCategory)
        {
            // Weapons and shields share one rate, accessories have their own, and every other
            // category is never cursed.
            switch (itemCategory)
            {
                case ItemCategoryType.Weapon:
                case ItemCategoryType.Shield:
                    return _dungeonMaster.WeaponAndShieldCurseProbability;
                case ItemCategoryType.Accessory:
                    return _dungeonMaster.AccessoryCurseProbability;
                default:
                    return 0;
            }
        }

        public int MaxContinueCount => _dungeonMaster.MaxContinueCount;

        /// <summary>
        /// 階層配置時、ダンジョン脱出の巻物を出現対象外とするかどうか
        /// </summary>
        public bool IsExcludeDungeonEscapeItemInFloorPlacement => IsTimeAttack || IsStartFromCheckpoint;

        /// <summary>
        /// 敵ドロップ時、ダンジョン脱出の巻物を除外するかどうか
        /// </summary>
        public bool IsExcludeDungeonEscapeItemInEnemyDrop => IsTimeAttack;

        public int[] LapRecordsSeconds { get; private set; }

        public void SetLapRecordSeconds(int floorNumber, int seconds)
        {
            // Non-time-attack dungeons have no lap array, so the call is silently ignored.
            if (!IsTimeAttack)
                return;

            // floorNumber is 1-based and must be within 1..FloorCount.
            LapRecordsSeconds[floorNumber - 1] = seconds;
        }

        public TimeSpan? GetLapRecordSeconds(int floorNumber)
        {
            if (floorNumber < 1)
                return null;

            if (!IsTimeAttack)
                return null;

            // The stored value is whole seconds. For example, 125 becomes 00:02:05.
            return new TimeSpan(0, 0, LapRecordsSeconds[floorNumber - 1]);
        }

        /// <summary>
        /// ダンジョン入場時のヘルプID
        /// </summary>
        public int? EnteredHelpMasterId => _dungeonMaster.DungeonEnteredHelpId;

        /// <summary>
        /// ダンジョンクリア時のヘルプID
        /// </summary>
        public int? ClearedHelpMasterId => _dungeonMaster.DungeonClearedHelpId;

        public CharacterMaster CharacterMaster { get; private set; }

        /// <summary>
        /// ゲーム開始時点のアイテムIDカウンタ
        /// </summary>
        public int InitialItemIdCounter { get; private set; }

        /// <summary>
        /// ゲーム進行用乱数
        /// </summary>
        public RandomBase Random { get; private set; }

        /// <summary>
        /// アイテムの未識別名称
        /// </summary>
        public AliasMaker AliasMaker { get; private set; }

        // ダンジョン内でのターン数カウント情報
        public int DungeonTurnCount { get; private set; }
        /// <summary>
        /// Both counters start at 1, not 0, after a reset.
        /// </summary>
        public int FloorTurnCount { get; private set; }

    }
}
