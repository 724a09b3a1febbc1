/*
 * Choices after a home item operation; Close is 0.
 */
namespace BrateVo.DotRike
{
    public enum HomeItemOperationResultType
    {
        Close = 0,
        Equip = 1,
        Move = 2,
        Sell = 3,
    }
}
