/*
 * Supplies the single Watch label, resolved through Terms.Get on each read.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class MedalDetailButtonContent
    {
        public static string Watch => Terms.Get("MedalDetailButtonContent.Watch");
    }
}
