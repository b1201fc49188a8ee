// Part of the stand-in of the Unity engine (JsonUtility), not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    /// <summary>
    /// JSON of an object's serialized fields (public, or [SerializeField]), as Unity writes them:
    /// numbers, strings, bools, enums as numbers, arrays and lists, nested objects. FromJson makes
    /// the object without running a constructor that takes arguments; fields missing from the
    /// JSON keep their defaults.
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return ToNode(obj, obj.GetType()).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            return FromNode(JsonNode.Parse(json), type);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            Fill(JsonNode.Parse(json) as JsonObject, objectToOverwrite);
        }

        static bool IsPlain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);

        static Type ElementType(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static JsonNode ToNode(object value, Type t)
        {
            // A null field is written as JSON null here, whereas Unity's serializer does not keep
            // null for custom classes and writes such a field as an object with default values.
            if (value == null) return null;
            if (IsPlain(t)) return JsonSerializer.SerializeToNode(value, t);
            Type element = ElementType(t);
            if (element != null)
            {
                var array = new JsonArray();
                foreach (object e in (IEnumerable)value) array.Add(ToNode(e, element));
                return array;
            }
            var o = new JsonObject();
            foreach (FieldInfo f in Cloner.SerializedFields(value.GetType(), true)) o[f.Name] = ToNode(f.GetValue(value), f.FieldType);
            return o;
        }

        static object FromNode(JsonNode node, Type t)
        {
            if (node == null) return null;
            if (IsPlain(t)) return node.Deserialize(t);
            Type element = ElementType(t);
            if (element != null)
            {
                JsonArray array = node.AsArray();
                IList list = t.IsArray ? Array.CreateInstance(element, array.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < array.Count; i++)
                {
                    object e = FromNode(array[i], element);
                    if (t.IsArray) list[i] = e; else list.Add(e);
                }
                return list;
            }
            object obj = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
            Fill(node.AsObject(), obj);
            return obj;
        }

        static void Fill(JsonObject json, object obj)
        {
            if (json == null || obj == null) return;
            foreach (FieldInfo f in Cloner.SerializedFields(obj.GetType(), true))
                if (json.TryGetPropertyValue(f.Name, out JsonNode value)) f.SetValue(obj, FromNode(value, f.FieldType));
        }
    }
}
