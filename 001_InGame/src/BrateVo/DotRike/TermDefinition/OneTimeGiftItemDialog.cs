/*
 * Supplies only the Receive label, resolved through Terms on each read.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class OneTimeGiftItemDialog
    {
        public static string Receive => Terms.Get("OneTimeGiftItemDialog.Receive");
    }
}
