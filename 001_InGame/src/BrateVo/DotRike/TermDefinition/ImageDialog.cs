/*
 * Supplies one trophy title string, looked up on every access.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class ImageDialog
    {
        public static string TitleTrophy => Terms.Get("ImageDialog.TitleTrophy");
    }
}
