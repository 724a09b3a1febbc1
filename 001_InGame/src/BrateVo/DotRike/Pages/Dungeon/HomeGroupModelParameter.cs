/*
 * Carries a navigation type and an optional adventure result. The one-argument constructor sets
 * the result to null, so a result is present only when passed explicitly.
 */
using BrateVo.DotRike.Game;

namespace BrateVo.DotRike.Pages.Dungeon
{
    public struct HomeGroupModelParameter
    {
        public AdventureResult AdventureResult { get; private set; }
        public NavigationType NavigationType { get; private set; }

        public HomeGroupModelParameter(NavigationType navigationType, AdventureResult adventureResult)
        {
            NavigationType = navigationType;
            AdventureResult = adventureResult;
        }

        public HomeGroupModelParameter(NavigationType navigationType)
        {
            AdventureResult = null;
            NavigationType = navigationType;
        }
    }
}
