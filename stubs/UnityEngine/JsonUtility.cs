// Stand-in for the Unity engine (UnityEngine.JsonUtility): written from this game's callers. Public
// and [SerializeField] fields of [Serializable] classes and of ScriptableObjects, nested, arrays and
// List<T>; enums as numbers; missing keys keep their defaults; a class with no constructor without
// arguments is made without calling one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Writes and reads with System.Text.Json by walking fields through reflection, base class
    /// fields first, with the field list cached per type after the first lookup; reading builds
    /// each object and then sets only the fields whose names appear as keys.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly Dictionary<Type, List<FieldInfo>> FieldsByType = new Dictionary<Type, List<FieldInfo>>();

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            var options = new JsonWriterOptions {Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping};
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, options))
                {
                    WriteValue(writer, obj, obj.GetType());
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            return (T) FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                using (var document = JsonDocument.Parse(json))
                {
                    return ReadValue(document.RootElement, type);
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        private static List<FieldInfo> Fields(Type type)
        {
            if (FieldsByType.TryGetValue(type, out var fields))
            {
                return fields;
            }
            fields = new List<FieldInfo>();
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (var t in chain)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var visible = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                    if (visible && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(field.FieldType))
                    {
                        fields.Add(field);
                    }
                }
            }
            FieldsByType[type] = fields;
            return fields;
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
            {
                return true;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            }
            // Nested containers, such as a List of Lists or an array of Lists, pass this check,
            // though Unity's serializer skips them.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }
            // A ScriptableObject field is written and read inline as a nested object here, whereas
            // Unity's JsonUtility writes such a reference as an instance ID.
            if (typeof(Object).IsAssignableFrom(type))
            {
                return typeof(ScriptableObject).IsAssignableFrom(type);
            }
            return !type.IsInterface && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type)
        {
            if (type == typeof(string))
            {
                writer.WriteStringValue((string) value ?? string.Empty);
            }
            else if (value == null)
            {
                // A null array, list or nested class is written as null here; Unity writes an
                // empty array or a default-built object for such a field instead.
                writer.WriteNullValue();
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool) value);
            }
            else if (type.IsEnum)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type == typeof(float) || type == typeof(double))
            {
                var number = Convert.ToDouble(value);
                if (double.IsNaN(number) || double.IsInfinity(number))
                {
                    writer.WriteStringValue(number.ToString(CultureInfo.InvariantCulture));
                }
                else if (type == typeof(float))
                {
                    writer.WriteNumberValue((float) value);
                }
                else
                {
                    writer.WriteNumberValue(number);
                }
            }
            else if (type.IsPrimitive)
            {
                writer.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (value is IList list)
            {
                var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                writer.WriteStartArray();
                foreach (var item in list)
                {
                    WriteValue(writer, item, elementType);
                }
                writer.WriteEndArray();
            }
            else
            {
                writer.WriteStartObject();
                foreach (var field in Fields(value.GetType()))
                {
                    writer.WritePropertyName(field.Name);
                    WriteValue(writer, field.GetValue(value), field.FieldType);
                }
                writer.WriteEndObject();
            }
        }

        private static object ReadValue(JsonElement element, Type type)
        {
            if (element.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
            }
            if (type == typeof(bool))
            {
                return element.GetBoolean();
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, element.GetInt64());
            }
            if (type.IsPrimitive)
            {
                var text = element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
                return Convert.ChangeType(double.Parse(text, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = new List<object>();
                foreach (var item in element.EnumerateArray())
                {
                    items.Add(ReadValue(item, elementType));
                }
                IList result = type.IsArray ? Array.CreateInstance(elementType, items.Count) : (IList) Activator.CreateInstance(type);
                for (var i = 0; i < items.Count; i++)
                {
                    if (type.IsArray)
                    {
                        result[i] = items[i];
                    }
                    else
                    {
                        result.Add(items[i]);
                    }
                }
                return result;
            }
            // Unity's FromJson rejects types derived from UnityEngine.Object, but here a
            // ScriptableObject is built and filled like any other class.
            var obj = Create(type);
            foreach (var field in Fields(type))
            {
                if (element.TryGetProperty(field.Name, out var property))
                {
                    field.SetValue(obj, ReadValue(property, field.FieldType));
                }
            }
            return obj;
        }

        private static object Create(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }
    }
}
