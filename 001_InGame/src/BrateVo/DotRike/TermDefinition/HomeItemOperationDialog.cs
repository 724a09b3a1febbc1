/*
 * Holds one format string, returned unfilled just as the term table stores it.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class HomeItemOperationDialog
    {
        public static string CannotSellFormat => Terms.Get("HomeItemOperationDialog.CannotSellFormat");
    }
}
