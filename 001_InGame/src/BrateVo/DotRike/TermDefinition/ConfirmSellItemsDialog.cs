/*
 * Supplies the sell confirmation dialog's texts, including a separate ConfirmEquipped key, each
 * fetched through Terms.Get on every read.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class ConfirmSellItemsDialog
    {
        public static string ConfirmEquipped => Terms.Get("ConfirmSellItemsDialog.ConfirmEquipped");
        public static string Description => Terms.Get("ConfirmSellItemsDialog.Description");
        public static string TotalSellingPrice => Terms.Get("ConfirmSellItemsDialog.TotalSellingPrice");
    }
}
