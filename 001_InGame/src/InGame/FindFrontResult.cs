/*
 * Result of walking forward: why the search stopped, the last tile reached and the tile before it,
 * plus any character found there.
 */
using System;
using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// 歩いて行った先の探索結果
    /// </summary> 
    public struct FindFrontResult
    {
        public FindFrontResultType Type { get; private set; }

        public Loc DestinationLoc { get; private set; }
        public Loc PrevDestinationLoc { get; private set; }
        /// <summary>
        /// Direction of the final step, from the previous tile to the destination.
        /// </summary>
        public Dir Dir => PrevDestinationLoc.Toward(DestinationLoc);

        public CharacterBase Target { get; private set; }

        public bool IsWallCollided => Type == FindFrontResultType.Wall;

        /// <summary>
        /// Finish and Target give the destination, Wall gives the last tile before the wall, and
        /// any other type also gives the destination.
        /// </summary>
        public Loc FallLoc
        {
            get
            {
                switch (Type)
                {
                    case FindFrontResultType.Finish:
                    case FindFrontResultType.Target:
                        return DestinationLoc;
                    case FindFrontResultType.Wall:
                        return PrevDestinationLoc;
                }

                return DestinationLoc;
            }
        }

        public FindFrontResult(
            FindFrontResultType resultType,
            Loc destinationLoc,
            Loc prevDestinationLoc,
            CharacterBase target = null)
        {
            // Target defaults to null when no character was found.
            this.Type = resultType;
            this.DestinationLoc = destinationLoc;
            this.PrevDestinationLoc = prevDestinationLoc;
            this.Target = target;
        }
    }
}
