/*
 * Supplies three gallery names and two texts for unacquired entries. Each is a live lookup, so
 * reloaded masters show on the next read.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class GallerySelectionDialog
    {
        public static string EnemyGallery => Terms.Get("GallerySelectionDialog.EnemyGallery");
        public static string EquipmentGallery => Terms.Get("GallerySelectionDialog.EquipmentGallery");
        public static string ItemGallery => Terms.Get("GallerySelectionDialog.ItemGallery");
        public static string UnacquiredEnemy => Terms.Get("GallerySelectionDialog.UnacquiredEnemy");
        public static string UnacquiredItem => Terms.Get("GallerySelectionDialog.UnacquiredItem");
    }
}
