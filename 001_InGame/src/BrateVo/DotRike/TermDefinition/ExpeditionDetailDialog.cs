/*
 * Provides the expedition detail texts. The keys are literal strings, so renaming a property
 * leaves its lookup untouched.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class ExpeditionDetailDialog
    {
        public static string NoTicketsRequired => Terms.Get("ExpeditionDetailDialog.NoTicketsRequired");
        public static string RequiredTicketCounts => Terms.Get("ExpeditionDetailDialog.RequiredTicketCounts");
        public static string RequiredTime => Terms.Get("ExpeditionDetailDialog.RequiredTime");
    }
}
