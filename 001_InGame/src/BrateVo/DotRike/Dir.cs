namespace BrateVo.DotRike
{
    /// <summary>
    /// The eight facings, numbered clockwise from north (0..7), and None for a character that faces nowhere.
    /// Several spellings name the same facing; replays pack the number in 8 bits.
    /// </summary>
    public enum Dir
    {
        North = 0,
        NorthEast = 1,
        East = 2,
        SouthEast = 3,
        South = 4,
        SouthWest = 5,
        West = 6,
        NorthWest = 7,
        None = 8,

        N = North,
        U = North,
        Up = North,
        UP = North,
        DIR_UP = North,

        NE = NorthEast,
        UR = NorthEast,
        UpRight = NorthEast,
        RightUp = NorthEast,
        UP_RIGHT = NorthEast,
        DIR_RIGHT_UP = NorthEast,

        E = East,
        R = East,
        Right = East,
        RIGHT = East,

        SE = SouthEast,
        DR = SouthEast,
        DownRight = SouthEast,
        RightDown = SouthEast,
        DOWN_RIGHT = SouthEast,

        S = South,
        D = South,
        Down = South,
        DOWN = South,
        DIR_DOWN = South,
        /// <summary>Facing the viewer.</summary>
        Front = South,

        SW = SouthWest,
        DL = SouthWest,
        DownLeft = SouthWest,
        LeftDown = SouthWest,
        BottomLeft = SouthWest,
        DOWN_LEFT = SouthWest,

        W = West,
        L = West,
        Left = West,
        LEFT = West,

        NW = NorthWest,
        UL = NorthWest,
        UpLeft = NorthWest,
        LeftUp = NorthWest,
        TopLeft = NorthWest,
        UP_LEFT = NorthWest,
    }
}
