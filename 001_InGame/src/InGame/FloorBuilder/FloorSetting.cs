/*
 * Wraps one floor setting master row for floor generation. Its properties expose sizes, rates and
 * fixed-floor data. The Random methods draw counts for rooms, enemies, items and traps, including
 * those of the だいぶつ room, from the master's min and max pairs. It also lists prearranged item ids,
 * optionally without dungeon escape items, and draws prearranged enemies by per-entry probability.
 * Every value is read from the master at access time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike;
using WelneLio.Randoms;

namespace InGame.FloorBuilder
{
    /// <summary>
    /// フロア生成設定
    /// </summary>
    public class FloorSetting
    {
        /// <summary>
        /// FloorSettingのマスタ 改修後はこれを参照すること
        /// </summary>
        private FloorSettingMaster _settingMaster;

        /// <summary>
        /// だいぶつ部屋の発生確率
        /// </summary>
        public int EnemyHouseProbability => _settingMaster.MHProbability;

        /// <summary>
        /// マップチップID
        /// </summary>
        public int MapChipId => (int)_settingMaster.MapChipId;

        /// <summary>
        /// 沼、池の発生率
        /// </summary>
        public int WaterRate => _settingMaster.WaterRate;

        /// <summary>
        /// 部屋のスポットライト化
        /// </summary>
        public bool IsSpotlight => _settingMaster.IsSpotlight;

        /// <summary>
        /// フロアの縦サイズ
        /// </summary>
        public int FloorRowSize => _settingMaster.FloorRowSize;
        /// <summary>
        /// フロアの横サイズ
        /// </summary>
        public int FloorColSize => _settingMaster.FloorColSize;

        /// <summary>
        /// 土壁両サイドのみの削り確率（削りませんが掘り進むことはできます）
        /// </summary>
        public int DiggingRate => _settingMaster.DiggingRate;


        /// <summary>
        /// 固定フロアかどうか
        /// 固定フロアの場合、フロアIDが設定されている
        /// </summary>
        public bool IsFixedFloor => _settingMaster.FixedFloorId != null;

        /// <summary>
        /// 固定フロアのマスタ
        /// 固定フロアの場合、マスタが返る
        /// </summary>
        public FixedFloorMaster FixedFloorMaster => _settingMaster.FixedFloorMaster;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FloorSetting(FloorSettingMaster settingMaster)
        {
            this._settingMaster = settingMaster;
        }


        /// <summary>
        /// Treats both bounds as inclusive by passing max + 1 to Next. Max is clamped to at least
        /// min, so min 2 and max 5 becomes Next(2, 6), while an inverted pair such as 5 and 3
        /// becomes Next(5, 6).
        /// </summary>
        private int RandomRange(int minInclude, int maxInclude, RandomBase random)
        {
            int v1 = minInclude;
            int v2 = Math.Max(v1, maxInclude);
            return random.Next(v1, v2 + 1);
        }

        /// <summary>
        /// フロアに生成する部屋の量を乱数から決定する
        /// </summary>
        public int RandomFloorRoomCount(Random random)
        {
            // Uses Utils.RandomRange with System.Random rather than the helper above; Math.Max
            // guarantees at least one room even when the draw is 0 or negative.
            return Math.Max(1, Utils.RandomRange(this._settingMaster.FloorRoomMinCount, _settingMaster.FloorRoomMaxCount, random));
        }

        /// <summary>
        /// 敵モンスター生成量を乱数から決定する
        /// </summary>
        public int RandomEnemyCount(RandomBase random)
        {
            return RandomRange(_settingMaster.PlaceEnemyMinCount, _settingMaster.PlaceEnemyMaxCount, random);
        }

        /// <summary>
        /// アイテム生成量を乱数から決定する
        /// </summary>
        public int RandomItemCount(RandomBase random)
        {
            return RandomRange(_settingMaster.PlaceItemMinCount, _settingMaster.PlaceItemMaxCount, random);
        }

        /// <summary>
        /// 罠設置量を乱数から決定する
        /// </summary>
        public int RandomTrapCount(RandomBase random)
        {
            return RandomRange(_settingMaster.PlaceTrapMinCount, _settingMaster.PlaceTrapMaxCount, random);
        }

        /// <summary>
        /// だいぶつ部屋に出現するかもしれない敵モンスターの数.
        /// </summary>
        public int RandomEnemyHouseEnemyCount(RandomBase random)
        {
            return RandomRange(_settingMaster.MHPlaceEnemyMinCount, _settingMaster.MHPlaceEnemyMaxCount, random);
        }

        /// <summary>
        /// だいぶつ部屋に出現するかもしれないアイテムの数.
        /// </summary>
        public int RandomEnemyHouseItemCount(RandomBase random)
        {
            return RandomRange(_settingMaster.MHPlaceItemMinCount, _settingMaster.MHPlaceItemMaxCount, random);
        }

        /// <summary>
        /// だいぶつ部屋に出現するかもしれない罠の数.
        /// </summary>
        public int RandomEnemyHouseTrapCount(RandomBase random)
        {
            return RandomRange(_settingMaster.MHPlaceTrapMinCount, _settingMaster.MHPlaceTrapMaxCount, random);
        }

        public int[] PrearrangedItemMasterIds(bool isExcludeDungeonEscapeItem)
        {
            // A null id list gives an empty array. Otherwise ids are taken from the ItemMaster
            // objects in master order.
            if (_settingMaster.ItemMasterIds == null)
            {
                return Enumerable.Empty<int>().ToArray();
            }

            // ストーリー進行前は、脱出グッズをもっていないので、除外する
            return _settingMaster.ItemMaster.EmptyIfNull()
                .Where(e => isExcludeDungeonEscapeItem ? !e.HasDungeonEscapeSkill : true)
                .Select(e => e.Id)
                .ToArray();
        }

        /// <summary>
        /// この床で必ず登場する魔物達を引く
        /// </summary>
        public int[] DrawPrearrangedEnemyIds(RandomBase random)
        {
            // Returns an empty array when the master lists no prearranged enemies.
            if (_settingMaster.FloorPrearrangedEnemies == null)
            {
                return Stubs.Empty<int>();
            }

            var ids = new List<int>();
            // Each entry is rolled independently with its own probability through Utils.IsFire.
            // The result can be empty, keeps master order, and adds an enemy id once per entry
            // that fires.
            foreach (var pair in _settingMaster.FloorPrearrangedEnemies)
            {
                if (Utils.IsFire(pair.Probability, random))
                {
                    ids.Add(pair.EnemyMasterId);
                }
            }
            return ids.ToArray();
        }
    }
}
