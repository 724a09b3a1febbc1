/*
 * Builds one shared, frozen set of JSON options and uses it for every read and write. A resolver
 * modifier runs on each object type's contract and gives write access to members and constructors
 * that the default contract leaves closed.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace GeneratedCommon.Serialization.Json
{
    /// <summary>
    /// JSON through System.Text.Json. Names match without regard to case; enums are read from
    /// their names or numbers and written as names; public fields count as members; numbers may
    /// be written as strings. Members whose setter is not public, get-only auto-properties and
    /// read-only fields are filled too, so data classes can keep their state closed; a class
    /// without a parameterless constructor is built through its public constructor whose
    /// parameters match member names.
    /// </summary>
    public class JsonSerializerFactory : ISerializerFactory
    {
        public static JsonSerializerFactory Instance { get; } = new JsonSerializerFactory();

        static readonly JsonSerializerOptions Options = CreateOptions();

        public T DeserializeFromString<T>(string text)
        {
            return JsonSerializer.Deserialize<T>(text, Options);
        }

        public string SerializeToString<T>(T value)
        {
            return JsonSerializer.Serialize(value, Options);
        }

        public static T Deserialize<T>(string text)
        {
            return Instance.DeserializeFromString<T>(text);
        }

        static JsonSerializerOptions CreateOptions()
        {
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                IncludeFields = true,
                AllowTrailingCommas = true,
                ReadCommentHandling = JsonCommentHandling.Skip,
                NumberHandling = JsonNumberHandling.AllowReadingFromString,
                TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { OpenClosedMembers } },
            };
            // With default settings this converter reads enum names and integers, and writes
            // names.
            options.Converters.Add(new JsonStringEnumConverter());
            // Freezing the options lets the single static object be shared between calls without
            // being changed.
            options.MakeReadOnly();
            return options;
        }

        const BindingFlags Instances = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static void OpenClosedMembers(JsonTypeInfo typeInfo)
        {
            // Collections, dictionaries and plain values have no members to open, so only object
            // contracts are touched.
            if (typeInfo.Kind != JsonTypeInfoKind.Object) return;

            // A null CreateObject means the default contract found no public parameterless
            // constructor. A type with any public constructor keeps the library's own handling,
            // and only a type whose constructors are all hidden gets its non-public parameterless
            // one.
            if (typeInfo.CreateObject == null && !typeInfo.Type.IsAbstract && !typeInfo.Type.IsValueType)
            {
                var hasPublicConstructor = typeInfo.Type.GetConstructors().Any();
                var hidden = typeInfo.Type.GetConstructor(Instances, null, Type.EmptyTypes, null);
                if (hidden != null && !hasPublicConstructor)
                {
                    typeInfo.CreateObject = () => hidden.Invoke(null);
                }
            }

            foreach (var property in typeInfo.Properties)
            {
                // Members that already have a setter are left as they are.
                if (property.Set != null) continue;

                switch (property.AttributeProvider)
                {
                    case PropertyInfo info:
                        // The declared-only lookup on the declaring type reaches a private setter
                        // that the inherited view of the property does not expose, and
                        // GetSetMethod(true) accepts non-public setters.
                        var setter = (info.DeclaringType.GetProperty(info.Name, Instances | BindingFlags.DeclaredOnly) ?? info).GetSetMethod(true);
                        if (setter != null)
                        {
                            property.Set = (target, value) => setter.Invoke(target, new[] { value });
                            break;
                        }
                        // Only a property with no setter at all, such as a get-only auto-property,
                        // reaches the backing-field search.
                        var backingField = FindBackingField(info);
                        if (backingField != null)
                        {
                            property.Set = (target, value) => backingField.SetValue(target, value);
                        }
                        break;
                    case FieldInfo field:
                        // Reflection writes the field even when it is read-only.
                        property.Set = (target, value) => field.SetValue(target, value);
                        break;
                }
            }
        }

        static FieldInfo FindBackingField(PropertyInfo property)
        {
            for (var type = property.DeclaringType; type != null; type = type.BaseType)
            {
                // For a property named Id, this looks for a field named <Id>k__BackingField, first
                // on the declaring type and then up through each base type.
                var field = type.GetField("<" + property.Name + ">k__BackingField", Instances | BindingFlags.DeclaredOnly);
                if (field != null) return field;
            }
            return null;
        }
    }
}
