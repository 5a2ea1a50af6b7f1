// Stand-in for the MiniJSON asset: only the members the game calls (Json.Deserialize, Json.Serialize).
// Parsing and writing are handed to System.Text.Json; this file only maps between JSON and the plain
// object graph the game works with. Facebook.MiniJSON.Json (stubs/Facebook/MiniJSON.cs) calls this.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        private static readonly JsonDocumentOptions ReadOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
            MaxDepth = 256,
        };

        private static readonly JsonWriterOptions WriteOptions = new JsonWriterOptions
        {
            // Keeps non-ASCII text and characters such as '<' or '&' as they are: still valid JSON.
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            Indented = false,
            SkipValidation = false,
        };

        /// <summary>
        /// Parses JSON text into Dictionary&lt;string, object&gt; (objects), List&lt;object&gt; (arrays),
        /// long (integers that fit), double (other numbers), bool, string and null.
        /// Returns null for null, empty or malformed text.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json, ReadOptions))
                {
                    return ToObject(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes an object graph as compact JSON: IDictionary as an object (keys by ToString), other
        /// IEnumerable (lists, arrays) as an array, string and char as strings, numbers in invariant
        /// culture, bool, null; anything else (enums included) as the string of its ToString().
        /// Non-finite floats (NaN, Infinity), which JSON numbers cannot hold, are written as strings.
        /// </summary>
        public static string Serialize(object obj)
        {
            var buffer = new ArrayBufferWriter<byte>();
            using (var writer = new Utf8JsonWriter(buffer, WriteOptions))
            {
                Write(writer, obj);
            }
            return Encoding.UTF8.GetString(buffer.WrittenSpan);
        }

        private static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        // A repeated key keeps its last value.
                        dict[property.Name] = ToObject(property.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>(element.GetArrayLength());
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(ToObject(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    if (element.TryGetInt64(out long integer)) return integer;
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        private static void Write(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case null:
                    writer.WriteNullValue();
                    return;
                case string s:
                    writer.WriteStringValue(s);
                    return;
                case char c:
                    writer.WriteStringValue(c.ToString());
                    return;
                case bool b:
                    writer.WriteBooleanValue(b);
                    return;
                case float f:
                    if (float.IsFinite(f)) writer.WriteNumberValue(f);
                    else writer.WriteStringValue(f.ToString(CultureInfo.InvariantCulture));
                    return;
                case double d:
                    if (double.IsFinite(d)) writer.WriteNumberValue(d);
                    else writer.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
                    return;
                case decimal m:
                    writer.WriteNumberValue(m);
                    return;
                case sbyte or byte or short or ushort or int or long:
                    writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    return;
                case uint or ulong:
                    writer.WriteNumberValue(Convert.ToUInt64(value, CultureInfo.InvariantCulture));
                    return;
                case Enum e:
                    writer.WriteStringValue(e.ToString());
                    return;
                case IDictionary dictionary:
                    writer.WriteStartObject();
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture) ?? string.Empty);
                        Write(writer, entry.Value);
                    }
                    writer.WriteEndObject();
                    return;
                case IEnumerable sequence:
                    writer.WriteStartArray();
                    foreach (object item in sequence)
                    {
                        Write(writer, item);
                    }
                    writer.WriteEndArray();
                    return;
                default:
                    writer.WriteStringValue(value.ToString() ?? string.Empty);
                    return;
            }
        }
    }
}
