/*
 * Supplies only the selling dialog's title from the term table.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class HomeItemSellingDialog
    {
        public static string Title => Terms.Get("HomeItemSellingDialog.Title");
    }
}
