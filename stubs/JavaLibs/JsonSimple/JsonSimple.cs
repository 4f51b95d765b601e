// Stand-in for json-simple: JSONObject, JSONArray and JSONParser, only the members that src/ calls. Parsing and
// writing are done with System.Text.Json.
namespace org.json.simple
{
    using System.Collections.Generic;
    using System.Text.Json;

    /// <summary>
    /// A cut-down json-simple: JSONObject and JSONArray are written through one recursive
    /// Utf8JsonWriter pass, and JSONParser turns a JsonDocument back into them.
    /// </summary>
    public class JSONObject : java.util.HashMap
    {
        public JSONObject()
        {
        }

        public JSONObject(java.util.HashMap map) : base(map)
        {
        }

        public virtual string toJSONString()
        {
            return serialize(this);
        }

        public override string ToString()
        {
            return toJSONString();
        }

        internal static string serialize(object value)
        {
            var stream = new global::System.IO.MemoryStream();
            using (var writer = new Utf8JsonWriter(stream))
            {
                write(writer, value);
            }
            return global::System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        private static void write(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case null:
                    writer.WriteNullValue();
                    break;
                case string s:
                    writer.WriteStringValue(s);
                    break;
                case bool b:
                    writer.WriteBooleanValue(b);
                    break;
                case long or int or double or java.lang.Integer:
                    writer.WriteRawValue(global::System.Convert.ToString(value, global::System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case java.util.HashMap map:
                    writer.WriteStartObject();
                    foreach (KeyValuePair<object, object> entry in map)
                    {
                        writer.WritePropertyName(java.lang.String.valueOf(entry.Key));
                        write(writer, entry.Value);
                    }
                    writer.WriteEndObject();
                    break;
                case JSONArray array:
                    writer.WriteStartArray();
                    foreach (object item in array.items)
                    {
                        write(writer, item);
                    }
                    writer.WriteEndArray();
                    break;
                default:
                    // Any other value is written here as a quoted string, while json-simple writes
                    // its toString() without quotes.
                    writer.WriteStringValue(value.ToString());
                    break;
            }
        }
    }

    public class JSONArray : java.lang.Object
    {
        internal readonly List<object> items = new List<object>();

        public virtual bool add(object e)
        {
            items.Add(e);
            return true;
        }

        public virtual object get(int index)
        {
            return items[index];
        }

        public virtual int size()
        {
            return items.Count;
        }

        public virtual void clear()
        {
            items.Clear();
        }

        public override string ToString()
        {
            return JSONObject.serialize(this);
        }
    }
}

namespace org.json.simple.parser
{
    using System.Text.Json;

    public class JSONParser : java.lang.Object
    {
        // Objects become JSONObject, arrays JSONArray, numbers long or double; bad input throws.
        public virtual object parse(string s)
        {
            using JsonDocument document = JsonDocument.Parse(s);
            return convert(document.RootElement);
        }

        private static object convert(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        obj.put(property.Name, convert(property.Value));
                    }
                    return obj;
                case JsonValueKind.Array:
                    var array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array.add(convert(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.TryGetInt64(out long l) ? l : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
