/*
 * Item kinds as single-bit flags that combine by bitwise OR.
 */
namespace BrateVo.DotRike
{
    [System.Flags]
    public enum ItemIdentificationType
    {
        None = 0,
        Weapon = 1 << 0,
        Shield = 1 << 1,
        Arrow = 1 << 2,
        Food = 1 << 3,
        Gold = 1 << 4,
        Magic = 1 << 5,
        Potion = 1 << 6,
        Wand = 1 << 7,
        Accessory = 1 << 8,
        /// <summary>
        /// Equals 511, all nine bits 0 through 8 set; None (0) means no kind.
        /// </summary>
        All = Weapon | Shield | Arrow | Food | Gold | Magic | Potion | Wand | Accessory,
    }
}
