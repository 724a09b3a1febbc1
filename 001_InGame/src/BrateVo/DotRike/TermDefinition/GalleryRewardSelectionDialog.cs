/*
 * Looks up the gallery reward selection title and detail text by literal key.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class GalleryRewardSelectionDialog
    {
        public static string Detail => Terms.Get("GalleryRewardSelectionDialog.Detail");
        public static string Title => Terms.Get("GalleryRewardSelectionDialog.Title");
    }
}
