/*
 * Supplies the adventure result selection dialog's texts. Each property passes its fixed key to
 * Terms.Get on every read and stores nothing.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class AdventureResultSelectionDialog
    {
        public static string ClearTimeTitle => Terms.Get("AdventureResultSelectionDialog.ClearTimeTitle");
        public static string History => Terms.Get("AdventureResultSelectionDialog.History");
        public static string MyClearTime => Terms.Get("AdventureResultSelectionDialog.MyClearTime");
        public static string MyScore => Terms.Get("AdventureResultSelectionDialog.MyScore");
        public static string NoAdventureResultsFoundMessage => Terms.Get("AdventureResultSelectionDialog.NoAdventureResultsFoundMessage");
        public static string OutsideTheRanking => Terms.Get("AdventureResultSelectionDialog.OutsideTheRanking");
        /// <summary>
        /// RankingFormat, like the other Format keys here, comes back as raw text, and filling in
        /// its values is left to the caller.
        /// </summary>
        public static string RankingFormat => Terms.Get("AdventureResultSelectionDialog.RankingFormat");
        public static string Title => Terms.Get("AdventureResultSelectionDialog.Title");
    }
}
