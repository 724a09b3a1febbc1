/*
 * Supplies the expedition progress texts. RemainderTimeFormat comes back exactly as stored, and
 * nothing here substitutes any values into it.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class ExpeditionProgressDialog
    {
        public static string Complete => Terms.Get("ExpeditionProgressDialog.Complete");
        public static string Description => Terms.Get("ExpeditionProgressDialog.Description");
        public static string RemainderTimeFormat => Terms.Get("ExpeditionProgressDialog.RemainderTimeFormat");
    }
}
