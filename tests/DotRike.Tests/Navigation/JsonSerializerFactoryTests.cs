/*
 * These tests read JSON into types whose members have private, protected or no setters, or are set
 * only through a constructor, and then round-trip through SerializeToString. They use the static
 * Deserialize, the shared Instance and a new JsonSerializerFactory. The lowercase JSON names must
 * map onto the PascalCase properties, and the enum must be read from its name.
 */
using System.Collections.Generic;
using GeneratedCommon.Serialization.Json;
using Xunit;

namespace DotRike.Tests.Navigation
{
    public class JsonSerializerFactoryTests
    {
        public enum Kind
        {
            Plain,
            Rare,
        }

        public class ClosedData
        {
            public int Id { get; private set; }
            /// <summary>
            /// Name has neither a setter nor a constructor, so the reader can only fill it without
            /// going through a setter.
            /// </summary>
            public string Name { get; }
            public Kind Kind { get; protected set; }
            /// <summary>
            /// Values is get-only but starts with a list, so its elements are added to that list.
            /// </summary>
            public List<int> Values { get; } = new List<int>();
            public Dictionary<string, int> Counts { get; private set; }
            public int[] Floors { get; private set; }
        }

        public class BuiltData
        {
            public int Id { get; }
            public string Name { get; }

            /// <summary>
            /// BuiltData has no setters at all, so its values must come through this constructor's
            /// parameters.
            /// </summary>
            public BuiltData(int id, string name)
            {
                Id = id;
                Name = name;
            }
        }

        [Fact]
        public void ReadsDataWhoseMembersAreClosedOrSetByTheConstructor_AndWritesItBack()
        {
            // Kind is written as the name "Rare", not as its number.
            var json = "{\"id\":3,\"name\":\"slime\",\"kind\":\"Rare\",\"values\":[1,2],\"counts\":{\"a\":4},\"floors\":[5]}";

            var data = JsonSerializerFactory.Deserialize<ClosedData>(json);
            Assert.Equal(3, data.Id);
            Assert.Equal("slime", data.Name);
            Assert.Equal(Kind.Rare, data.Kind);
            Assert.Equal(new[] { 1, 2 }, data.Values);
            Assert.Equal(4, data.Counts["a"]);
            Assert.Equal(new[] { 5 }, data.Floors);

            var again = JsonSerializerFactory.Instance.DeserializeFromString<ClosedData>(JsonSerializerFactory.Instance.SerializeToString(data));
            // After the round trip the enum and the list must survive, so the writer emits data
            // that this same reader accepts.
            Assert.Equal(Kind.Rare, again.Kind);
            Assert.Equal(new[] { 1, 2 }, again.Values);

            var built = new JsonSerializerFactory().DeserializeFromString<BuiltData>("{\"Id\":7,\"Name\":\"bat\"}");
            Assert.Equal(7, built.Id);
            Assert.Equal("bat", built.Name);
        }
    }
}
