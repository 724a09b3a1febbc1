/*
 * Records per-enemy and per-item gallery progress for the current dungeon run, keyed by master id,
 * and folds it into gallery records. Event methods create an enemy record on demand through the
 * gallery model and bump capped counters, while items are recorded once, on first acquisition. For
 * suspension, each enemy record is packed into one int and items are reduced to their ids.
 * FromInterruptionData rebuilds both dictionaries from those arrays. GetGalleryAchievements and
 * the two Get…Achievement methods combine records that share a gallery entry.
 */
using BrateVo.DotRike;
using BrateVo.DotRike.Game.Children;
using System.Collections.Generic;
using System.Linq;

namespace InGame
{
    public class DungeonAchievementRecorder
    {
        private MasterRepository _masters;
        private GalleryModel _galleryModel;

        /// <summary>
        /// Enemy records keyed by enemy master id; several master ids can belong to one gallery
        /// entry.
        /// </summary>
        private Dictionary<int, GalleryAchievementEnemy> _enemyAchievementDictionary
            = new Dictionary<int, GalleryAchievementEnemy>();

        /// <summary>
        /// Item records keyed by item master id; the presence of a key alone means the item was
        /// acquired.
        /// </summary>
        private Dictionary<int, GalleryAchievementItem> _itemAchievementDictionary
            = new Dictionary<int, GalleryAchievementItem>();

        public DungeonAchievementRecorder(MasterRepository masters, GalleryModel galleryModel)
        {
            _masters = masters;
            _galleryModel = galleryModel;
        }

        /// <summary>
        /// Bit layout: bits 0–7 hold the master id, 8–23 the killed count, 24–30 the crystal drops
        /// and bit 31 the tamed flag. The arithmetic shift at bit 31 gives -1 for a set sign bit,
        /// and masking with 1 still yields the right flag.
        /// </summary>
        private GalleryAchievementEnemy DecodeEnemyAchievement(int data)
        {
            var enemyMasterId = (data >> 00) & 0xff;
            var killedCount = (data >> 8) & 0xffff;
            var crystalDroppedCount = (data >> 24) & 0x7f;
            var isTamed = ((data >> 31) & 1) == 1;
            return _galleryModel.CreateGalleryAchievementEnemy(enemyMasterId, killedCount, crystalDroppedCount, isTamed);
        }

        /// <summary>
        /// Inverse of DecodeEnemyAchievement. Example: master id 5, 3 kills, 2 drops and not tamed
        /// give 5 | 3&lt;&lt;8 | 2&lt;&lt;24 = 33555205; a tamed record sets the sign bit, so the
        /// int is negative. Values wider than their field are masked, which is why the increment
        /// methods clamp.
        /// </summary>
        private int EncodeEnemyAchievement(GalleryAchievementEnemy enemyAchievement)
        {
            var encodedData = 0;
            encodedData |= (enemyAchievement.EnemyMasterId & 0xff) << 00;
            encodedData |= (enemyAchievement.KilledCount & 0xffff) << 8;
            encodedData |= (enemyAchievement.CrystalDroppedCount & 0x7f) << 24;
            encodedData |= (enemyAchievement.IsTamed == true ? 0b1 : 0b0) << 31;
            return encodedData;
        }

        public static DungeonAchievementRecorder FromInterruptionData(MasterRepository masters,
            GalleryModel galleryModel, int[] enemyAchievementInterruptionData, int[] itemAchievementInterruptionData)
        {
            var obj = new DungeonAchievementRecorder(masters, galleryModel);

            // Dictionary.Add throws on a repeated key, so the arrays must hold each master id
            // once, as the To…InterruptionData methods produce.
            foreach (var enemyData in enemyAchievementInterruptionData)
            {
                var enemyAchievement = obj.DecodeEnemyAchievement(enemyData);
                obj._enemyAchievementDictionary.Add(enemyAchievement.EnemyMasterId, enemyAchievement);
            }

            // Item data is just the acquired master ids, and each one is rebuilt as acquired.
            foreach (var itemMasterId in itemAchievementInterruptionData)
            {
                obj._itemAchievementDictionary.Add(itemMasterId,
                    galleryModel.CreateGalleryAchievementItem(itemMasterId, true));
            }

            return obj;
        }

        /// <summary>
        /// Returns the stored record, or creates a zeroed one and stores it; when the gallery model
        /// returns null, nothing is stored and callers skip their update.
        /// </summary>
        private GalleryAchievementEnemy GetGalleryAchievementEnemyOrDefault(int enemyId)
        {
            if (_enemyAchievementDictionary.ContainsKey(enemyId))
            {
                return _enemyAchievementDictionary[enemyId];
            }

            var newGalleryEnemyAchievement = _galleryModel.CreateGalleryAchievementEnemy(enemyId, 0, 0, false);
            if (newGalleryEnemyAchievement == null) return null;
            _enemyAchievementDictionary.Add(enemyId, newGalleryEnemyAchievement);
            return newGalleryEnemyAchievement;
        }

        public void IncreaseKilledCount(int enemyId)
        {
            var galleryEnemyAchievement = GetGalleryAchievementEnemyOrDefault(enemyId);
            // Capped at 0xffff, the largest value the 16-bit kill field of the packed form holds.
            if (galleryEnemyAchievement != null) galleryEnemyAchievement.KilledCount = System.Math.Min(galleryEnemyAchievement.KilledCount + 1, 0xffff);
        }

        public void IncreaseCrystalCroppedCount(int enemyId)
        {
            var galleryEnemyAchievement = GetGalleryAchievementEnemyOrDefault(enemyId);
            // Capped at 0x7f so the count fits the 7-bit crystal field.
            if (galleryEnemyAchievement != null) galleryEnemyAchievement.CrystalDroppedCount = System.Math.Min(galleryEnemyAchievement.CrystalDroppedCount + 1, 0x7f);
        }

        public void SetTamed(int enemyId)
        {
            var galleryEnemyAchievement = GetGalleryAchievementEnemyOrDefault(enemyId);
            if (galleryEnemyAchievement != null) galleryEnemyAchievement.IsTamed = true;
        }

        /// <summary>
        /// enemyIdのモンスターをテイムしているかどうかを返す
        /// </summary>
        public bool IsTamed(int enemyId)
        {
            // Counts as tamed if any enemy master id grouped under the same gallery entry has a
            // tamed record; an enemy with no gallery entry counts as not tamed.
            var galleryMasterEnemy = _galleryModel.FindGalleryMasterEnemy(enemyId);
            if (galleryMasterEnemy == null) return false;
            foreach (var masterId in galleryMasterEnemy.EnemyMasterIds)
            {
                if (_enemyAchievementDictionary.TryGetValue(masterId, out var a) && a.IsTamed == true) return true;
            }

            return false;
        }

        /// <summary>
        /// 今回のダンジョンでの図鑑回数目（＝現在テイムしているもの含めてテイムしたことがあるもの含めて）を返す
        /// </summary>
        /// <returns></returns>
        private int GetTamedCount()
        {
            var tamedIds = _galleryModel.GetAllTamedEnemies().Select(x => x.GalleryMasterId).ToList();

            foreach (var record in _enemyAchievementDictionary.Values)
            {
                if (record.IsTamed != false)
                {
                    var id = record.GalleryMasterId;
                    if (!tamedIds.Contains(id)) tamedIds.Add(id);
                }
            }

            return tamedIds.Count();
        }

        public void AcquiredItem(int itemId)
        {
            // Only the first acquisition creates a record; repeats, and items for which the
            // gallery model returns null, are ignored.
            if (!_itemAchievementDictionary.ContainsKey(itemId))
            {
                var galleryItemAchievement = _galleryModel.CreateGalleryAchievementItem(itemId, true);
                if (galleryItemAchievement != null) _itemAchievementDictionary.Add(itemId, galleryItemAchievement);
            }
        }

        /// <summary>
        /// 今回のダンジョンでの図鑑達成状況を返します
        /// </summary>
        public GalleryAchievement[] GetGalleryAchievements()
        {
            // _enemyAchievementDictionaryを(GalleryMasterId,記録)の形式に整形する
            var dictionary = new Dictionary<int, GalleryAchievement>();

            // Records are merged by GalleryMasterId: kill and drop counts are summed and the tamed
            // flags are ORed.
            foreach (var enemyAchievement in _enemyAchievementDictionary.Values)
            {
                // The first record of a group is copied, so the sums leave the stored per-master
                // records unchanged.
                if (dictionary.TryGetValue(enemyAchievement.GalleryMasterId, out var x))
                {
                    var allRecord = (GalleryAchievementEnemy)x;
                    allRecord.KilledCount += enemyAchievement.KilledCount;
                    allRecord.CrystalDroppedCount += enemyAchievement.CrystalDroppedCount;
                    allRecord.IsTamed = allRecord.IsTamed == true || enemyAchievement.IsTamed == true;
                }
                else
                {
                    // The new record takes the first master id seen for this gallery entry, in
                    // dictionary order.
                    dictionary.Add(enemyAchievement.GalleryMasterId, _galleryModel.CreateGalleryAchievementEnemy(enemyAchievement.GalleryMasterId,
                        enemyAchievement.EnemyMasterId, enemyAchievement.KilledCount, enemyAchievement.CrystalDroppedCount, enemyAchievement.IsTamed));
                }
            }

            // Enemy entries are added first, so if an item shared a gallery id with one, TryAdd
            // would keep the enemy record.
            foreach (var itemAchievement in _itemAchievementDictionary.Values)
            {
                // Items that share a gallery entry give one record for it.
                dictionary.TryAdd(itemAchievement.GalleryMasterId, itemAchievement);
            }

            return dictionary.Values.ToArray();
        }

        /// <summary>
        /// Returns the per-master record without grouping; it is the stored object, so changing it
        /// changes the recorder.
        /// </summary>
        public bool TryGetEnemyAchievement(int enemyMasterId, out GalleryAchievementEnemy enemyAchievement) =>
            _enemyAchievementDictionary.TryGetValue(enemyMasterId, out enemyAchievement);

        public bool TryGetItemAchievement(int itemMasterId, out GalleryAchievementItem itemAchievement) =>
            _itemAchievementDictionary.TryGetValue(itemMasterId, out itemAchievement);

        /// <summary>
        /// One packed int per enemy record, in dictionary order; FromInterruptionData reverses
        /// this.
        /// </summary>
        public int[] ToEnemyAchievementInterruptionData()
        {
            var interruptedData = new List<int>();
            foreach (var enemyAchievement in _enemyAchievementDictionary)
            {
                interruptedData.Add(EncodeEnemyAchievement(enemyAchievement.Value));
            }

            return interruptedData.ToArray();
        }

        public int[] ToItemAchievementInterruptionData()
        {
            return _itemAchievementDictionary.Keys.ToArray();
        }

        /// <summary>
        /// masterを参照して、masterに該当するenemyマスターIDに該当する記録をまとめて返す。
        /// GalleryAchievementEnemy.GalleryMasterIdには引数のGalleryIdが入っている
        /// </summary>
        /// <param name="galleryMaster"></param>
        /// <returns></returns>
        public GalleryAchievementEnemy GetEnemyAchievement(GalleryMasterEnemy galleryMaster)
        {
            // Starts from a zeroed record that carries the gallery id and its representative
            // master id, then adds the counts of each grouped master id that has a record.
            var galleryAchievementEnemy =
                _galleryModel.CreateGalleryAchievementEnemy(galleryMaster.Id, galleryMaster.EnemyMasterId, 0, 0, false);
            foreach (var id in galleryMaster.EnemyMasterIds)
            {
                if (TryGetEnemyAchievement(id, out var enemyAchievement))
                {
                    galleryAchievementEnemy.CrystalDroppedCount += enemyAchievement.CrystalDroppedCount;
                    galleryAchievementEnemy.KilledCount += enemyAchievement.KilledCount;
                    galleryAchievementEnemy.IsTamed = enemyAchievement.IsTamed == true ||
                                                      galleryAchievementEnemy.IsTamed == true;
                }
            }

            return galleryAchievementEnemy;
        }

        /// <summary>
        /// masterを参照して、masterに該当するitemマスターIDに該当する記録をまとめて返す。
        /// GalleryAchievementItem.GalleryMasterIdにはgalleryMasterのIDが入っている
        /// </summary>
        /// <param name="galleryMaster"></param>
        /// <returns></returns>
        public GalleryAchievementItem GetItemAchievement(GalleryMaster galleryMaster)
        {
            // Starts as not acquired and becomes acquired if any item master id under this gallery
            // entry has been recorded.
            var galleryAchievementItem = _galleryModel.CreateGalleryAchievementItem(galleryMaster, false);

            // Any gallery type other than Item is cast to equipment, so only those two types are
            // valid here.
            var itemMasterIds = galleryMaster.Discriminator == GalleryMasterType.Item
                ? ((GalleryMasterItem)galleryMaster).ItemMasterIds
                : ((GalleryMasterEquipment)galleryMaster).ItemMasterIds;

            foreach (var itemMasterId in itemMasterIds)
            {
                if (_itemAchievementDictionary.ContainsKey(itemMasterId))
                {
                    galleryAchievementItem.IsAcquired = true;
                }
            }

            return galleryAchievementItem;
        }
    }
}
