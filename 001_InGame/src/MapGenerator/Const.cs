/*
 * Holds fixed minimum sizes for map layout.
 */
namespace MapGenerator
{
    public class Const
    {
        public const int MinLengthOfSide = 3; //最低縦幅,横幅
        public const int MinDistance = 2; //壁と壁の最低距離
    }
}
