/*
 * Serializes records with System.Text.Json but follows Unity's field rules. A type-info modifier
 * swaps each object's properties for its serializable fields. A converter factory writes this
 * assembly's enumerable non-list types as plain objects rather than arrays. The key-based Load and
 * Save wrap the byte-level calls with a file, and every call shares one static options instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

namespace PuzzleMMOServer
{
    /// <summary>
    /// Keeps a record as JSON in Application.persistentDataPath under its key plus extension,
    /// with the fields Unity serializes: public ones and [SerializeField] ones, no properties and
    /// no references to Unity objects.
    /// </summary>
    public static class DataSerializationHelper
    {
        public const string extension = ".dat";

        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { SerializedFieldsOnly } },
            Converters = { new EnumerableRecordConverter() }
        };

        /// <summary>
        /// Default (null for a class) when the key has no file.
        /// </summary>
        public static T Load<T>(string key)
        {
            var path = Path.Combine(Application.persistentDataPath, key + extension);
            return File.Exists(path) ? Load<T>(File.ReadAllBytes(path)) : default;
        }

        public static T Load<T>(byte[] data)
        {
            return JsonSerializer.Deserialize<T>(data, options);
        }

        /// <summary>
        /// Writes the file and returns its bytes.
        /// </summary>
        public static byte[] Save<T>(T data, string key)
        {
            var bytes = JsonSerializer.SerializeToUtf8Bytes(data, options);
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, key + extension), bytes);
            return bytes;
        }

        private static void SerializedFieldsOnly(JsonTypeInfo typeInfo)
        {
            // Only object contracts are rewritten; lists, dictionaries and primitives keep their
            // default handling.
            if (typeInfo.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }

            // Clearing drops the public properties the default resolver found, so the JSON holds
            // only the chosen fields, keyed by field name.
            typeInfo.Properties.Clear();
            foreach (var field in SerializedFields(typeInfo.Type))
            {
                var property = typeInfo.CreateJsonPropertyInfo(field.FieldType, field.Name);
                // Reflection on the field reaches private [SerializeField] fields as well as
                // public ones.
                property.Get = field.GetValue;
                property.Set = field.SetValue;
                typeInfo.Properties.Add(property);
            }
        }

        /// <summary>
        /// Example: a public List&lt;string&gt; is kept; a private field without [SerializeField],
        /// any [NonSerialized] field and a public Sprite are skipped. Private fields declared in a
        /// base class are absent, since GetFields on a type does not return them.
        /// </summary>
        private static IEnumerable<FieldInfo> SerializedFields(Type type) =>
            type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(field =>
                !field.IsDefined(typeof(NonSerializedAttribute)) && !typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType)
                && (field.IsPublic || field.IsDefined(typeof(SerializeField))));

        /// <summary>
        /// Unity writes a record of the game's that is also enumerable (ZoneCollectibles) as an object of its
        /// fields, where System.Text.Json would take it for a list.
        /// </summary>
        private sealed class EnumerableRecordConverter : JsonConverterFactory
        {
            /// <summary>
            /// Arrays and List&lt;T&gt; implement IList, so they fail this test and still serialize
            /// as JSON arrays.
            /// </summary>
            public override bool CanConvert(Type type) => type.Assembly == typeof(EnumerableRecordConverter).Assembly
                && typeof(IEnumerable).IsAssignableFrom(type) && !typeof(IList).IsAssignableFrom(type) && !typeof(IDictionary).IsAssignableFrom(type);

            public override JsonConverter CreateConverter(Type type, JsonSerializerOptions options) =>
                (JsonConverter)Activator.CreateInstance(typeof(Record<>).MakeGenericType(type));

            private sealed class Record<T> : JsonConverter<T>
            {
                public override T Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
                {
                    // The nonPublic flag allows a private parameterless constructor; fields
                    // missing from the JSON keep their constructed values.
                    var record = (T)Activator.CreateInstance(type, true);
                    using var document = JsonDocument.ParseValue(ref reader);
                    foreach (var field in SerializedFields(type))
                    {
                        if (document.RootElement.TryGetProperty(field.Name, out var value))
                        {
                            // Nested values use the same options, so they go through the same
                            // field rules and converter.
                            field.SetValue(record, value.Deserialize(field.FieldType, options));
                        }
                    }
                    return record;
                }

                public override void Write(Utf8JsonWriter writer, T record, JsonSerializerOptions options)
                {
                    writer.WriteStartObject();
                    // GetType writes the fields of the runtime type, which can be a subclass of T.
                    foreach (var field in SerializedFields(record.GetType()))
                    {
                        writer.WritePropertyName(field.Name);
                        JsonSerializer.Serialize(writer, field.GetValue(record), field.FieldType, options);
                    }
                    writer.WriteEndObject();
                }
            }
        }
    }
}
