/*
 * Supplies one authentication failure message, looked up on each read.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class SocialController
    {
        public static string FailedAuthenticate => Terms.Get("SocialController.FailedAuthenticate");
    }
}
