/*
 * Lists the map locations an object occupies: its single Loc, or, for a quad, the locations from
 * Loc.Quad().
 */
using System.Collections.Generic;

namespace InGame
{
    public static class LocatableExtensions
    {
        public static IEnumerable<Loc> GetLocs(this ILocatable locatable)
        {
            if (!locatable.IsQuad)
            {
                yield return locatable.Loc;
                yield break;
            }

            foreach (var l in locatable.Loc.Quad())
                yield return l;
        }
    }
}
