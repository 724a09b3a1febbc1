using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BrateVo.DotRike
{
    /// <summary>
    /// Reads a row of a master kind that has several forms (price, shop row, gallery entry,
    /// unlock condition, option menu, document item) as the class its "Discriminator" value
    /// (an enum name or number) names.
    /// </summary>
    public abstract class DiscriminatedJsonConverter<TBase, TDiscriminator> : JsonConverter<TBase>
        where TBase : class
        where TDiscriminator : struct, Enum
    {
        protected abstract Type GetConcreteType(TDiscriminator discriminator);

        public override TBase Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Null)
            {
                return null;
            }

            using (var document = JsonDocument.ParseValue(ref reader))
            {
                var discriminator = document.RootElement.EnumerateObject()
                    .Where(p => string.Equals(p.Name, "Discriminator", StringComparison.OrdinalIgnoreCase))
                    .Select(p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText())
                    .FirstOrDefault();
                TDiscriminator value;
                var type = discriminator != null && Enum.TryParse(discriminator, true, out value) ? GetConcreteType(value) : null;
                if (type == null)
                {
                    throw new JsonException(string.Format("{0}: unknown Discriminator '{1}'", typeof(TBase).Name, discriminator));
                }
                return (TBase)document.RootElement.Deserialize(type, options);
            }
        }

        public override void Write(Utf8JsonWriter writer, TBase value, JsonSerializerOptions options)
        {
            JsonSerializer.Serialize(writer, value, value.GetType(), options);
        }
    }
}
