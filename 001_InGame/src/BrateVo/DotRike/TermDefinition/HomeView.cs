/*
 * Supplies the boost start, end, invalid and removal texts, the review request prompt and
 * ToReview. Each is looked up by a literal key whenever it is read.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class HomeView
    {
        public static string BoostEnd => Terms.Get("HomeView.BoostEnd");
        public static string BoostStart => Terms.Get("HomeView.BoostStart");
        public static string ConfirmBoostInvalid => Terms.Get("HomeView.ConfirmBoostInvalid");
        public static string ConfirmRemoveBoost => Terms.Get("HomeView.ConfirmRemoveBoost");
        public static string ConfirmReviewRequest => Terms.Get("HomeView.ConfirmReviewRequest");
        public static string ToReview => Terms.Get("HomeView.ToReview");
    }
}
