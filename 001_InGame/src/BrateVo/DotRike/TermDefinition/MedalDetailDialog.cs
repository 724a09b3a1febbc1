/*
 * Supplies the medal detail dialog's title, description, GotoShop, MedalMax and SoldOut texts,
 * plus a remaining-time format returned as stored. The keys are literal, so renaming members keeps
 * the lookups intact.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class MedalDetailDialog
    {
        public static string Description => Terms.Get("MedalDetailDialog.Description");
        public static string GotoShop => Terms.Get("MedalDetailDialog.GotoShop");
        public static string MedalMax => Terms.Get("MedalDetailDialog.MedalMax");
        public static string RemainingTimeFormat => Terms.Get("MedalDetailDialog.RemainingTimeFormat");
        public static string SoldOut => Terms.Get("MedalDetailDialog.SoldOut");
        public static string Title => Terms.Get("MedalDetailDialog.Title");
    }
}
