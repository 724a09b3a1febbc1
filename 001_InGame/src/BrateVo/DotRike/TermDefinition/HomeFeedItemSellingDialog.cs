/*
 * Supplies a single message, resolved through Terms.Get each time it is read.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class HomeFeedItemSellingDialog
    {
        public static string CannotBeSoldItemAreIncluded => Terms.Get("HomeFeedItemSellingDialog.CannotBeSoldItemAreIncluded");
    }
}
