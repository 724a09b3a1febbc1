/*
 * Builds the data for a gallery selection dialog by merging this run's achievements with the
 * stored gallery record, for each gallery master of the chosen type. The constructor stores its
 * dependencies, creates the ordered content models, and works out an unlocked count and, for
 * enemies, a crystal count. Two public static helpers, GetTotalEnemyAchievement and
 * GetGalleryProgress, reuse the same merge logic. That lets other screens get totals without
 * building a model. When no dungeon recorder is given, this run is treated as empty and only the
 * stored record counts.
 */
using System.Collections.Generic;
using System.Linq;
using WelneLio;
using WelneLio.Common;
using WelneLio.ComponentModel;
using WelneLio.Inventories;
using BrateVo.DotRike.Game.Children;

namespace BrateVo.DotRike.Pages
{
    public class GallerySelectionDialogModel : DisposeOnDetachingBindableBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GallerySelectionDialogModel(
            GalleryMasterType type,
            InGame.DungeonAchievementRecorder dungeonAchievementRecorder,
            GalleryModel galleryModel,
            MasterRepository masters)
        {
            // These fields must be set before CreateContentModels runs, because its lambdas read
            // them.
            _dungeonAchievementRecorder = dungeonAchievementRecorder;
            _galleryModel = galleryModel;
            _masters = masters;

            GalleryType = type;
            // ToArray runs the lazy query now, so every achievement is merged once, at
            // construction.
            ContentModels = CreateContentModels(type).ToArray();

            // Unlocked entries over all entries; for example, 3 killed enemies out of 10 give
            // 3/10.
            Count = new Fraction<int>(ContentModels.Where(x => x.IsUnlocked).Count(), ContentModels.Length);

            if (type == GalleryMasterType.Enemy)
            {
                // Only enemies that can drop crystals count toward the crystal total; for example,
                // with 4 such enemies, 1 of which has dropped a crystal, the result is 1/4.
                var isDropCrystalContentModels = ContentModels.OfType<EnemyGallerySelectionContentModel>()
                    .Where(x => x.IsDropCrystal).ToArray();
                var acquiredCount = isDropCrystalContentModels.Count(x => x.IsAcquiredCrystal);
                CrystalCount = new Fraction<int>(acquiredCount, isDropCrystalContentModels.Length);
            }
        }

        /// <summary>
        /// 獲得済みの記録数と総アイテム数
        /// </summary>
        public Fraction<int> Count { get; private set; }

        /// <summary>
        /// クリスタルコンプリート数と総アイテム数
        /// </summary>
        public Fraction<int> CrystalCount { get; private set; }

        public GallerySelectionContentModelBase[] ContentModels { get; private set; }

        public GalleryMasterType GalleryType { get; private set; }

        //ギャラリー選択コンテンツ群を作成
        IEnumerable<GallerySelectionContentModelBase> CreateContentModels(GalleryMasterType type)
        {
            // An unknown type falls through to the enemy gallery. Each branch orders the masters
            // by Order and numbers them from 0 in that order, which gives the Index the dialog
            // relies on.
            switch (type)
            {
                case GalleryMasterType.Enemy:
                default:
                    return _masters.Gallery.Items.OfType<GalleryMasterEnemy>().OrderBy(x => x.Order)
                        .Select((x, index) =>
                        {
                            var thisGame = GetTotalEnemyAchievement(_galleryModel, _dungeonAchievementRecorder, x);

                            return (GallerySelectionContentModelBase)new EnemyGallerySelectionContentModel(index, thisGame);
                        });

                case GalleryMasterType.Item:
                    return _masters.Gallery.Items.OfType<GalleryMasterItem>().OrderBy(x => x.Order)
                        .Select((x, index) =>
                        {
                            var thisGame = GetTotalItemAchievement(_galleryModel, _dungeonAchievementRecorder, x);

                            return (GallerySelectionContentModelBase)new ItemGallerySelectionContentModel(index, thisGame);
                        });

                case GalleryMasterType.Equipment:
                    return _masters.Gallery.Items.OfType<GalleryMasterEquipment>().OrderBy(x => x.Order)
                        .Select((x, index) =>
                        {
                            var thisGame = GetTotalItemAchievement(_galleryModel, _dungeonAchievementRecorder, x);

                            return (GallerySelectionContentModelBase)new ItemGallerySelectionContentModel(index, thisGame);
                        });
            }
        }

        /// <summary>
        /// 実績の記録と今回分の実績
        /// </summary>
        public static GalleryAchievementEnemy GetTotalEnemyAchievement(GalleryModel galleryModel, InGame.DungeonAchievementRecorder dungeonAchievementRecorder, GalleryMasterEnemy galleryMaster)
        {
            // The returned object is this run's achievement, and the past totals are added onto it
            // in place.
            var thisGame = GetAchievementEnemyFromRecorder(galleryModel, dungeonAchievementRecorder, galleryMaster);

            // The stored record is looked up by the gallery master's Id; when there is none, this
            // run's values stand alone.
            var pastAchievement = (GalleryAchievementEnemy)galleryModel.GalleryAchievements.GetItem(galleryMaster.Id.ToIdentity());
            if (pastAchievement != null)
            {
                // Counts add up across runs: 4 past kills plus 2 this run gives 6, and tamed is
                // true if it was true in either.
                thisGame.KilledCount += pastAchievement.KilledCount;
                thisGame.CrystalDroppedCount += pastAchievement.CrystalDroppedCount;
                thisGame.IsTamed = (pastAchievement.IsTamed ?? false) || (thisGame.IsTamed ?? false);
            }

            return thisGame;
        }

        /// <summary>
        /// ギャラリーごとのコンプリート数表示
        /// </summary>
        public static Fraction<int> GetGalleryProgress(
            MasterRepository masters,
            GalleryModel galleryModel,
            InGame.DungeonAchievementRecorder dungeonAchievementRecorder,
            GalleryMasterType type)
        {
            // Unlike Count in the constructor, this total gives an enemy two slots when it can
            // drop a crystal, one for the kill and one for the crystal.
            var totalCount = 0;
            var acquiredCount = 0;
            var galleryMasters = masters.Gallery.Items;

            foreach (var galleryMaster in galleryMasters)
            {
                // Masters of other gallery types are skipped before they are counted.
                if (galleryMaster.Discriminator != type)
                    continue;

                totalCount++;

                switch (type)
                {
                    case GalleryMasterType.Enemy:
                    default:
                        {
                            // Only the first linked enemy master decides whether a crystal slot
                            // exists.
                            var enemyMaster = ((GalleryMasterEnemy)galleryMaster).EnemyMaster.First();

                            //クリスタルが配置されている敵ならば、合計数を増やす
                            if (enemyMaster.IsDropCrystal)
                            {
                                // For example, 5 enemies, 2 of which can drop crystals, give a
                                // total of 7; an enemy killed once that has also dropped a crystal
                                // adds 2 acquired.
                                totalCount++;
                            }

                            var thisGame = GetTotalEnemyAchievement(galleryModel, dungeonAchievementRecorder, (GalleryMasterEnemy)galleryMaster);
                            if (thisGame.KilledCount > 0)
                            {
                                acquiredCount++;
                            }

                            if (thisGame.CrystalDroppedCount > 0)
                            {
                                acquiredCount++;
                            }
                            break;
                        }
                    case GalleryMasterType.Item:
                        {
                            var thisGame = GetTotalItemAchievement(galleryModel, dungeonAchievementRecorder, (GalleryMasterItem)galleryMaster);
                            // Here continue moves on to the next master; the entry was already
                            // added to the total, so it just adds nothing to the acquired count.
                            if (!thisGame.IsAcquired)
                                continue;

                            acquiredCount++;
                            break;
                        }
                    case GalleryMasterType.Equipment:
                        {
                            var thisGame = GetTotalItemAchievement(galleryModel, dungeonAchievementRecorder, (GalleryMasterEquipment)galleryMaster);
                            if (thisGame.IsAcquired)
                            {
                                acquiredCount++;
                            }
                            break;
                        }
                }
            }
            // Acquired slots over total slots for the requested type; with no matching masters
            // this gives 0/0.
            return new Fraction<int>(acquiredCount, totalCount);
        }

        /// <summary>
        /// 記録された実績
        /// </summary>
        static GalleryAchievementEnemy GetAchievementEnemyFromRecorder(GalleryModel galleryModel, InGame.DungeonAchievementRecorder dungeonAchievementRecorder, GalleryMasterEnemy galleryMaster)
        {
            //他部屋からの参照時
            if (dungeonAchievementRecorder == null)
            {
                // Builds a zeroed, untamed achievement, so the merge in GetTotalEnemyAchievement
                // returns only the stored counts.
                return galleryModel.CreateGalleryAchievementEnemy(galleryMaster.EnemyMasterId, 0, 0, false);
            }
            return dungeonAchievementRecorder.GetEnemyAchievement(galleryMaster);
        }

        /// <summary>
        /// 記録された実績
        /// </summary>
        static GalleryAchievementItem GetTotalItemAchievement(GalleryModel galleryModel, InGame.DungeonAchievementRecorder dungeonAchievementRecorder, GalleryMaster galleryMaster)
        {
            //敵以外のギャラリーアイテムはいったん今ゲームでのデータ抽出
            var thisGame = GetAchievementItemFromRecorder(galleryModel, dungeonAchievementRecorder, galleryMaster);

            //一度でも入手ができている場合は、better表示
            var pastAchievement = (GalleryAchievementItem)galleryModel.GalleryAchievements.GetItem(galleryMaster.Id.ToIdentity());
            // Any stored record at all marks the entry as acquired, whatever this run recorded.
            if (pastAchievement != null)
            {
                thisGame.IsAcquired = true;
            }

            return thisGame;
        }

        /// <summary>
        /// 記録された実績
        /// </summary>
        static GalleryAchievementItem GetAchievementItemFromRecorder(GalleryModel galleryModel, InGame.DungeonAchievementRecorder dungeonAchievementRecorder, GalleryMaster galleryMaster)
        {
            //他部屋からの参照時
            if (dungeonAchievementRecorder == null)
            {
                // Builds an achievement that is not acquired, which leaves the decision to the
                // stored record.
                return galleryModel.CreateGalleryAchievementItem(galleryMaster, false);
            }
            return dungeonAchievementRecorder.GetItemAchievement(galleryMaster);
        }

        /// <summary>
        /// Set once in the constructor and read by CreateContentModels while the content array is
        /// built.
        /// </summary>
        InGame.DungeonAchievementRecorder _dungeonAchievementRecorder;
        GalleryModel _galleryModel;
        MasterRepository _masters;
    }
}
