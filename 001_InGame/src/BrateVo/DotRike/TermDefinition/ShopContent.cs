/*
 * Supplies one Limited label, looked up on each read.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class ShopContent
    {
        public static string Limited => Terms.Get("ShopContent.Limited");
    }
}
