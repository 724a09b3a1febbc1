/*
 * Gives the drama view's one Skip text, fetched through Terms.Get.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class DramaView
    {
        public static string Skip => Terms.Get("DramaView.Skip");
    }
}
