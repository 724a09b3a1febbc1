/*
 * Holds the one term keyed under AdManager, read through Terms.Get.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class AdManager
    {
        public static string NetworkNotReachable => Terms.Get("AdManager.NetworkNotReachable");
    }
}
