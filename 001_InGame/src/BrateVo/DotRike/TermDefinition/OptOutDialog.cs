/*
 * Supplies the OptOut label and a description format returned without substitution.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class OptOutDialog
    {
        public static string DescriptionFormat => Terms.Get("OptOutDialog.DescriptionFormat");
        public static string OptOut => Terms.Get("OptOutDialog.OptOut");
    }
}
