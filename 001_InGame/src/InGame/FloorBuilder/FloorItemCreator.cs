/*
 * Turns an item master id into a field item on a map cell. The id is looked up through
 * MasterGetter, the dungeon creates the item with its identification flags, and the item is
 * wrapped with its location. An id with no master yields null rather than throwing, and
 * FloorBuilder drops those nulls.
 */
using WelneLio.Randoms;
using BrateVo.DotRike;

namespace InGame.FloorBuilder
{
    /// <summary>
    /// フィールド上に配置するためのアイテムを生成するクラス
    /// 本来であれば<see cref="FloorBuilder"/>に記述すべきだったが可読性のために分離しています
    /// </summary>
    public class FloorItemCreator
    {
        private MasterGetter _masterGetter; // フィールドに配置するアイテムの生成はマスタを参照することが多いので参照を置いておく
        private Dungeon _dungeon;

        public FloorItemCreator(MasterGetter masterGetter, Dungeon dungeon)
        {
            _masterGetter = masterGetter;
            _dungeon = dungeon;
        }

        // ダンジョンアイテムの生成
        private DungeonItem CreateDungeonItemOrNull(int masterId, RandomBase random)
        {
            var itemMaster = _masterGetter.FindItemMaster(masterId);
            if (itemMaster != null)
            {
                return _dungeon.CreateItem(itemMaster, random, _dungeon.ItemIdentificationFlags);
            }

            return null;
        }
        
        // フィールドに配置するアイテムの生成
        public FieldItemContentModel CreateOrNull(int masterId, Loc loc, RandomBase random)
        {
            DungeonItem dungeonItem = CreateDungeonItemOrNull(masterId, random);
            if (dungeonItem != null)
            {
                return new FieldItemContentModel(dungeonItem, loc);
            }

            return null;
        }
        
        // フィールドに配置するミミックのアイテムの生成
        public FieldItemContentModel CreateMimicOrNull(int itemMasterId, int mimicEnemyId, Loc loc, RandomBase random)
        {
            var item = CreateDungeonItemOrNull(itemMasterId, random);
            if (item != null)
            {
                // The mimic holds a real item made from itemMasterId; SetMimic then attaches the
                // enemy id to it.
                item.SetMimic(mimicEnemyId);
                return new FieldItemContentModel(item, loc);
            }
            
            return null;
        }
    }
}
