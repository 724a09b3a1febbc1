/// <summary>
/// Something that may play sounds: the audio extensions (Play, Stop, FadeOut...) are called on
/// it. Global, since callers in every namespace use it.
/// </summary>
public interface IAudioConsumer
{
}
