/*
 * Wraps a master repository to answer the lookups dungeon generation needs: single records by id,
 * filtered enemy and item lists, and per-floor sets of enemy, item and trap entries. Each
 * floor-based collector resolves a floor id to its floor master and uses that floor's dedicated
 * setting id when present, otherwise its general SettingId. It then keeps only entries with that
 * setting id and a positive probability. Unknown floors are skipped, or answered with empty arrays
 * or a default setting. A random chooser over all items and an experience table are built once in
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike;
using WelneLio.Inventories;
using WelneLio.Randoms;

namespace InGame
{
    public class MasterGetter
    {
        readonly MasterRepository _repository;
        readonly Logger _logger;
        /// <summary>
        /// Built once over every item master and used only when choosing an item for a mimic.
        /// </summary>
        readonly RandomChooser<ItemMaster> _itemMasterRandomChooser;

        /// <summary>
        /// These properties go back to the repository on each access instead of caching a list.
        /// </summary>
        IEnumerable<FloorMaster> FloorMasters       => _repository.Floors;
        IEnumerable<FloorSettingMaster> FloorSettingMasters => _repository.FloorSettings;
        IEnumerable<FloorEnemyMaster> FloorEnemyMasters  => _repository.FloorEnemys;
        IEnumerable<FloorItemMaster> FloorItemMasters   => _repository.FloorItems;
        IEnumerable<FloorTrapMaster> FloorTrapMasters   => _repository.FloorTraps;
        IEnumerable<EnemyMaster> EnemyMasters        => _repository.Enemys;
        IEnumerable<ItemMaster> ItemMasters         => _repository.Items;
        IEnumerable<TrapMaster> TrapMasters          => _repository.Traps;
        public IEnumerable<HelpMaster> HelpMasters      => _repository.Helps;
        public IEnumerable<TipsMaster> TipsMasters      => _repository.Tipss;
        IEnumerable<EnemyDropItemMaster> EnemyDropItemMasters => _repository.EnemyDropItems;
        public GameSettingMasterDungeon DungeonSettingMaster => _repository.DungeonSettingMaster;
        /// <summary>
        /// Created once in the constructor from the repository's PlayerExps.
        /// </summary>
        public PlayerExpTable PlayerExpTable { get; private set; }

        public MasterGetter(MasterRepository repository, Logger logger)
        {
            _repository = repository;
            _logger = logger;
            _itemMasterRandomChooser = new RandomChooser<ItemMaster>(repository.Items);
            PlayerExpTable = new PlayerExpTable(_repository.PlayerExps, logger);
        }

        /// <summary>
        /// Only the seven listed categories are eligible; Gold and any other unlisted category are
        /// rejected. The pick depends on the chooser and on the state of the random object passed
        /// in.
        /// </summary>
        public ItemMaster RandomChooseItemMasterForMimic(WelneLio.Randoms.RandomBase random)
        {
            Func<ItemMaster, bool> predicate = (itemMaster) =>
            {
                switch (itemMaster.Type)
                {
                    case ItemCategoryType.Tool:
                    case ItemCategoryType.Food:
                    case ItemCategoryType.Gun:
                    case ItemCategoryType.Sword:
                    case ItemCategoryType.Armor:
                    case ItemCategoryType.HelmetOrShield:
                    case ItemCategoryType.Accessory:
                        return true;

                    default:
                        return false;
                }
            };
            return _itemMasterRandomChooser.Choose(predicate, random);
        }

        public EnemyMaster[] FilterEnemyMaster(Predicate<EnemyMaster> pred)
        {
            // Eager filter into a new array; the result is empty when nothing matches.
            return EnemyMasters.Where(e => pred(e)).ToArray();
        }

        FloorMaster FindFloorMaster(int floorId)
        {
            return _repository.GetFloor(floorId);
        }

        public EnemyMaster FindEnemyMaster(int masterId)
        {
            return _repository.GetEnemy(masterId);
        }
        
        public EnemyMaster FindEnemyMaster(Predicate<EnemyMaster> pred)
        {
            // Returns the first match in repository order, or the default value when none matches.
            return EnemyMasters.FirstOrDefault(e => pred(e));
        }

        public ItemMaster FindItemMaster(int masterId)
        {
            return _repository.GetItem(masterId);
        }

        public ItemMaster FindGoldItemMaster()
        {
            // Returns the first Gold-category item in repository order, or the default value when
            // there is none.
            return ItemMasters.FirstOrDefault(e => e.Type == ItemCategoryType.Gold);
        }

        public TrapMaster FindTrapMaster(int masterId)
        {
            return _repository.GetTrap(masterId);
        }

        public TipsMaster FindTipsMaster(int masterId)
        {
            return _repository.GetTips(masterId);
        }

        public HelpMaster FindHelpMaster(int? masterId)
        {
            // A null id short-circuits to null without consulting the repository.
            return masterId is null ? null : _repository.GetHelp(masterId.Value);
        }

        void LogW(string message)
        {
        }

        void LogNotFoundFloorMaster(int floorId)
        {
            LogW($"FloorMaster が見つかりません: floorId: {floorId}");
        }

        /// <summary>
        /// Both a missing floor and a missing setting fall back to a freshly created default
        /// setting, so callers get that instead of the repository's null.
        /// </summary>
        public FloorSettingMaster GetFloorSettingMasterOrDefault(int floorId)
        {
            var floorMaster = _repository.GetFloor(floorId);
            if (floorMaster is null)
            {
                LogNotFoundFloorMaster(floorId);
                return DefaultMasterCreator.CreateFloorSettingMaster();
            }

            var floorSettingMaster = _repository.GetFloorSetting(floorMaster.SettingId);
            if (floorSettingMaster is null)
            {
                LogW($"FloorSettingMaster が見つかりません: floorMaster.SettingId: {floorMaster.SettingId}");
                return DefaultMasterCreator.CreateFloorSettingMaster();
            }

            return floorSettingMaster;
        }

        public FloorEnemyMaster[] CollectFloorEnemyMasters(IEnumerable<int> floorIds)
        {
            //ダンジョンフロアの設定(FloorSetting)に紐付いている、敵設定(FloorEnemySetting)を収集する
            //フロアによって、FloorEnemySettingIdが設定される場合は、個別設定を優先して取得する
            var settingIdSet = new HashSet<int>();
            // The HashSet merges floors that share a setting, so each setting id is matched only
            // once.
            foreach (var floorId in floorIds)
            {
                var floorMaster = FindFloorMaster(floorId);
                if (floorMaster is null)
                {
                    LogNotFoundFloorMaster(floorId);
                    continue;
                }
                // For example, a floor with FloorEnemySettingId 5 and SettingId 2 contributes 5,
                // while a floor with no FloorEnemySettingId contributes 2.
                var floorEnemySettingId = floorMaster.FloorEnemySettingId ?? floorMaster.SettingId;
                settingIdSet.Add(floorEnemySettingId);
            }

            // If every floor id was unknown, the set is empty and so is the result.
            return FloorEnemyMasters
                .Where(e => e.Probability > 0 && settingIdSet.Contains(e.SettingId))
                .ToArray();
        }

        public FloorEnemyMaster[] CollectFloorEnemyMasters(int floorId)
        {
            // Wraps the id in a one-element array and reuses the multi-floor collector.
            return CollectFloorEnemyMasters(new[] { floorId });
        }

        public ItemMaster[] CollectItemMasters(IEnumerable<int> floorIds)
        {
            //ダンジョンフロアの設定(FloorSetting)に紐付いている、アイテム設定(FloorItemSetting)を収集する
            //フロアによって、FloorItemSettingIdが設定される場合は、個別設定を優先して取得する
            var settingIdSet = new HashSet<int>();
            foreach (var floorId in floorIds)
            {
                var floorMaster = FindFloorMaster(floorId);
                if (floorMaster is null)
                {
                    LogNotFoundFloorMaster(floorId);
                    continue;
                }
                var floorItemSettingId = floorMaster.FloorItemSettingId ?? floorMaster.SettingId;
                settingIdSet.Add(floorItemSettingId);
            }

            // Keyed by item id, so an item listed under several settings or in several entries is
            // returned once, with the first entry seen winning.
            var itemMasterMap = new Dictionary<int, ItemMaster>();
            foreach (var floorItemMaster in FloorItemMasters)
            {
                if (floorItemMaster.Probability <= 0 || !settingIdSet.Contains(floorItemMaster.SettingId))
                    continue;
                var itemMaster = floorItemMaster.ItemMaster;
                if (!itemMasterMap.ContainsKey(itemMaster.Id))
                {
                    itemMasterMap.Add(itemMaster.Id, itemMaster);
                }
            }
            
            return itemMasterMap.Values.ToArray();
        }

        /// <summary>
        /// Unlike CollectItemMasters, this returns the floor entries themselves, with their
        /// probabilities, for one floor and without merging duplicates.
        /// </summary>
        public FloorItemMaster[] CollectFloorItemMasters(int floorId, bool isExcludeDungeonEscapeItem)
        {
            var floorMaster = FindFloorMaster(floorId);
            if (floorMaster is null)
            {
                LogNotFoundFloorMaster(floorId);
                // An unknown floor yields an empty array instead of null.
                return Stubs.Empty<FloorItemMaster>();
            }
            var floorItemSettingId = floorMaster.FloorItemSettingId ?? floorMaster.SettingId;
            var floorItemMasters = FloorItemMasters.Where(e => e.SettingId == floorItemSettingId && e.Probability > 0);
            if (!isExcludeDungeonEscapeItem)
            {
                return floorItemMasters.ToArray();
            }
            // With the flag set, entries whose item has the dungeon escape skill are removed; for
            // example, a floor with three entries, one of them an escape item, returns two.
            return floorItemMasters.Where(e => !e.ItemMaster.HasDungeonEscapeSkill).ToArray();
        }

        /// <summary>
        /// Same setting resolution as the other collectors, applied to a single floor's trap
        /// entries.
        /// </summary>
        public FloorTrapMaster[] CollectFloorTrapMasters(int floorId)
        {
            //ダンジョンフロアの設定(FloorSetting)に紐付いている、罠設定(FloorTrapSetting)を収集する
            //フロアによって、FloorTrapSettingIdが設定される場合は、個別設定を優先して取得する
            var floorMaster = FindFloorMaster(floorId);
            if (floorMaster is null)
            {
                LogNotFoundFloorMaster(floorId);
                return Stubs.Empty<FloorTrapMaster>();
            }
            var floorTrapSettingId = floorMaster.FloorTrapSettingId ?? floorMaster.SettingId;
            return FloorTrapMasters.Where(e => e.SettingId == floorTrapSettingId && e.Probability > 0).ToArray();
        }

        /// <summary>
        /// Returns every drop entry for this enemy with a positive probability, or an empty array
        /// when there is none.
        /// </summary>
        public EnemyDropItemMaster[] CollectEnemyDropItemMasters(int enemyId)
        {
            //指定した敵(EnemyId)のドロップアイテム情報を収集する
            return EnemyDropItemMasters.Where(e => e.EnemyId == enemyId && e.Probability > 0).ToArray();
        }

        public Ability GetBoostAbilityOrNull(int dungeonMasterId)
        {
            // The int id is converted with ToIdentity for the lookup; an unknown dungeon returns
            // null and a known one returns its BoostAbility unchanged.
            var dungeon = _repository.Dungeon.GetItem(dungeonMasterId.ToIdentity());
            if (dungeon == null)
            {
                return null;
            }
            return dungeon.BoostAbility;
        }
    }
}
