/// <summary>
/// The value of an event that carries nothing: its streams send null.
/// </summary>
public sealed class Null
{
    private Null()
    {
    }
}
