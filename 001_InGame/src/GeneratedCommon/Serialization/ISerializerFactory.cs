namespace GeneratedCommon.Serialization
{
    /// <summary>
    /// Turns objects into text and back; the master data and the saves are read through it.
    /// </summary>
    public interface ISerializerFactory
    {
        T DeserializeFromString<T>(string text);

        string SerializeToString<T>(T value);
    }
}
