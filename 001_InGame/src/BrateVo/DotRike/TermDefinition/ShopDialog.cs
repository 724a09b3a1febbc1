/*
 * Supplies the shop dialog texts: the title, sell and sort labels, empty-list and full-baggage
 * messages, and two buy formats. The format for an item bought just once has a separate key from
 * the ordinary buy format.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class ShopDialog
    {
        public static string BaggageIsFull => Terms.Get("ShopDialog.BaggageIsFull");
        public static string BuyMessageForJustOnceItemFormat => Terms.Get("ShopDialog.BuyMessageForJustOnceItemFormat");
        public static string BuyMessageFormat => Terms.Get("ShopDialog.BuyMessageFormat");
        public static string ListIsEmpty => Terms.Get("ShopDialog.ListIsEmpty");
        public static string Sell => Terms.Get("ShopDialog.Sell");
        public static string SortItems => Terms.Get("ShopDialog.SortItems");
        public static string Title => Terms.Get("ShopDialog.Title");
    }
}
