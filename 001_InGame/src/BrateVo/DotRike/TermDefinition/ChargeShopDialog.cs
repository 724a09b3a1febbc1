/*
 * Supplies the charge shop dialog's texts by fixed key through Terms.Get on each read. The
 * Description and Tab keys come in matching trios for Character, HeadgearPack and Other.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class ChargeShopDialog
    {
        public static string DescriptionCharacter => Terms.Get("ChargeShopDialog.DescriptionCharacter");
        public static string DescriptionHeadgearPack => Terms.Get("ChargeShopDialog.DescriptionHeadgearPack");
        public static string DescriptionOther => Terms.Get("ChargeShopDialog.DescriptionOther");
        /// <summary>
        /// GetRefundMedalsMessageFormat and RefundMedalsMessageFormat are distinct keys, as are the
        /// other Format entries. Each is returned as raw text for the caller to fill.
        /// </summary>
        public static string GetRefundMedalsMessageFormat => Terms.Get("ChargeShopDialog.GetRefundMedalsMessageFormat");
        public static string MedalCountFormat => Terms.Get("ChargeShopDialog.MedalCountFormat");
        public static string RefundMedalsMessageFormat => Terms.Get("ChargeShopDialog.RefundMedalsMessageFormat");
        public static string TabCharacter => Terms.Get("ChargeShopDialog.TabCharacter");
        public static string TabHeadgearPack => Terms.Get("ChargeShopDialog.TabHeadgearPack");
        public static string TabOther => Terms.Get("ChargeShopDialog.TabOther");
        public static string Title => Terms.Get("ChargeShopDialog.Title");
    }
}
