/// <summary>
/// Something that may play drama scenes. Global, since callers name it as global::IDramaConsumer.
/// </summary>
public interface IDramaConsumer
{
}
