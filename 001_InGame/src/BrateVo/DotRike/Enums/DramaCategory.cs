/*
 * Drama groups; DramaManager.Play passes the number to the masters' GetDrama.
 */
namespace BrateVo.DotRike
{
    public enum DramaCategory
    {
        Expedition = 0,
        Gameover = 1,
        General = 2,
        Help = 3,
        HomePageEsuna = 4,
        HomePageFairyBreadGift = 5,
        Trophy = 6,
    }
}
