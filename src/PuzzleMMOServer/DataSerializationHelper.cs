using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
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
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { SerializedFieldsOnly } }
        };

        /// <summary>
        /// Default (null for a class) when the key has no file or the file can't be read.
        /// </summary>
        public static T Load<T>(string key)
        {
            var path = Path.Combine(Application.persistentDataPath, key + extension);
            return File.Exists(path) ? Load<T>(File.ReadAllBytes(path)) : default;
        }

        public static T Load<T>(byte[] data)
        {
            try
            {
                return JsonSerializer.Deserialize<T>(data, options);
            }
            catch (JsonException ex)
            {
                Debug.LogWarning(ex.Message);
                return default;
            }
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
            if (typeInfo.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }

            typeInfo.Properties.Clear();
            foreach (var field in typeInfo.Type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.IsDefined(typeof(NonSerializedAttribute)) || typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType)
                    || !field.IsPublic && !field.IsDefined(typeof(SerializeField)))
                {
                    continue;
                }

                var property = typeInfo.CreateJsonPropertyInfo(field.FieldType, field.Name);
                property.Get = field.GetValue;
                property.Set = field.SetValue;
                typeInfo.Properties.Add(property);
            }
        }
    }
}
