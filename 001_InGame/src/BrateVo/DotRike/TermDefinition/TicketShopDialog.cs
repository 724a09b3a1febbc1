/*
 * Supplies the ticket shop title and its purchase upper limit message from Terms.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class TicketShopDialog
    {
        public static string TicketPurchaseUpperLimit => Terms.Get("TicketShopDialog.TicketPurchaseUpperLimit");
        public static string Title => Terms.Get("TicketShopDialog.Title");
    }
}
