/*
 * Kinds of price, gold or medal, numbered 0 and 1.
 */
namespace BrateVo.DotRike
{
    public enum PriceType
    {
        Gold = 0,
        Medal = 1,
    }
}
