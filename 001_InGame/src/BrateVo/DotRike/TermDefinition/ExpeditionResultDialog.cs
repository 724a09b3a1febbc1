/*
 * Gives the expedition result dialog its title and item message from the term table.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class ExpeditionResultDialog
    {
        public static string AcquireItemMessage => Terms.Get("ExpeditionResultDialog.AcquireItemMessage");
        public static string Title => Terms.Get("ExpeditionResultDialog.Title");
    }
}
