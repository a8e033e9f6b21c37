// Stand-in for the Adjust SDK's AdjustUtils: the callback JSON keys and helpers that read SimpleJSON nodes into strings and dictionaries.
using System.Collections.Generic;
using System.Text.Json;
using SimpleJSON;

namespace com.adjust.sdk
{
    public static class AdjustUtils
    {
        public const string KeyAdid = "adid";
        public const string KeyMessage = "message";
        public const string KeyTimestamp = "timestamp";
        public const string KeyEventToken = "eventToken";
        public const string KeyWillRetry = "willRetry";
        public const string KeyJsonResponse = "jsonResponse";

        /// <summary>The value's text, or null when the key is missing.</summary>
        public static string GetJsonString(JSONNode node, string key)
        {
            JSONNode value = node[key];
            return value == null ? null : value.Value;
        }

        /// <summary>Copies an object node into the dictionary: objects become dictionaries, arrays lists, values their text.</summary>
        public static void WriteJsonResponseDictionary(JSONClass jsonObject, Dictionary<string, object> output)
        {
            foreach (string key in jsonObject.Keys)
                output[key] = ToObject(jsonObject[key]);
        }

        private static object ToObject(JSONNode node)
        {
            if (node is JSONClass obj)
            {
                var dictionary = new Dictionary<string, object>();
                WriteJsonResponseDictionary(obj, dictionary);
                return dictionary;
            }
            if (node is JSONArray array)
            {
                var list = new List<object>();
                foreach (JSONNode child in array.Childs) list.Add(ToObject(child));
                return list;
            }
            return node.Value;
        }

        /// <summary>The dictionary as compact JSON text; empty for null.</summary>
        public static string GetJsonResponseCompact(Dictionary<string, object> dictionary)
            => dictionary == null ? "" : JsonSerializer.Serialize(dictionary);
    }
}
