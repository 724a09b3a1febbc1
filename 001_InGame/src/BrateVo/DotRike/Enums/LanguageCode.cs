/*
 * Languages: en and ja alias English 1 and Japanese 2; 0 unnamed.
 */
namespace BrateVo.DotRike
{
    public enum LanguageCode
    {
        English = 1,
        Japanese = 2,
        en = English,
        ja = Japanese,
        ko = 3,
        zh = 4,
    }
}
