/*
 * Kinds of character, with home versions kept apart from dungeon ones.
 */
namespace InGame
{
    public enum CharacterType
    {
        Enemy = 0,
        HomeEnemy = 1,
        HomeNpc = 2,
        HomePlayer = 3,
        Npc = 4,
        Player = 5,
    }
}
