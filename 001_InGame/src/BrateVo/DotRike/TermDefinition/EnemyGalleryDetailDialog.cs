/*
 * Exposes the enemy gallery detail texts as properties, each of which looks up a fixed key through
 * Terms.Get. Nothing is cached, so every read reflects the masters loaded at that moment.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class EnemyGalleryDetailDialog
    {
        /// <summary>
        /// CrystalCounts and CrystalCountsFormat are separate keys, so changing one never affects
        /// the other.
        /// </summary>
        public static string CrystalCounts => Terms.Get("EnemyGalleryDetailDialog.CrystalCounts");
        public static string CrystalCountsFormat => Terms.Get("EnemyGalleryDetailDialog.CrystalCountsFormat");
        public static string CrystalDescription => Terms.Get("EnemyGalleryDetailDialog.CrystalDescription");
        public static string FavoriteLimitFormat => Terms.Get("EnemyGalleryDetailDialog.FavoriteLimitFormat");
        public static string KilledCounts => Terms.Get("EnemyGalleryDetailDialog.KilledCounts");
        public static string KilledCountsFormat => Terms.Get("EnemyGalleryDetailDialog.KilledCountsFormat");
        public static string NotDropped => Terms.Get("EnemyGalleryDetailDialog.NotDropped");
        public static string Type => Terms.Get("EnemyGalleryDetailDialog.Type");
    }
}
