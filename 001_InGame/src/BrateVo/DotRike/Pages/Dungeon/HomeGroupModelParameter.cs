using BrateVo.DotRike.Game;
using BrateVo.DotRike.DataModels.Json;
using BrateVo.Mobile.Dungeon.Models.System;

namespace BrateVo.DotRike.Pages.Dungeon
{
    /// <summary>
    /// Arguments for navigating to the home group; AdventureResult is null when no result is
    /// passed.
    /// </summary>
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
