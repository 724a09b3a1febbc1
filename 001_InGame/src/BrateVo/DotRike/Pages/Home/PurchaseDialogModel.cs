/*
 * Holds what the purchase dialog binds to: the player's product model, the product being bought,
 * and the text formats. It also performs the gold and medal deductions. Gold goes through the
 * instance, which logs an analytics event only when the purchase succeeds. Medals go through a
 * static method, so callers without a dialog model can use it.
 */
using BrateVo.DotRike.Game.Children;
using UnityEngine.Analytics;

namespace BrateVo.DotRike.Pages.Home
{
    public class PurchaseDialogModel : GeneratedCommon.Data.BindableBase
    {
        public ProductModel ProductModel { get; private set; }

        public ProductMaster ProductMaster { get; private set; }

        public string ConfirmationTextFormat { get; private set; }

        public string ResultTextFormat { get; private set; }

        public string DescriptionText { get; private set; }

        /// <summary>
        /// IAP is offered whenever the master's ProductIds is non-null, even if it holds no ids.
        /// </summary>
        public bool CanBuyIAP => ProductMaster.ProductIds != null;

        public int Gold => ProductModel.Gold.Item;

        public int Medal => ProductModel.Medal.Item;

        /// <summary>
        /// Chains to the full constructor with a null description; concatenating null into the
        /// dialog's description adds nothing.
        /// </summary>
        public PurchaseDialogModel(
            ProductModel productModel,
            ProductMaster master,
            string confirmationTextFormat,
            string resultTextFormat) : this(
            productModel, master, confirmationTextFormat,resultTextFormat, null)
        { }

        public PurchaseDialogModel(
            ProductModel productModel,
            ProductMaster master,
            string confirmationTextFormat,
            string resultTextFormat,
            string description)
        {
            ProductModel = productModel;
            ProductMaster = master;
            ConfirmationTextFormat = confirmationTextFormat;
            ResultTextFormat = resultTextFormat;
            DescriptionText = description;
        }

        public bool PurchaseWithGold()
        {
            var result = ProductModel.PurchaseWithGold(ProductMaster);
            if (result)
            {
                Analytics.CustomEvent("PurchaseWithGold " + ProductMaster.Id);
            }
            return result;
        }

        /// <summary>
        /// A non-null master deducts by product; otherwise the bare price is used. No analytics
        /// event is logged here, so medal logging is left to the caller's callback.
        /// </summary>
        public static bool PurchaseWithMedal(ProductModel productModel, ProductMaster master, Price price)
        {
            if (master != null)
            {
                return productModel.PurchaseWithMedal(master);
            }
            else
            {
                return productModel.PurchaseWithMedal(price);
            }
        }
    }
}
