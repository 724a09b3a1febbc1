/*
 * Supplies the movie reward confirmation dialog's texts through Terms.Get. ConfirmFormat and
 * ResultTextFormat come back raw for callers to fill, while Free and Description are used as they
 * are.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class ConfirmWatchMovieRewardDialog
    {
        public static string ConfirmFormat => Terms.Get("ConfirmWatchMovieRewardDialog.ConfirmFormat");
        public static string Description => Terms.Get("ConfirmWatchMovieRewardDialog.Description");
        public static string Free => Terms.Get("ConfirmWatchMovieRewardDialog.Free");
        public static string ResultTextFormat => Terms.Get("ConfirmWatchMovieRewardDialog.ResultTextFormat");
    }
}
