/// <summary>
/// The categories of the game's playlists.
/// </summary>
public static class AudioCategories
{
    public const string SoundEffect = "SoundEffect";

    public const string Bgm = "Bgm";
}
