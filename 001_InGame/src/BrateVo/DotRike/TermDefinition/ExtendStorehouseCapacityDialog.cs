/*
 * Supplies one storehouse capacity error message, looked up by a fixed key.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class ExtendStorehouseCapacityDialog
    {
        public static string StorehouseCapacityMaxErrorMessage => Terms.Get("ExtendStorehouseCapacityDialog.StorehouseCapacityMaxErrorMessage");
    }
}
