/*
 * Keeps the player's gallery progress in the game's saved data and links its records to the master
 * tables. The Create methods find the gallery entry for an enemy or item, build a record and fill
 * in its masters through Join. AddGalleryAchievements merges a run's records into the saved lists,
 * with one saved record per gallery entry: enemy counts are summed and the tamed and acquired
 * flags only ever turn on. The counts taken from those lists decide which gallery and ranch
 * rewards GetGalleryRewards offers. The methods that change saved data directly end with
 * _game.Save.
 */
using System.Collections.Generic;
using System.Linq;

namespace BrateVo.DotRike.Game.Children
{
    /// <summary>
    /// What the player has seen of the gallery: enemies defeated, crystals dropped, monsters
    /// tamed, items and equipment found; the rewards for it and the favourite monsters.
    /// </summary>
    public class GalleryModel
    {
        readonly GameModel _game;

        internal GalleryModel(GameModel game)
        {
            _game = game;
        }

        SyncResult Data => _game.Data;

        MasterRepository Masters => _game.Masters;

        /// <summary>
        /// The saved records by gallery entry.
        /// </summary>
        public MasterTable<GalleryAchievement> GalleryAchievements =>
            new MasterTable<GalleryAchievement>(Data.EnemyAchievements.Cast<GalleryAchievement>().Concat(Data.ItemAchievements), x => x.GalleryMasterId);

        public IEnumerable<int> FavoriteMonsters => Data.FavoriteMonsters.ToArray();

        public IEnumerable<int> OpenedGalleryGiftIds => Data.OpenedGalleryGiftIds.ToArray();

        /// <summary>
        /// A record for the gallery entry an enemy belongs to; null when the enemy has none.
        /// </summary>
        public GalleryAchievementEnemy CreateGalleryAchievementEnemy(int enemyMasterId, int killedCount, int crystalDroppedCount, bool? isTamed)
        {
            var gallery = FindGalleryMasterEnemyByEnemy(enemyMasterId);
            // The second overload gets gallery.Id, so the record is keyed by the entry while
            // enemyMasterId keeps the exact enemy.
            return gallery == null ? null : CreateGalleryAchievementEnemy(gallery.Id, enemyMasterId, killedCount, crystalDroppedCount, isTamed);
        }

        public GalleryAchievementEnemy CreateGalleryAchievementEnemy(int galleryMasterId, int enemyMasterId, int killedCount, int crystalDroppedCount, bool? isTamed)
        {
            var achievement = new GalleryAchievementEnemy(galleryMasterId, enemyMasterId, killedCount, crystalDroppedCount, isTamed);
            // Fills GalleryMaster and EnemyMaster from the ids; galleryMasterId is used as given,
            // without checking it against the enemy.
            Join(achievement);
            return achievement;
        }

        /// <summary>
        /// A record for the gallery entry an item belongs to; null when the item has none.
        /// </summary>
        public GalleryAchievementItem CreateGalleryAchievementItem(int itemMasterId, bool isAcquired)
        {
            // Enemy entries never match, because ItemMasterIdsOf yields nothing for them; when
            // several entries list the item, the first one wins.
            var gallery = Masters.Gallerys.FirstOrDefault(x => ItemMasterIdsOf(x).Contains(itemMasterId));
            if (gallery == null)
            {
                return null;
            }
            var achievement = new GalleryAchievementItem(gallery.Id, itemMasterId, isAcquired);
            Join(achievement);
            return achievement;
        }

        public GalleryAchievementItem CreateGalleryAchievementItem(GalleryMaster galleryMaster, bool isAcquired)
        {
            // When the entry lists no item ids, FirstOrDefault gives 0 and the record carries item
            // id 0.
            var achievement = new GalleryAchievementItem(galleryMaster.Id, ItemMasterIdsOf(galleryMaster).FirstOrDefault(), isAcquired);
            Join(achievement);
            return achievement;
        }

        /// <summary>
        /// Adds a run's records to the saved ones.
        /// </summary>
        public void AddGalleryAchievements(GalleryAchievement[] achievements)
        {
            // A null array counts as empty, so the method still saves.
            foreach (var achievement in achievements ?? new GalleryAchievement[0])
            {
                var enemy = achievement as GalleryAchievementEnemy;
                if (enemy != null)
                {
                    // Saved enemy records are matched by gallery entry, not by enemy, so enemies
                    // of one entry share a record and the first one stored keeps its
                    // EnemyMasterId.
                    var saved = Data.EnemyAchievements.FirstOrDefault(x => x.GalleryMasterId == enemy.GalleryMasterId);
                    if (saved == null)
                    {
                        // A new object is stored rather than the run's record, so later changes to
                        // the run's record don't reach the save.
                        Data.EnemyAchievements.Add(new GalleryAchievementEnemy(enemy.GalleryMasterId, enemy.EnemyMasterId, enemy.KilledCount, enemy.CrystalDroppedCount, enemy.IsTamed));
                    }
                    else
                    {
                        // Counts add up across runs: 3 saved kills plus 2 from this run gives 5.
                        saved.KilledCount += enemy.KilledCount;
                        saved.CrystalDroppedCount += enemy.CrystalDroppedCount;
                        // Tamed stays true once set; if neither side is true the result is false,
                        // so a null saved value becomes false after a merge.
                        saved.IsTamed = saved.IsTamed == true || enemy.IsTamed == true;
                    }
                }
                var item = achievement as GalleryAchievementItem;
                // Item records that were not acquired change nothing.
                if (item != null && item.IsAcquired)
                {
                    var saved = Data.ItemAchievements.FirstOrDefault(x => x.GalleryMasterId == item.GalleryMasterId);
                    if (saved == null)
                    {
                        Data.ItemAchievements.Add(new GalleryAchievementItem(item.GalleryMasterId, item.ItemMasterId, true));
                    }
                    else
                    {
                        // Acquisition is never taken back.
                        saved.IsAcquired = true;
                    }
                }
            }
            _game.Save();
        }

        public void AddTotalDungeonPlayTimeSeconds(int seconds)
        {
            // The value is not checked, so a negative number lowers the total.
            Data.TotalDungeonPlayTimeSeconds += seconds;
            _game.Save();
        }

        public IEnumerable<GalleryAchievementEnemy> GetAllTamedEnemies()
        {
            // Only true counts as tamed. The array holds the saved records themselves, so Join
            // sets the masters on the saved objects.
            var tamed = Data.EnemyAchievements.Where(x => x.IsTamed == true).ToArray();
            foreach (var achievement in tamed)
            {
                Join(achievement);
            }
            return tamed;
        }

        public int GetTamedCount()
        {
            // Every call joins all tamed records again.
            return GetAllTamedEnemies().Count();
        }

        /// <summary>
        /// Gallery enemies that can be captured.
        /// </summary>
        public int GetCanTameCount()
        {
            // An entry counts once if any of its enemies has a capture rate above zero.
            return Masters.Gallerys.OfType<GalleryMasterEnemy>().Count(x => x.EnemyMaster.Any(e => e.CaptureSuccessRate > 0));
        }

        public int GetGalleryCurrentCount()
        {
            // Enemies with at least one kill plus acquired items: 3 killed and 2 acquired give 5.
            // A crystal drop or taming without a kill adds nothing.
            return Data.EnemyAchievements.Count(x => x.KilledCount > 0) + Data.ItemAchievements.Count(x => x.IsAcquired);
        }

        public int GetGalleryTotalCount()
        {
            return Masters.Gallerys.Count();
        }

        /// <summary>
        /// The gallery and ranch rewards reached and not yet opened.
        /// </summary>
        public IEnumerable<GalleryReward> GetGalleryRewards()
        {
            var setting = Masters.GallerySettingMaster;
            // The count is worked out again for each reward when ToArray below runs the query.
            // With a count of 5, rewards at 5 and 10 leave only the one at 5.
            var gallery = (setting.GalleryRewards ?? Enumerable.Empty<GalleryReward>()).Where(x => GetGalleryCurrentCount() >= x.Count);
            // Ranch rewards are measured against the tamed count instead.
            var ranch = (setting.RanchRewards ?? Enumerable.Empty<GalleryReward>()).Where(x => GetTamedCount() >= x.Count);
            // The same opened filter covers both lists, so a gift id used by a gallery reward and
            // a ranch reward hides both once opened.
            return gallery.Concat(ranch).Where(x => !Data.OpenedGalleryGiftIds.Contains(x.GiftMaster.Id)).ToArray();
        }

        public void OpenGalleryReward(int giftMasterId)
        {
            _game.ItemModel.OpenGift(Data.OpenedGalleryGiftIds, giftMasterId);
        }

        /// <summary>
        /// Keeps the favourite monsters, up to the limit.
        /// </summary>
        public void UpdateFavoriteMonsters(IEnumerable<int> galleryMasterIds)
        {
            // Duplicates are removed before the cut and the order is kept: with a limit of 2, [4,
            // 4, 7, 9] becomes [4, 7]. The ids are not checked against the gallery.
            Data.FavoriteMonsters = galleryMasterIds.Distinct().Take(Masters.GallerySettingMaster.FavoriteMaxCount).ToList();
            _game.Save();
        }

        /// <summary>
        /// The gallery entry an enemy belongs to (or whose id is given); null when there is none.
        /// </summary>
        public GalleryMasterEnemy FindGalleryMasterEnemy(int enemyMasterId)
        {
            // Membership is tried first; the id is taken as a gallery entry id only when no entry
            // lists it as an enemy.
            return FindGalleryMasterEnemyByEnemy(enemyMasterId)
                ?? Masters.Gallerys.OfType<GalleryMasterEnemy>().FirstOrDefault(x => x.Id == enemyMasterId);
        }

        public void DebugLockAllEnemyAchievements()
        {
            // Removes all enemy records, including crystal counts and taming.
            Data.EnemyAchievements.Clear();
            _game.Save();
        }

        public void DebugReleaseAllEnemies()
        {
            foreach (var achievement in Data.EnemyAchievements)
            {
                // Only the tamed flag is reset; kills and crystal counts stay.
                achievement.IsTamed = false;
            }
            _game.Save();
        }

        public void DebugUnlockAllEnemyAchievements(bool isUnlockCrystal)
        {
            // Passes false for tamed, so tamed flags that are already set are kept.
            DebugUnlockAllEnemyAchievements(isUnlockCrystal, false);
        }

        /// <summary>
        /// Marks every gallery enemy as defeated, with a crystal dropped when asked, and tamed
        /// when asked.
        /// </summary>
        public void DebugUnlockAllEnemyAchievements(bool isUnlockCrystal, bool isTamed)
        {
            foreach (var gallery in Masters.Gallerys.OfType<GalleryMasterEnemy>())
            {
                var saved = Data.EnemyAchievements.FirstOrDefault(x => x.GalleryMasterId == gallery.Id);
                if (saved == null)
                {
                    // New records take the entry's EnemyMasterId and start at zero, then get
                    // raised below.
                    saved = new GalleryAchievementEnemy(gallery.Id, gallery.EnemyMasterId, 0, 0, false);
                    Data.EnemyAchievements.Add(saved);
                }
                // Max keeps real counts above 1 and raises only a zero to 1.
                saved.KilledCount = System.Math.Max(1, saved.KilledCount);
                if (isUnlockCrystal)
                {
                    saved.CrystalDroppedCount = System.Math.Max(1, saved.CrystalDroppedCount);
                }
                // Never clears a tamed flag that is already set.
                saved.IsTamed = isTamed || saved.IsTamed == true;
            }
            _game.Save();
        }

        GalleryMasterEnemy FindGalleryMasterEnemyByEnemy(int enemyMasterId)
        {
            // When several entries list the enemy, the first one wins.
            return Masters.Gallerys.OfType<GalleryMasterEnemy>()
                .FirstOrDefault(x => x.EnemyMasterIds.Contains(enemyMasterId));
        }

        static IEnumerable<int> ItemMasterIdsOf(GalleryMaster gallery)
        {
            var item = gallery as GalleryMasterItem;
            // A null id list on an item or equipment entry counts as empty.
            if (item != null) return item.ItemMasterIds ?? Enumerable.Empty<int>();
            var equipment = gallery as GalleryMasterEquipment;
            if (equipment != null) return equipment.ItemMasterIds ?? Enumerable.Empty<int>();
            return Enumerable.Empty<int>();
        }

        void Join(GalleryAchievementEnemy achievement)
        {
            // The gallery entry is looked up in the Gallery table by identity; the enemy and item
            // lookups use the Get methods.
            achievement.GalleryMaster = Masters.Gallery.GetItem(achievement.GalleryMasterId.ToIdentity());
            achievement.EnemyMaster = Masters.GetEnemy(achievement.EnemyMasterId);
        }

        void Join(GalleryAchievementItem achievement)
        {
            achievement.GalleryMaster = Masters.Gallery.GetItem(achievement.GalleryMasterId.ToIdentity());
            achievement.ItemMaster = Masters.GetItem(achievement.ItemMasterId);
        }
    }
}
