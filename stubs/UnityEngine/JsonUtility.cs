// Stand-in for the Unity engine's JsonUtility: Unity's field rules, reading and writing by System.Text.Json.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10; // Unity's serialization depth limit for nested classes
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            if (obj is Object && !(obj is MonoBehaviour))
                throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            ArrayBufferWriter<byte> buffer = new ArrayBufferWriter<byte>();
            JsonWriterOptions options = new JsonWriterOptions
            {
                Indented = prettyPrint, IndentSize = 4, NewLine = "\n", Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            };
            using (Utf8JsonWriter writer = new Utf8JsonWriter(buffer, options))
                WriteObject(writer, obj, 0);
            return Encoding.UTF8.GetString(buffer.WrittenSpan);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        /// <summary>
        /// Unity's JsonUtility also has FromJsonOverwrite, which fills an existing object,
        /// MonoBehaviours included. This stub can only build new instances, so there is no way here
        /// to load JSON into an object that already exists.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException("type");
            if (type.IsAbstract || typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object obj = NewInstance(type);
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                ReadObject(doc.RootElement, obj);
            }
            return obj;
        }

        // ---- which fields: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type ----
        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            lock (fieldCache)
                if (fieldCache.TryGetValue(type, out result)) return result;
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(MonoBehaviour); t = t.BaseType)
                chain.Insert(0, t);
            List<FieldInfo> list = new List<FieldInfo>();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType, true))
                        list.Add(f);
            result = list.ToArray();
            lock (fieldCache) fieldCache[type] = result;
            return result;
        }

        static bool Serializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t)) return true;
            Type element = ElementType(t);
            if (element != null) return allowCollection && Serializable(element, false);
            if (t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            // Engine structs (Vector3, Color...) always serialize; other types need [Serializable].
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        // Element type of T[] or List<T>; null otherwise.
        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static object NewInstance(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsValueType) return Activator.CreateInstance(t);
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // ---- writing ----
        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (depth >= MaxDepth && !f.FieldType.IsPrimitive && !f.FieldType.IsEnum && f.FieldType != typeof(string)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(obj), depth + 1);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float) || t == typeof(double))
            {
                double d = Convert.ToDouble(v);
                if (double.IsNaN(d) || double.IsInfinity(d)) w.WriteStringValue(d.ToString(System.Globalization.CultureInfo.InvariantCulture));
                else if (t == typeof(float)) w.WriteNumberValue((float)v);
                else w.WriteNumberValue(d);
            }
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t == typeof(char)) w.WriteNumberValue((int)(char)v);
            else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (typeof(Object).IsAssignableFrom(t))
            {
                Object o = v as Object; // engine references are written as their instance id
                w.WriteStartObject();
                w.WriteNumber("instanceID", o != null ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (ElementType(t) != null)
            {
                Type element = ElementType(t);
                w.WriteStartArray();
                if (v != null)
                    foreach (object item in (IEnumerable)v) WriteValue(w, element, item, depth);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? NewInstance(t), depth); // a null nested class is written as a fresh one
        }

        // ---- reading: absent or mismatched values keep the field's current value ----
        static void ReadObject(JsonElement e, object target)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                JsonElement value;
                if (!e.TryGetProperty(f.Name, out value) && !TryOldName(e, f, out value)) continue;
                object result;
                if (TryRead(value, f.FieldType, f.GetValue(target), out result)) f.SetValue(target, result);
            }
        }

        static bool TryOldName(JsonElement e, FieldInfo f, out JsonElement value)
        {
            foreach (FormerlySerializedAsAttribute a in f.GetCustomAttributes<FormerlySerializedAsAttribute>(false))
                if (e.TryGetProperty(a.oldName, out value)) return true;
            value = default(JsonElement);
            return false;
        }

        static bool TryRead(JsonElement e, Type t, object current, out object result)
        {
            result = null;
            JsonValueKind kind = e.ValueKind;
            try
            {
                if (t == typeof(string))
                {
                    if (kind == JsonValueKind.String) result = e.GetString();
                    else if (kind == JsonValueKind.Null) result = "";
                    else return false;
                }
                else if (t == typeof(bool))
                {
                    if (kind != JsonValueKind.True && kind != JsonValueKind.False) return false;
                    result = kind == JsonValueKind.True;
                }
                else if (t == typeof(float) || t == typeof(double))
                {
                    double d;
                    if (kind == JsonValueKind.Number) d = t == typeof(float) ? e.GetSingle() : e.GetDouble();
                    else if (kind != JsonValueKind.String || !double.TryParse(e.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d)) return false;
                    result = t == typeof(float) ? (object)(float)d : d;
                }
                else if (t == typeof(char))
                {
                    if (kind == JsonValueKind.Number) result = (char)e.GetInt32();
                    else if (kind == JsonValueKind.String && e.GetString().Length == 1) result = e.GetString()[0];
                    else return false;
                }
                else if (t.IsPrimitive || t.IsEnum)
                {
                    if (kind != JsonValueKind.Number) return false;
                    Type under = t.IsEnum ? Enum.GetUnderlyingType(t) : t;
                    long l;
                    object n = under == typeof(ulong) ? (object)e.GetUInt64()
                        : Convert.ChangeType(e.TryGetInt64(out l) ? l : (long)Math.Truncate(e.GetDouble()), under);
                    result = t.IsEnum ? Enum.ToObject(t, n) : n;
                }
                else if (typeof(Object).IsAssignableFrom(t)) return false; // instance ids can't be resolved here
                else if (ElementType(t) != null)
                {
                    Type element = ElementType(t);
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    if (kind == JsonValueKind.Array)
                        foreach (JsonElement item in e.EnumerateArray())
                        {
                            object v;
                            list.Add(TryRead(item, element, null, out v) ? v : typeof(Object).IsAssignableFrom(element) ? null : NewInstance(element));
                        }
                    else if (kind != JsonValueKind.Null) return false;
                    if (t.IsArray)
                    {
                        Array array = Array.CreateInstance(element, list.Count);
                        list.CopyTo(array, 0);
                        result = array;
                    }
                    else result = list;
                }
                else
                {
                    result = current ?? NewInstance(t);
                    if (kind == JsonValueKind.Object) ReadObject(e, result);
                    else if (kind != JsonValueKind.Null) return false;
                }
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException || ex is InvalidOperationException)
            {
                return false;
            }
        }
    }
}
