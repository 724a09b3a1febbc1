/*
 * Supplies the support menu texts: the title, the FAQ label, three problem category button labels,
 * three numbered mail templates and a user info format. Each property is a fresh Terms.Get call.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class SupportMenuDialog
    {
        public static string Faq => Terms.Get("SupportMenuDialog.Faq");
        public static string GameRelatedProblemButtonLabel => Terms.Get("SupportMenuDialog.GameRelatedProblemButtonLabel");
        public static string InGamePurchaseRelatedProblemButtonLabel => Terms.Get("SupportMenuDialog.InGamePurchaseRelatedProblemButtonLabel");
        /// <summary>
        /// MailTemplate1 to MailTemplate3 are three independent keys, and nothing here joins them
        /// or fixes their order.
        /// </summary>
        public static string MailTemplate1 => Terms.Get("SupportMenuDialog.MailTemplate1");
        public static string MailTemplate2 => Terms.Get("SupportMenuDialog.MailTemplate2");
        public static string MailTemplate3 => Terms.Get("SupportMenuDialog.MailTemplate3");
        public static string OpinionAndRequestButtonLabel => Terms.Get("SupportMenuDialog.OpinionAndRequestButtonLabel");
        public static string Title => Terms.Get("SupportMenuDialog.Title");
        public static string UserInfoFormat => Terms.Get("SupportMenuDialog.UserInfoFormat");
    }
}
