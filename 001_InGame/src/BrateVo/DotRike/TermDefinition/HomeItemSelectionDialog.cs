/*
 * Supplies the texts of the item selection dialog: its baggage and storehouse tabs, moving items
 * between them, sorting, select-all and storehouse expansion. Every property is a fresh Terms.Get
 * call, so no value is cached here.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class HomeItemSelectionDialog
    {
        public static string AllSelect => Terms.Get("HomeItemSelectionDialog.AllSelect");
        public static string BaggageTab => Terms.Get("HomeItemSelectionDialog.BaggageTab");
        public static string ConfirmStorehouseExtension => Terms.Get("HomeItemSelectionDialog.ConfirmStorehouseExtension");
        public static string ExpandStorehouse => Terms.Get("HomeItemSelectionDialog.ExpandStorehouse");
        public static string ListHeader => Terms.Get("HomeItemSelectionDialog.ListHeader");
        public static string MoveToBaggage => Terms.Get("HomeItemSelectionDialog.MoveToBaggage");
        public static string MoveToStorehouse => Terms.Get("HomeItemSelectionDialog.MoveToStorehouse");
        public static string Sort => Terms.Get("HomeItemSelectionDialog.Sort");
        /// <summary>
        /// StorageCountOfBaggage and StorageCountOfStorehouse use distinct keys, so the two texts
        /// are edited independently in the term data.
        /// </summary>
        public static string StorageCountOfBaggage => Terms.Get("HomeItemSelectionDialog.StorageCountOfBaggage");
        public static string StorageCountOfStorehouse => Terms.Get("HomeItemSelectionDialog.StorageCountOfStorehouse");
        public static string StorehouseTab => Terms.Get("HomeItemSelectionDialog.StorehouseTab");
        public static string Title => Terms.Get("HomeItemSelectionDialog.Title");
    }
}
