/*
 * Supplies the sealed detail dialog's title and one description for each sealed category:
 * continuation, crystal, food, magic, potion, shield, wand and weapon. Each description has its
 * own key, so adding a category needs a new property and a matching term entry, or the new text
 * reads empty.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class SealedDetailDialog
    {
        public static string SealedContinuationDescription => Terms.Get("SealedDetailDialog.SealedContinuationDescription");
        public static string SealedCrystalDescription => Terms.Get("SealedDetailDialog.SealedCrystalDescription");
        public static string SealedFoodDescription => Terms.Get("SealedDetailDialog.SealedFoodDescription");
        public static string SealedMagicDescription => Terms.Get("SealedDetailDialog.SealedMagicDescription");
        public static string SealedPotionDescription => Terms.Get("SealedDetailDialog.SealedPotionDescription");
        public static string SealedShieldDescription => Terms.Get("SealedDetailDialog.SealedShieldDescription");
        public static string SealedWandDescription => Terms.Get("SealedDetailDialog.SealedWandDescription");
        public static string SealedWeaponDescription => Terms.Get("SealedDetailDialog.SealedWeaponDescription");
        public static string Title => Terms.Get("SealedDetailDialog.Title");
    }
}
