namespace InGame
{
    /// <summary>
    /// How a blasting enemy shows itself.
    /// </summary>
    public enum BlastMode
    {
        Silent,
        Alert,
        Active,
    }
}
