/*
 * Creates the stairs sprite at a floor Loc's world position and wraps it in FieldStairs.
 */
namespace InGame
{
    public static class FieldStairsFactory
    {
        public static FieldStairs Create(Loc loc)
        {
            var ssStairs = SSStairs.Create(loc.ToPosition());
            return new FieldStairs(ssStairs);
        }
    }
}
