// Plain stand-in for the Unity engine's JsonUtility: Unity's field rules, written and read with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
                WriteObject(w, obj);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            // Malformed text throws System.Text.Json's JsonException in this stub, while Unity's
            // FromJson throws an ArgumentException reporting a JSON parse error.
            if (string.IsNullOrEmpty(json))
                return default;
            using JsonDocument doc = JsonDocument.Parse(json);
            // A ScriptableObject type is created and filled here, unlike Unity, whose FromJson
            // rejects types derived from UnityEngine.Object and leaves those to FromJsonOverwrite.
            object obj = typeof(ScriptableObject).IsAssignableFrom(typeof(T)) ? ScriptableObject.CreateInstance(typeof(T)) : Serial.New(typeof(T));
            return (T)Read(doc.RootElement, typeof(T), obj);
        }

        static void WriteObject(Utf8JsonWriter w, object obj)
        {
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            w.WriteStartObject();
            foreach (FieldInfo f in Serial.Fields(obj.GetType(), false))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t)
        {
            if (t == typeof(string))
                w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool))
                w.WriteBooleanValue((bool)v);
            else if (t.IsEnum)
                w.WriteNumberValue(Convert.ToInt64(v));
            else if (t == typeof(float))
                w.WriteNumberValue((float)v);
            else if (t == typeof(double))
                w.WriteNumberValue((double)v);
            else if (t.IsPrimitive)
                w.WriteNumberValue(Convert.ToDecimal(v));
            else if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                // Every object reference is written with instance ID 0 in this stub, whereas Unity
                // writes the referenced object's actual instance ID.
                w.WriteNumber("instanceID", 0);
                w.WriteEndObject();
            }
            else if (Serial.ElementType(t) is Type et)
            {
                w.WriteStartArray();
                if (v != null)
                    foreach (object e in (IEnumerable)v)
                        WriteValue(w, e, et);
                w.WriteEndArray();
            }
            else
                WriteObject(w, v ?? Serial.New(t));
        }

        // The value of element e as type t; objects are read into `into` when given.
        static object Read(JsonElement e, Type t, object into)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String when t == typeof(string):
                    return e.GetString();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return t == typeof(bool) ? e.GetBoolean() : into;
                case JsonValueKind.Number when t.IsEnum:
                    return Enum.ToObject(t, e.GetInt64());
                case JsonValueKind.Number when t.IsPrimitive:
                    return Convert.ChangeType(e.GetDouble(), t);
                case JsonValueKind.Array when Serial.ElementType(t) is Type et:
                    var list = new List<object>();
                    foreach (JsonElement x in e.EnumerateArray())
                        list.Add(Read(x, et, et.IsValueType || et == typeof(string) || typeof(Object).IsAssignableFrom(et) ? null : Serial.New(et)));
                    if (t.IsArray)
                    {
                        Array a = Array.CreateInstance(et, list.Count);
                        for (int i = 0; i < list.Count; i++)
                            a.SetValue(list[i] ?? (et.IsValueType ? Activator.CreateInstance(et) : null), i);
                        return a;
                    }
                    var l = (IList)Activator.CreateInstance(t);
                    foreach (object x in list)
                        l.Add(x ?? (et.IsValueType ? Activator.CreateInstance(et) : null));
                    return l;
                case JsonValueKind.Object when !typeof(Object).IsAssignableFrom(t) || into != null:
                    object obj = into ?? Serial.New(t);
                    foreach (FieldInfo f in Serial.Fields(obj.GetType(), false))
                        if (e.TryGetProperty(f.Name, out JsonElement p))
                        {
                            Type ft = f.FieldType;
                            object cur = null;
                            if (ft.IsValueType)
                                cur = f.GetValue(obj);
                            else if (Serial.ElementType(ft) == null && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft))
                                cur = f.GetValue(obj) ?? Serial.New(ft);
                            f.SetValue(obj, Read(p, ft, cur));
                        }
                    (obj as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                    return obj;
            }
            return into;
        }
    }

    // Unity's serialization rules, shared by JsonUtility and Instantiate.
    internal static class Serial
    {
        static readonly Assembly stubs = typeof(Serial).Assembly;
        static readonly Dictionary<(Type, bool), List<FieldInfo>> cache = new Dictionary<(Type, bool), List<FieldInfo>>();

        internal static Type ElementType(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t))
                return true;
            if (ElementType(t) is Type et)
                return (!t.IsArray || t.GetArrayRank() == 1) && ElementType(et) == null && IsSerializable(et);
            return t.IsSerializable && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
        }

        // Unity's rule; Instantiate also copies every writable field of the stand-ins' own types.
        static bool Wanted(FieldInfo f, bool clone) =>
            !f.IsStatic && !f.IsNotSerialized && !f.IsInitOnly && ((clone && f.DeclaringType.Assembly == stubs)
                || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType)));

        static bool IsBase(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(ValueType);

        // Base class fields first, as Unity writes them.
        internal static List<FieldInfo> Fields(Type type, bool clone)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, clone), out List<FieldInfo> list))
                    return list;
                list = new List<FieldInfo>();
                for (Type t = type; t != null && !IsBase(t); t = t.BaseType)
                {
                    var own = new List<FieldInfo>();
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (Wanted(f, clone))
                            own.Add(f);
                    list.InsertRange(0, own);
                }
                cache[(type, clone)] = list;
                return list;
            }
        }

        internal static object New(Type t) =>
            t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
    }
}
