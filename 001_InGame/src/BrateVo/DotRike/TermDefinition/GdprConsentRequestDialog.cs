/*
 * Supplies the GDPR consent request description and its Agree label from the term table.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class GdprConsentRequestDialog
    {
        public static string Agree => Terms.Get("GdprConsentRequestDialog.Agree");
        public static string Description => Terms.Get("GdprConsentRequestDialog.Description");
    }
}
