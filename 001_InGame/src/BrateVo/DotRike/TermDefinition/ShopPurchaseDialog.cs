/*
 * Supplies the shop purchase texts: three confirmation formats (plain, with gold and with medals)
 * plus labels for gold, medals held, the purchase buttons and an unlocked character.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class ShopPurchaseDialog
    {
        public static string ConfirmPurchaseFormat => Terms.Get("ShopPurchaseDialog.ConfirmPurchaseFormat");
        public static string ConfirmPurchaseWithGoldFormat => Terms.Get("ShopPurchaseDialog.ConfirmPurchaseWithGoldFormat");
        public static string ConfirmPurchaseWithMedalFormat => Terms.Get("ShopPurchaseDialog.ConfirmPurchaseWithMedalFormat");
        public static string Gold => Terms.Get("ShopPurchaseDialog.Gold");
        public static string PossessionMedal => Terms.Get("ShopPurchaseDialog.PossessionMedal");
        public static string Purchase => Terms.Get("ShopPurchaseDialog.Purchase");
        /// <summary>
        /// Purchase and PurchaseWithCharge are separate keys, so each label is worded on its own.
        /// </summary>
        public static string PurchaseWithCharge => Terms.Get("ShopPurchaseDialog.PurchaseWithCharge");
        public static string UnlockedCharacter => Terms.Get("ShopPurchaseDialog.UnlockedCharacter");
    }
}
