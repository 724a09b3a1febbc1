// Stand-in for the Unity engine: UnityEngine.JsonUtility, handed on to System.Text.Json with the engine's rules:
// public fields and [SerializeField] private fields (not properties, not [NonSerialized] or readonly fields,
// no dictionaries or delegates), enums as numbers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions s_Options = CreateOptions(false);

        private static JsonSerializerOptions CreateOptions(bool pretty)
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(UseSerializedFields);
            return new JsonSerializerOptions
            {
                TypeInfoResolver = resolver,
                WriteIndented = pretty,
                IncludeFields = true,
            };
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var seen = new HashSet<string>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    {
                        continue;
                    }
                    var ft = f.FieldType;
                    if (typeof(Delegate).IsAssignableFrom(ft) || typeof(IDictionary).IsAssignableFrom(ft) || typeof(Object).IsAssignableFrom(ft) ||
                        ft.IsPointer)
                    {
                        continue;
                    }
                    if (seen.Add(f.Name))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static void UseSerializedFields(JsonTypeInfo typeInfo)
        {
            if (typeInfo.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            var type = typeInfo.Type;
            typeInfo.Properties.Clear();
            foreach (var field in SerializedFields(type))
            {
                var f = field;
                var p = typeInfo.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = o => f.GetValue(o);
                p.Set = (o, v) => f.SetValue(o, v);
                typeInfo.Properties.Add(p);
            }
            if (typeInfo.CreateObject == null && !type.IsAbstract && !type.IsInterface)
            {
                typeInfo.CreateObject = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? () => Activator.CreateInstance(type, true)
                    : () => RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        /// <summary>Sets the fields that the JSON names; the others keep their values.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null)
            {
                return;
            }
            using (var doc = JsonDocument.Parse(json))
            {
                foreach (var f in SerializedFields(objectToOverwrite.GetType()))
                {
                    if (doc.RootElement.TryGetProperty(f.Name, out var element))
                    {
                        f.SetValue(objectToOverwrite, element.Deserialize(f.FieldType, s_Options));
                    }
                }
            }
        }
    }
}
