// Stand-in for UnityEngine.JsonUtility (Unity 5 engine): ToJson writes the fields Unity serializes
// (public or [SerializeField], not static, readonly or [NonSerialized]) of an object: numbers,
// booleans, strings, enums as numbers, arrays and lists, nested [Serializable] classes and structs
// (a null one as a default instance, at most 10 levels deep) and engine objects as
// {"instanceID":N}. Written with System.Text.Json's writer over reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Converts objects to JSON.</summary>
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        /// <summary>The object's serialized fields as compact JSON.</summary>
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    WriteObject(writer, obj, 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static void WriteObject(Utf8JsonWriter writer, object obj, int depth)
        {
            writer.WriteStartObject();
            foreach (var field in SerializedFields(obj.GetType()))
            {
                // Past the depth limit nested classes are left out, as Unity does.
                if (depth >= MaxDepth && IsNestedObject(ElementOrSelf(field.FieldType))) continue;
                writer.WritePropertyName(field.Name);
                WriteValue(writer, field.FieldType, field.GetValue(obj), depth);
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, Type type, object value, int depth)
        {
            if (type == typeof(string)) { writer.WriteStringValue((string)value ?? ""); return; }
            if (type == typeof(bool)) { writer.WriteBooleanValue((bool)value); return; }
            if (type == typeof(float)) { WriteReal(writer, (float)value, ((float)value).ToString("R", System.Globalization.CultureInfo.InvariantCulture)); return; }
            if (type == typeof(double)) { WriteReal(writer, (double)value, ((double)value).ToString("R", System.Globalization.CultureInfo.InvariantCulture)); return; }
            if (type.IsEnum) { writer.WriteNumberValue(Convert.ToInt64(value)); return; }
            if (type == typeof(ulong)) { writer.WriteNumberValue((ulong)value); return; }
            if (type.IsPrimitive) { writer.WriteNumberValue(Convert.ToInt64(value)); return; }
            if (typeof(Object).IsAssignableFrom(type))
            {
                writer.WriteStartObject();
                writer.WriteNumber("instanceID", value is Object o && o ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
                return;
            }
            if (IsList(type))
            {
                var element = ElementOrSelf(type);
                writer.WriteStartArray();
                if (value != null) foreach (var item in (IEnumerable)value) WriteValue(writer, element, item, depth);
                writer.WriteEndArray();
                return;
            }
            WriteObject(writer, value ?? Activator.CreateInstance(type, true), depth + 1);
        }

        private static void WriteReal(Utf8JsonWriter writer, double value, string text)
        {
            // JSON has no NaN or infinities; they are written as the bare words.
            if (double.IsNaN(value) || double.IsInfinity(value)) writer.WriteRawValue(text, skipInputValidation: true);
            else writer.WriteRawValue(text);
        }

        /// <summary>The fields Unity serializes, base class first; engine classes add none.</summary>
        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                if (t.Namespace == typeof(Object).Namespace && !t.IsValueType) break;
                chain.Insert(0, t);
            }
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType))
                        yield return f;
        }

        private static bool IsList(Type type)
        {
            return (type.IsArray && type.GetArrayRank() == 1) || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>));
        }

        private static Type ElementOrSelf(Type type)
        {
            if (type.IsArray) return type.GetElementType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return type.GetGenericArguments()[0];
            return type;
        }

        private static bool IsSerializable(Type type)
        {
            if (IsList(type))
            {
                var element = ElementOrSelf(type);
                return !IsList(element) && IsSerializable(element);
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || IsNestedObject(type);
        }

        /// <summary>A [Serializable] class or struct, or an engine struct such as Vector3.</summary>
        private static bool IsNestedObject(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsGenericType || type.IsAbstract || type.IsInterface) return false;
            if (typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type)) return false;
            if (type.IsValueType && type.Namespace == typeof(Object).Namespace) return true;
            return type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly;
        }
    }
}
