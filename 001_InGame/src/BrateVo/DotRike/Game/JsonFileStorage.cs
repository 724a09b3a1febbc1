/*
 * Reads, writes and deletes one named JSON file in an IStorage folder, turning the object into
 * text and back through the given serializer. Read goes through Deserialize, so any text from
 * which the serializer gives no object is refused with InvalidDataException.
 */
using System.IO;
using System.Text;
using GeneratedCommon.Serialization;
using WelneLio.Storage;

namespace BrateVo.DotRike.Game
{
    /// <summary>
    /// One JSON file in a storage folder.
    /// </summary>
    public class JsonFileStorage<T> where T : class
    {
        readonly IStorage _folder;
        readonly string _name;
        readonly ISerializerFactory _serializer;

        public JsonFileStorage(IStorage folder, string name, ISerializerFactory serializer)
        {
            _folder = folder;
            _name = name;
            _serializer = serializer;
        }

        public bool Exists()
        {
            return _folder.Exists(_name);
        }

        public void Save(T data)
        {
            var text = _serializer.SerializeToString(data);
            // The file is written as UTF-8 without a byte-order mark. Disposing the writer also
            // disposes the stream from OpenWrite.
            using (var writer = new StreamWriter(_folder.OpenWrite(_name), new UTF8Encoding(false)))
            {
                writer.Write(text);
            }
        }

        /// <summary>
        /// Throws when the file is missing or unreadable.
        /// </summary>
        public T Read()
        {
            // Encoding.UTF8 here also reads a file that begins with a byte-order mark, because
            // StreamReader detects and skips it.
            using (var reader = new StreamReader(_folder.OpenRead(_name), Encoding.UTF8))
            {
                return Deserialize(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// Throws when the text is not a T.
        /// </summary>
        public T Deserialize(string text)
        {
            var data = _serializer.DeserializeFromString<T>(text);
            if (data == null)
            {
                throw new InvalidDataException(_name + " holds no data.");
            }
            return data;
        }

        public void Delete()
        {
            _folder.Delete(_name);
        }
    }
}
