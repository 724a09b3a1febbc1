/*
 * Kinds of enemy transformation, numbered 0 to 4.
 */
namespace BrateVo.DotRike
{
    public enum EnemyTransformationType
    {
        FloorPopupOnly = 0,
        Internal = 1,
        Partial = 2,
        Random = 3,
        Whole = 4,
    }
}
