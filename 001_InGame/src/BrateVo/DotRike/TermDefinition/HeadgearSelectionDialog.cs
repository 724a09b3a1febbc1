/*
 * Holds one confirmation format string, returned as stored without substitution.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class HeadgearSelectionDialog
    {
        public static string ConfirmRemoveFormat => Terms.Get("HeadgearSelectionDialog.ConfirmRemoveFormat");
    }
}
