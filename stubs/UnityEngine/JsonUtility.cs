// Stand-in for Unity's JsonUtility: JSON of the fields Unity serializes (no properties; enums as numbers).
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            // Unity also throws ArgumentException here for a UnityEngine.Object that is neither a
            // MonoBehaviour nor a ScriptableObject; this stub writes such an object's fields.
            if (obj == null) return "";
            var stream = new MemoryStream();
            var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (var writer = new Utf8JsonWriter(stream, options)) WriteObject(writer, obj, 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Unity throws this same exception for an abstract type as well; this check lets
            // abstract types through.
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return FromJsonOverwrite(json, SerializedFields.New(type), type);
        }

        /// Reads the JSON into an existing object (the way to fill a MonoBehaviour or ScriptableObject).
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            // Unity returns on an empty json before testing the target, so a null target with
            // empty json throws only in this stub; Unity also rejects engine objects other than
            // MonoBehaviour and ScriptableObject, which this stub overwrites.
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (!string.IsNullOrEmpty(json)) FromJsonOverwrite(json, objectToOverwrite, objectToOverwrite.GetType());
        }

        static object FromJsonOverwrite(string json, object target, Type type)
        {
            using (var doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                return ReadObject(doc.RootElement, type, target, 0);
            }
        }

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            w.WriteStartObject();
            foreach (var f in SerializedFields.Of(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object value, Type type, int depth)
        {
            if (type == typeof(string)) w.WriteStringValue((string)value ?? "");
            else if (type == typeof(bool)) w.WriteBooleanValue((bool)value);
            else if (type == typeof(float)) w.WriteNumberValue((float)value);
            else if (type == typeof(double)) w.WriteNumberValue((double)value);
            else if (type == typeof(ulong)) w.WriteNumberValue((ulong)value);
            else if (type.IsPrimitive || type.IsEnum) w.WriteNumberValue(Convert.ToInt64(value));
            else if (typeof(Object).IsAssignableFrom(type))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", value is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (type.IsArray || SerializedFields.IsList(type))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                if (value != null)
                    foreach (var item in (IEnumerable)value) WriteValue(w, item, element, depth);
                w.WriteEndArray();
            }
            else if (depth < MaxDepth) WriteObject(w, value ?? SerializedFields.New(type), depth + 1);
            else w.WriteNullValue();
        }

        static object ReadObject(JsonElement e, Type type, object target, int depth)
        {
            target = target ?? SerializedFields.New(type);
            foreach (var f in SerializedFields.Of(type))
                if (e.TryGetProperty(f.Name, out var p))
                    f.SetValue(target, ReadValue(p, f.FieldType, f.GetValue(target), depth));
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return target;
        }

        /// The JSON value as the field's type; a value of the wrong kind leaves the field as it was.
        static object ReadValue(JsonElement e, Type type, object existing, int depth)
        {
            var kind = e.ValueKind;
            if (type == typeof(string)) return kind == JsonValueKind.String ? e.GetString() : existing;
            if (type == typeof(bool)) return kind == JsonValueKind.True || kind == JsonValueKind.False ? e.GetBoolean() : existing;
            if (type.IsPrimitive || type.IsEnum)
            {
                if (kind != JsonValueKind.Number) return existing;
                if (type == typeof(float)) return (float)e.GetDouble();
                if (type == typeof(double)) return e.GetDouble();
                if (type == typeof(ulong)) return e.TryGetUInt64(out var u) ? u : (ulong)e.GetDouble();
                long n = e.TryGetInt64(out var l) ? l : (long)e.GetDouble();
                return type.IsEnum ? Enum.ToObject(type, n) : Convert.ChangeType(n, type);
            }
            if (typeof(Object).IsAssignableFrom(type)) return existing;
            if (type.IsArray || SerializedFields.IsList(type))
            {
                if (kind != JsonValueKind.Array) return existing;
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(element));
                foreach (var item in e.EnumerateArray()) list.Add(ReadValue(item, element, element.IsValueType ? Activator.CreateInstance(element) : null, depth));
                if (!type.IsArray) return list;
                var array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (kind != JsonValueKind.Object || depth >= MaxDepth) return existing;
            return ReadObject(e, type, existing, depth + 1);
        }
    }
}
