/*
 * Holds the four texts of ExpBoostDialog, and each property calls Terms.Get with its own literal
 * key.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class ExpBoostDialog
    {
        public static string Description => Terms.Get("ExpBoostDialog.Description");
        public static string Free => Terms.Get("ExpBoostDialog.Free");
        public static string OkButton => Terms.Get("ExpBoostDialog.OkButton");
        public static string SoldOut => Terms.Get("ExpBoostDialog.SoldOut");
    }
}
