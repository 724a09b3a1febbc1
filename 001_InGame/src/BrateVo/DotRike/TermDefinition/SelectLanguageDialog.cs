/*
 * Supplies the language selection title and its sub text from the term table.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class SelectLanguageDialog
    {
        public static string SubText => Terms.Get("SelectLanguageDialog.SubText");
        public static string Title => Terms.Get("SelectLanguageDialog.Title");
    }
}
