/*
 * Seals and clear marks as bit flags that combine by bitwise OR.
 */
namespace BrateVo.DotRike
{
    [System.Flags]
    public enum SealType
    {
        None = 0,
        Weapon = 1 << 0,
        Shield = 1 << 1,
        Food = 1 << 2,
        Potion = 1 << 3,
        Magic = 1 << 4,
        Wand = 1 << 5,
        MarketContent = 1 << 6,
        Continuation = 1 << 7,
        ItemCursedByGameOver = 1 << 8,
        /// <summary>
        /// Equals 511, bits 0 through 8. The clear marks from bit 16 (65536) up lie outside it.
        /// </summary>
        All = Weapon | Shield | Food | Potion | Magic | Wand | MarketContent | Continuation | ItemCursedByGameOver,
        /// <summary>
        /// Bits 9 to 15 are unnamed, which keeps the seal and clear-mark groups apart.
        /// </summary>
        FirstClear = 1 << 16,
        FullBoost = 1 << 17,
        RaiseDungon = 1 << 18,
        NotDamageClear = 1 << 19,
        NoHealClear = 1 << 20,
        ClearInTenTurn = 1 << 21,
        ClearInFiveTurn = 1 << 22,
        ClearInThreeTurn = 1 << 23,
    }
}
