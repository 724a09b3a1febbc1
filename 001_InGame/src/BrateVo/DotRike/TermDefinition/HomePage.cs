/*
 * Supplies the home page texts: navigation labels, expedition status and storehouse messages,
 * server and client time messages, and several format strings. Each property passes a literal key
 * to Terms.Get on every read, so nothing is cached and the texts follow whatever masters Terms
 * holds at that moment.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class HomePage
    {
        /// <summary>
        /// This and the other Format members here are returned exactly as stored, and nothing in
        /// this class substitutes values into them.
        /// </summary>
        public static string AcquiredBreadFormat => Terms.Get("HomePage.AcquiredBreadFormat");
        public static string AdSoldOutCompleteInstantlyFormat => Terms.Get("HomePage.AdSoldOutCompleteInstantlyFormat");
        public static string Baggages => Terms.Get("HomePage.Baggages");
        /// <summary>
        /// ClientTimeIncorrectMessage and ConfirmServerTimeFailedMessage are independent keys, and
        /// a missing one becomes empty rather than failing.
        /// </summary>
        public static string ClientTimeIncorrectMessage => Terms.Get("HomePage.ClientTimeIncorrectMessage");
        public static string CompleteInstantlyAvailableLimit => Terms.Get("HomePage.CompleteInstantlyAvailableLimit");
        public static string ConfirmServerTimeFailedMessage => Terms.Get("HomePage.ConfirmServerTimeFailedMessage");
        public static string CursedItemsCanNotBeEquipped => Terms.Get("HomePage.CursedItemsCanNotBeEquipped");
        public static string Dungeon => Terms.Get("HomePage.Dungeon");
        public static string Expedition => Terms.Get("HomePage.Expedition");
        public static string ExpeditionFinishedMessageFormat => Terms.Get("HomePage.ExpeditionFinishedMessageFormat");
        public static string ExpeditionStatusFinished => Terms.Get("HomePage.ExpeditionStatusFinished");
        public static string ExpeditionStorehouseIsFull => Terms.Get("HomePage.ExpeditionStorehouseIsFull");
        public static string Fairy => Terms.Get("HomePage.Fairy");
        public static string Gold => Terms.Get("HomePage.Gold");
        public static string LackTicketFormat => Terms.Get("HomePage.LackTicketFormat");
        public static string Ranch => Terms.Get("HomePage.Ranch");
        public static string Ranking => Terms.Get("HomePage.Ranking");
        public static string Shop => Terms.Get("HomePage.Shop");
    }
}
