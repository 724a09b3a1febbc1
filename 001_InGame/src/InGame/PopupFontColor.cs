namespace InGame
{
    /// <summary>
    /// Colour of a number popping up over a character.
    /// </summary>
    public enum PopupFontColor
    {
        White,
        Red,
        Green,
        Blue,
        Yellow,
    }
}
