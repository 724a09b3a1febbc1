/*
 * Kinds of damage a blast deals, each pinned to a fixed number.
 */
namespace InGame
{
    public enum BlastDamageType
    {
        Death = 0,
        Hp1 = 1,
        HpHalf = 2,
        Range = 3,
    }
}
