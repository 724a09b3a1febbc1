/*
 * Enemy races, seven values numbered 0 to 6.
 */
namespace BrateVo.DotRike
{
    public enum EnemyType
    {
        Beast = 0,
        DemiHuman = 1,
        Devil = 2,
        Dragon = 3,
        Inorganic = 4,
        Plant = 5,
        Slime = 6,
    }
}
