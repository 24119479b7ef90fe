// Stand-in for the LightJson library (not served by NuGet): JSON values, objects and arrays with
// the conversions the game uses. Text is written and read through System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace LightJson
{
    /// <summary>
    /// Null, a boolean, a number, a string, an object or an array.
    /// </summary>
    public readonly struct JsonValue
    {
        private readonly object value;

        private JsonValue(object value)
        {
            this.value = value;
        }

        public static readonly JsonValue Null = default;

        public bool IsNull => value == null;

        /// <summary>
        /// Only a stored true reads as true in this stub; LightJson's AsBoolean also gives true for
        /// a nonzero number, a non-empty string, an object or an array.
        /// </summary>
        public bool AsBoolean => value is bool b && b;

        /// <summary>
        /// Only a stored number gives its value in this stub, and anything else gives 0;
        /// LightJson's AsNumber also gives 1 or 0 for a boolean and parses a numeric string.
        /// </summary>
        public double AsNumber => value is double d ? d : 0;

        /// <summary>
        /// Only a stored string is returned in this stub, and anything else gives null; LightJson's
        /// AsString also turns a boolean or a number into text.
        /// </summary>
        public string AsString => value as string;

        public JsonObject AsJsonObject => value as JsonObject;

        public JsonArray AsJsonArray => value as JsonArray;

        public static implicit operator JsonValue(bool value) => new JsonValue(value);

        public static implicit operator JsonValue(double value) => new JsonValue(value);

        public static implicit operator JsonValue(string value) => new JsonValue(value);

        public static implicit operator JsonValue(JsonObject value) => new JsonValue(value);

        public static implicit operator JsonValue(JsonArray value) => new JsonValue(value);

        public static explicit operator string(JsonValue json) => json.IsNull ? null : json.value as string ?? throw Mismatch(json, "string");

        public static explicit operator bool(JsonValue json) => json.value is bool b ? b : throw Mismatch(json, "boolean");

        public static explicit operator JsonObject(JsonValue json) => json.IsNull ? null : json.value as JsonObject ?? throw Mismatch(json, "object");

        private static InvalidCastException Mismatch(JsonValue json, string type)
        {
            return new InvalidCastException($"JSON value {json} is not a {type}");
        }

        /// <summary>
        /// The value as JSON text.
        /// </summary>
        public override string ToString()
        {
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(writer);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        /// <summary>
        /// Reads JSON text; malformed text throws a JsonException.
        /// </summary>
        public static JsonValue Parse(string text)
        {
            using (JsonDocument document = JsonDocument.Parse(text))
                return Read(document.RootElement);
        }

        internal void Write(Utf8JsonWriter writer)
        {
            switch (value)
            {
                case null: writer.WriteNullValue(); break;
                case bool b: writer.WriteBooleanValue(b); break;
                case double d: writer.WriteNumberValue(d); break;
                case string s: writer.WriteStringValue(s); break;
                case JsonObject o:
                    writer.WriteStartObject();
                    foreach (KeyValuePair<string, JsonValue> pair in o)
                    {
                        writer.WritePropertyName(pair.Key);
                        pair.Value.Write(writer);
                    }
                    writer.WriteEndObject();
                    break;
                case JsonArray a:
                    writer.WriteStartArray();
                    foreach (JsonValue item in a)
                        item.Write(writer);
                    writer.WriteEndArray();
                    break;
            }
        }

        private static JsonValue Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number: return element.GetDouble();
                case JsonValueKind.String: return element.GetString();
                case JsonValueKind.Object:
                    var obj = new JsonObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                        obj[property.Name] = Read(property.Value);
                    return obj;
                case JsonValueKind.Array:
                    return new JsonArray(element.EnumerateArray().Select(Read).ToArray());
                default:
                    return Null;
            }
        }
    }

    /// <summary>
    /// Named values in the order they were added. A missing key reads as Null.
    /// </summary>
    public sealed class JsonObject : IEnumerable<KeyValuePair<string, JsonValue>>
    {
        private readonly OrderedDictionary<string, JsonValue> properties = new OrderedDictionary<string, JsonValue>();

        public JsonValue this[string key]
        {
            get { return properties.TryGetValue(key, out JsonValue value) ? value : JsonValue.Null; }
            set { properties[key] = value; }
        }

        /// <summary>
        /// Adds a new key; adding a key twice throws.
        /// </summary>
        public JsonObject Add(string key, JsonValue value)
        {
            properties.Add(key, value);
            return this;
        }

        public bool ContainsKey(string key)
        {
            return properties.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<string, JsonValue>> GetEnumerator() => properties.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => ((JsonValue)this).ToString();
    }

    public sealed class JsonArray : IEnumerable<JsonValue>
    {
        private readonly List<JsonValue> items = new List<JsonValue>();

        public JsonArray(params JsonValue[] values)
        {
            items.AddRange(values);
        }

        public int Count => items.Count;

        public JsonArray Add(JsonValue value)
        {
            items.Add(value);
            return this;
        }

        public IEnumerator<JsonValue> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => ((JsonValue)this).ToString();
    }
}
