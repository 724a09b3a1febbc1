/*
 * Supplies a single retry label, looked up on every read.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class GdprController
    {
        public static string Retry => Terms.Get("GdprController.Retry");
    }
}
