/*
 * Results of equipping or removing an item; 0 means cursed.
 */
namespace BrateVo.DotRike
{
    public enum EquipResult
    {
        CannotRemoveForCursed = 0,
        Equipped = 1,
        EquippedCursed = 2,
        Removed = 3,
    }
}
