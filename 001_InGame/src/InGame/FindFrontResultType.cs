namespace InGame
{
    /// <summary>
    /// How a walk straight ahead ended.
    /// </summary>
    public enum FindFrontResultType
    {
        /// <summary>The range ran out with the way still free.</summary>
        Destination,
        /// <summary>The walk stopped at the edge of the map.</summary>
        Finish,
        /// <summary>A character stood in the way.</summary>
        Target,
        /// <summary>A wall stood in the way.</summary>
        Wall,
    }
}
