/*
 * Kinds of expedition character, numbered 0 to 4.
 */
namespace BrateVo.DotRike
{
    public enum ExpeditionCharacterType
    {
        Exception = 0,
        MyCharacter = 1,
        NockW = 2,
        NoviceW = 3,
        Player = 4,
    }
}
