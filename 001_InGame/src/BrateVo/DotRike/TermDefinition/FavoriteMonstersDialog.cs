/*
 * Provides the favorite monsters dialog's title, empty-list message and deregistration label, each
 * resolved through Terms.Get on every read.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class FavoriteMonstersDialog
    {
        public static string DeregistrationButtonLabel => Terms.Get("FavoriteMonstersDialog.DeregistrationButtonLabel");
        public static string NoCapturedMonstersMessage => Terms.Get("FavoriteMonstersDialog.NoCapturedMonstersMessage");
        public static string Title => Terms.Get("FavoriteMonstersDialog.Title");
    }
}
