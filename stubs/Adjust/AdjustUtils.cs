// Stand-in for the Adjust Unity SDK's AdjustUtils and its JSON reader (built on System.Text.Json).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace com.adjust.sdk
{
    public static class JSON
    {
        // Null for null, empty or invalid text and for the literal null.
        public static JSONNode Parse(string text)
        {
            // Every parse error is swallowed here; the SimpleJSON parser bundled with the Adjust
            // SDK throws on null text and on some malformed text instead of returning null.
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            try
            {
                JsonNode node = JsonNode.Parse(text);
                return node == null ? null : JSONNode.Wrap(node);
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }

    public class JSONNode
    {
        protected readonly JsonNode node;

        internal JSONNode(JsonNode node)
        {
            this.node = node;
        }

        internal static JSONNode Wrap(JsonNode node)
        {
            return node is JsonObject o ? new JSONClass(o) : new JSONNode(node);
        }

        public JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        public bool IsContainer
        {
            get { return node is JsonObject || node is JsonArray; }
        }

        // Null when this is not an object or the key is missing.
        public JSONNode this[string key]
        {
            get
            {
                JsonNode child;
                return node is JsonObject o && o.TryGetPropertyValue(key, out child) ? Wrap(child) : null;
            }
        }

        public IEnumerable<JSONNode> Items
        {
            get
            {
                if (node is JsonArray a)
                {
                    foreach (JsonNode child in a)
                    {
                        yield return Wrap(child);
                    }
                }
            }
        }

        // Strings as they are, other values as their JSON text, JSON null as null.
        public string Value
        {
            get
            {
                if (node == null)
                {
                    return null;
                }
                if (node is JsonValue v && v.GetValueKind() == JsonValueKind.String)
                {
                    return v.GetValue<string>();
                }
                return node.ToJsonString();
            }
        }

        public override string ToString()
        {
            return node == null ? "null" : node.ToJsonString();
        }
    }

    public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        internal JSONClass(JsonObject node) : base(node)
        {
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (KeyValuePair<string, JsonNode> p in (JsonObject)node)
            {
                yield return new KeyValuePair<string, JSONNode>(p.Key, Wrap(p.Value));
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class AdjustUtils
    {
        public const string KeyAdid = "adid";
        public const string KeyMessage = "message";
        public const string KeyTimestamp = "timestamp";
        public const string KeyWillRetry = "willRetry";
        public const string KeyJsonResponse = "jsonResponse";

        public static string TryGetValue(Dictionary<string, string> dictionary, string key)
        {
            string value;
            return dictionary != null && key != null && dictionary.TryGetValue(key, out value) ? value : null;
        }

        public static string GetJsonString(JSONNode node, string key)
        {
            JSONNode child = node == null ? null : node[key];
            return child == null ? null : child.Value;
        }

        // Objects become nested dictionaries, arrays lists, other values strings (JSON null: null).
        public static void WriteJsonResponseDictionary(JSONClass jsonObject, Dictionary<string, object> output)
        {
            if (jsonObject == null || output == null)
            {
                return;
            }
            foreach (KeyValuePair<string, JSONNode> p in jsonObject)
            {
                output[p.Key] = ToObject(p.Value);
            }
        }

        static object ToObject(JSONNode node)
        {
            if (node.AsObject != null)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                WriteJsonResponseDictionary(node.AsObject, dict);
                return dict;
            }
            if (node.IsContainer)
            {
                List<object> list = new List<object>();
                foreach (JSONNode item in node.Items)
                {
                    list.Add(ToObject(item));
                }
                return list;
            }
            return node.Value;
        }

        // Compact JSON text of the dictionary; "" for null.
        public static string GetJsonResponseCompact(Dictionary<string, object> dictionary)
        {
            if (dictionary == null)
            {
                return string.Empty;
            }
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    Write(w, dictionary);
                }
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        static void Write(Utf8JsonWriter w, object value)
        {
            if (value is IDictionary<string, object> dict)
            {
                w.WriteStartObject();
                foreach (KeyValuePair<string, object> p in dict)
                {
                    w.WritePropertyName(p.Key);
                    Write(w, p.Value);
                }
                w.WriteEndObject();
            }
            else if (value is IList list)
            {
                w.WriteStartArray();
                foreach (object item in list)
                {
                    Write(w, item);
                }
                w.WriteEndArray();
            }
            else if (value == null)
            {
                w.WriteNullValue();
            }
            else
            {
                w.WriteStringValue(value.ToString());
            }
        }
    }
}
