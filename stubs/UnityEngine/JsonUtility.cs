// Stand-in for Unity's JsonUtility: JSON of an object's serialized fields by Unity's rules (FieldRules), with ISerializationCallbackReceiver.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10; // Unity's serialization depth limit for nested classes

        public static string ToJson(object obj) => ToJson(obj, false);

        /// <summary>The object's serialized fields as a JSON object; enums as numbers, engine objects as {"instanceID":n}.</summary>
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions
                   { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                if (IsLeaf(obj.GetType()) || obj is IList)
                {
                    w.WriteStartObject();
                    w.WriteEndObject();
                }
                else
                    WriteObject(w, obj, 0);
            }
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        /// <summary>A new object of the type with the JSON's fields; fields missing from the JSON keep their initial values.</summary>
        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (string.IsNullOrEmpty(json))
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON must represent an object type.");
                var obj = New(type);
                ReadObject(doc.RootElement, obj);
                return obj;
            }
        }

        static List<FieldInfo> Fields(Type type) => FieldRules.SerializedFields(type);

        static bool IsLeaf(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string);

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;

        // A class written inline (not an engine object): cut at Unity's depth limit, so cycles and self-nesting end.
        static bool IsNestedClass(Type t) => !t.IsValueType && !IsLeaf(t) && !typeof(Object).IsAssignableFrom(t) && (ElementType(t) == null || IsNestedClass(ElementType(t)));

        static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        // What an array holds where the JSON has no usable value: Unity's blank of the type (never null but for engine objects).
        static object Blank(Type t) => t == typeof(string) ? "" : typeof(Object).IsAssignableFrom(t) ? null
            : ElementType(t) != null ? (t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t)) : New(t);

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            w.WriteStartObject();
            foreach (var f in Fields(obj.GetType()))
            {
                if (depth >= MaxDepth && IsNestedClass(f.FieldType))
                    continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object value, Type type, int depth)
        {
            if (type == typeof(string))
                w.WriteStringValue((string)value ?? "");
            else if (type == typeof(bool))
                w.WriteBooleanValue((bool)value);
            else if (type == typeof(float) || type == typeof(double))
            {
                double d = Convert.ToDouble(value);
                if (double.IsFinite(d))
                {
                    if (type == typeof(float)) w.WriteNumberValue((float)value);
                    else w.WriteNumberValue(d);
                }
                else
                    w.WriteStringValue(d.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            else if (type == typeof(ulong))
                w.WriteNumberValue((ulong)value);
            else if (type.IsPrimitive || type.IsEnum)
                w.WriteNumberValue(Convert.ToInt64(value));
            else if (typeof(Object).IsAssignableFrom(type))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", value is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (ElementType(type) is Type element)
            {
                w.WriteStartArray();
                if (value != null)
                    foreach (var item in (IList)value)
                        WriteValue(w, item, element, depth);
                w.WriteEndArray();
            }
            else
                WriteObject(w, value ?? New(type), depth); // Unity writes a null serializable class as one with default values
        }

        static void ReadObject(JsonElement json, object target)
        {
            foreach (var f in Fields(target.GetType()))
                if (Find(json, f, out var element) && TryRead(element, f.FieldType, f.GetValue(target), out var value))
                    f.SetValue(target, value);
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static bool Find(JsonElement json, FieldInfo f, out JsonElement element)
        {
            if (json.TryGetProperty(f.Name, out element))
                return true;
            foreach (FormerlySerializedAsAttribute old in f.GetCustomAttributes(typeof(FormerlySerializedAsAttribute), false))
                if (json.TryGetProperty(old.oldName, out element))
                    return true;
            return false;
        }

        // Reads one value of the given type; false (field left as it is) when the JSON holds something else.
        static bool TryRead(JsonElement e, Type type, object current, out object value)
        {
            value = null;
            var kind = e.ValueKind;
            if (type == typeof(string))
            {
                value = e.ValueKind == JsonValueKind.String ? e.GetString() : null;
                return value != null;
            }
            if (type == typeof(bool))
            {
                value = kind == JsonValueKind.True;
                return kind == JsonValueKind.True || kind == JsonValueKind.False;
            }
            if (type == typeof(float) || type == typeof(double))
            {
                double d = 0;
                bool ok = kind == JsonValueKind.Number ? e.TryGetDouble(out d)
                    : kind == JsonValueKind.String && double.TryParse(e.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d);
                value = type == typeof(float) ? (object)(float)d : d;
                return ok;
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                if (kind != JsonValueKind.Number)
                    return false;
                try
                {
                    if (type == typeof(ulong))
                        value = e.GetUInt64();
                    else if (type.IsEnum)
                        value = Enum.ToObject(type, e.GetInt64());
                    else
                        value = Convert.ChangeType(e.GetInt64(), type);
                    return true;
                }
                catch (Exception x) when (x is FormatException || x is OverflowException || x is InvalidCastException) { return false; }
            }
            if (typeof(Object).IsAssignableFrom(type))
                return kind == JsonValueKind.Object; // instance IDs do not outlive a run: the reference reads as null
            if (ElementType(type) is Type element)
            {
                if (kind != JsonValueKind.Array)
                    return false;
                int n = e.GetArrayLength(), i = 0;
                IList list = type.IsArray ? Array.CreateInstance(element, n) : (IList)Activator.CreateInstance(type);
                foreach (var item in e.EnumerateArray())
                {
                    var v = TryRead(item, element, null, out var read) ? read : Blank(element);
                    if (type.IsArray) list[i++] = v;
                    else list.Add(v);
                }
                value = list;
                return true;
            }
            if (kind != JsonValueKind.Object)
                return false;
            value = current ?? New(type); // a boxed struct or the field's own object: fields missing from the JSON keep their values
            ReadObject(e, value);
            return true;
        }
    }
}
