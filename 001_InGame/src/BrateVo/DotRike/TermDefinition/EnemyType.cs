/*
 * Gives display names for the seven enemy types. Each is looked up by a literal key on every read,
 * so the text follows whichever term table is loaded.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class EnemyType
    {
        public static string Beast => Terms.Get("EnemyType.Beast");
        public static string DemiHuman => Terms.Get("EnemyType.DemiHuman");
        public static string Devil => Terms.Get("EnemyType.Devil");
        public static string Dragon => Terms.Get("EnemyType.Dragon");
        public static string Inorganic => Terms.Get("EnemyType.Inorganic");
        public static string Plant => Terms.Get("EnemyType.Plant");
        public static string Slime => Terms.Get("EnemyType.Slime");
    }
}
