/*
 * Supplies the dungeon confirmation dialog's texts, each fetched by its fixed key through
 * Terms.Get on every read.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class DungeonConfirmationDialog
    {
        public static string HoldingItemsInventoryFormat => Terms.Get("DungeonConfirmationDialog.HoldingItemsInventoryFormat");
        public static string OpenStoreHouse => Terms.Get("DungeonConfirmationDialog.OpenStoreHouse");
        public static string OwnItemsOverCapacityErrorMessage => Terms.Get("DungeonConfirmationDialog.OwnItemsOverCapacityErrorMessage");
        public static string SelectedCharacter => Terms.Get("DungeonConfirmationDialog.SelectedCharacter");
        /// <summary>
        /// SendToStorehouse, its confirm message and its finished message are three separate keys,
        /// so the label, the question and the outcome each get their own wording.
        /// </summary>
        public static string SendToStorehouse => Terms.Get("DungeonConfirmationDialog.SendToStorehouse");
        public static string SendToStorehouseConfirmMessage => Terms.Get("DungeonConfirmationDialog.SendToStorehouseConfirmMessage");
        public static string SendToStorehouseFinishedMessage => Terms.Get("DungeonConfirmationDialog.SendToStorehouseFinishedMessage");
        public static string SortItems => Terms.Get("DungeonConfirmationDialog.SortItems");
    }
}
