/*
 * Supplies the texts of the purchase flow: labels and format strings for buying gold, medals and
 * in-app products, confirmation and completion messages for each purchase kind, and a set of
 * purchase error messages. Each property hands its literal key to Terms.Get on each read, so
 * nothing is cached. While no master repository is set, every property gives an empty string
 * instead of an exception.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class PurchaseDialog
    {
        public static string BuyGoldButtonLabel => Terms.Get("PurchaseDialog.BuyGoldButtonLabel");
        public static string BuyGoldMessageFormat => Terms.Get("PurchaseDialog.BuyGoldMessageFormat");
        /// <summary>
        /// BuyIAP and BuyIAPButtonLabel are distinct keys, so the text and the button label can be
        /// worded differently.
        /// </summary>
        public static string BuyIAP => Terms.Get("PurchaseDialog.BuyIAP");
        public static string BuyIAPButtonLabel => Terms.Get("PurchaseDialog.BuyIAPButtonLabel");
        public static string BuyMedal => Terms.Get("PurchaseDialog.BuyMedal");
        public static string BuyMedalMessageFormat => Terms.Get("PurchaseDialog.BuyMedalMessageFormat");
        public static string CompletedPurchaseAddesMessageFormat => Terms.Get("PurchaseDialog.CompletedPurchaseAddesMessageFormat");
        public static string CompletedPurchaseCharacterMessageFormat => Terms.Get("PurchaseDialog.CompletedPurchaseCharacterMessageFormat");
        public static string CompletedPurchaseExpandMessageFormat => Terms.Get("PurchaseDialog.CompletedPurchaseExpandMessageFormat");
        public static string CompletedPurchaseExpeditionMessageFormat => Terms.Get("PurchaseDialog.CompletedPurchaseExpeditionMessageFormat");
        /// <summary>
        /// The Confirm formats pair by name with the CompletedPurchase formats for the character,
        /// expand and expedition kinds, but each is its own key and is looked up independently.
        /// </summary>
        public static string ConfirmPurchaseCharacterMessageFormat => Terms.Get("PurchaseDialog.ConfirmPurchaseCharacterMessageFormat");
        public static string ConfirmPurchaseExpandMessageFormat => Terms.Get("PurchaseDialog.ConfirmPurchaseExpandMessageFormat");
        public static string ConfirmPurchaseExpeditionMessageFormat => Terms.Get("PurchaseDialog.ConfirmPurchaseExpeditionMessageFormat");
        /// <summary>
        /// From here the members are messages for purchase problems, and those ending in Format are
        /// returned unfilled.
        /// </summary>
        public static string ExistingPurchasePendingMessage => Terms.Get("PurchaseDialog.ExistingPurchasePendingMessage");
        public static string InAppPurchaseNotInirializedErrorMessage => Terms.Get("PurchaseDialog.InAppPurchaseNotInirializedErrorMessage");
        public static string NotEnoughMedalMessage => Terms.Get("PurchaseDialog.NotEnoughMedalMessage");
        public static string PaymentDeclinedMessage => Terms.Get("PurchaseDialog.PaymentDeclinedMessage");
        public static string ProductNotFoundErrorMessageFormat => Terms.Get("PurchaseDialog.ProductNotFoundErrorMessageFormat");
        public static string ProductNotSaleErrorMessageFormat => Terms.Get("PurchaseDialog.ProductNotSaleErrorMessageFormat");
        public static string ProductUnavailableMessage => Terms.Get("PurchaseDialog.ProductUnavailableMessage");
        public static string PurchasingUnavailableMessage => Terms.Get("PurchaseDialog.PurchasingUnavailableMessage");
        public static string SignatureInvalidMessage => Terms.Get("PurchaseDialog.SignatureInvalidMessage");
        public static string UnexpectedPurchaseErrorMessageFormat => Terms.Get("PurchaseDialog.UnexpectedPurchaseErrorMessageFormat");
        public static string UnknownPurchaseErrorMessage => Terms.Get("PurchaseDialog.UnknownPurchaseErrorMessage");
        public static string UserCancelledMessage => Terms.Get("PurchaseDialog.UserCancelledMessage");
        public static string WarningAboutConsumableFormat => Terms.Get("PurchaseDialog.WarningAboutConsumableFormat");
    }
}
