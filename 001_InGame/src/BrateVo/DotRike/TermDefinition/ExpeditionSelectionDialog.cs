/*
 * Supplies the expedition selection texts, each fetched afresh from Terms on access. A property
 * read before Terms.Masters is set yields an empty string.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class ExpeditionSelectionDialog
    {
        public static string AvailableCounts => Terms.Get("ExpeditionSelectionDialog.AvailableCounts");
        /// <summary>
        /// This is a separate key from AvailableCounts, and it is returned as stored with nothing
        /// filled in.
        /// </summary>
        public static string AvailableCountsFormat => Terms.Get("ExpeditionSelectionDialog.AvailableCountsFormat");
        public static string BuyTicket => Terms.Get("ExpeditionSelectionDialog.BuyTicket");
        public static string TicketCounts => Terms.Get("ExpeditionSelectionDialog.TicketCounts");
        public static string TicketCountsFormat => Terms.Get("ExpeditionSelectionDialog.TicketCountsFormat");
        public static string Title => Terms.Get("ExpeditionSelectionDialog.Title");
    }
}
