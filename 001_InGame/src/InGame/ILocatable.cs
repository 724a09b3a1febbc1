namespace InGame
{
    /// <summary>
    /// Something that stands on the floor: at one cell, or at the 2x2 cells anchored there when it is a quad.
    /// </summary>
    public interface ILocatable
    {
        Loc Loc { get; }
        bool IsQuad { get; }
    }
}
