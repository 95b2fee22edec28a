// Stand-in for UnityEngine.JsonUtility: writes and reads an object's serialized fields (public or
// [SerializeField], not [NonSerialized]; base class fields first), with enums as numbers, arrays and
// List<T>, and nested [Serializable] classes and structs. Properties and dictionaries are not written.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, options))
                {
                    WriteObject(writer, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            // This stub creates any type, including MonoBehaviour and ScriptableObject subclasses,
            // which Unity's FromJson rejects with an ArgumentException.
            object target = Activator.CreateInstance(typeof(T), true);
            Overwrite(json, target);
            return (T)target;
        }

        internal static void Overwrite(string json, object target)
        {
            JsonObject node = JsonNode.Parse(json) as JsonObject;
            if (node == null)
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            ReadInto(node, target);
        }

        private static List<FieldInfo> Fields(Type type)
        {
            var types = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ValueType); t = t.BaseType)
            {
                if (t == typeof(ScriptableObject) || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component))
                {
                    break;
                }
                types.Insert(0, t);
            }
            var fields = new List<FieldInfo>();
            foreach (Type t in types)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (SerializationRules.IsSerialized(field) && IsSerializableType(field.FieldType))
                    {
                        fields.Add(field);
                    }
                }
            }
            return fields;
        }

        private static bool IsSerializableType(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(type.GetGenericArguments()[0]);
            }
            return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !type.IsGenericType;
        }

        private static void WriteObject(Utf8JsonWriter writer, object obj)
        {
            writer.WriteStartObject();
            foreach (FieldInfo field in Fields(obj.GetType()))
            {
                writer.WritePropertyName(field.Name);
                WriteValue(writer, field.FieldType, field.GetValue(obj));
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, Type type, object value)
        {
            if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type == typeof(float))
            {
                writer.WriteNumberValue((float)value);
            }
            else if (type == typeof(double))
            {
                writer.WriteNumberValue((double)value);
            }
            else if (type.IsEnum || type.IsPrimitive)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (typeof(Object).IsAssignableFrom(type))
            {
                writer.WriteStartObject();
                writer.WriteNumber("instanceID", ReferenceEquals(value, null) ? 0 : ((Object)value).GetInstanceID());
                writer.WriteEndObject();
            }
            else if (type.IsArray || type.IsGenericType)
            {
                Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        WriteValue(writer, elementType, item);
                    }
                }
                writer.WriteEndArray();
            }
            else
            {
                WriteObject(writer, value ?? Activator.CreateInstance(type, true));
            }
        }

        private static void ReadInto(JsonObject node, object target)
        {
            foreach (FieldInfo field in Fields(target.GetType()))
            {
                JsonNode value;
                if (node.TryGetPropertyValue(field.Name, out value) && value != null)
                {
                    field.SetValue(target, ReadValue(field.FieldType, value, field.GetValue(target)));
                }
            }
        }

        private static object ReadValue(Type type, JsonNode node, object existing)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                return existing;
            }
            if (type == typeof(string) || type.IsPrimitive || type.IsEnum)
            {
                return node.Deserialize(type);
            }
            if (type.IsArray || type.IsGenericType)
            {
                JsonArray array = node.AsArray();
                Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                if (type.IsArray)
                {
                    Array result = Array.CreateInstance(elementType, array.Count);
                    for (int i = 0; i < array.Count; i++)
                    {
                        result.SetValue(ReadValue(elementType, array[i], null), i);
                    }
                    return result;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonNode item in array)
                {
                    list.Add(ReadValue(elementType, item, null));
                }
                return list;
            }
            object instance = existing ?? Activator.CreateInstance(type, true);
            ReadInto(node.AsObject(), instance);
            return instance;
        }
    }
}
