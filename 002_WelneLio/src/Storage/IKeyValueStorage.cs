namespace WelneLio.Storage
{
    /// <summary>
    /// Text values by key.
    /// </summary>
    public interface IKeyValueStorage
    {
        /// <summary>
        /// The value, or null when the key has none.
        /// </summary>
        string Read(string key);

        void Write(string key, string value);
    }
}
