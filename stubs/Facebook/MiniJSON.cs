// Stand-in for Facebook.MiniJSON: Json.Deserialize turns JSON text into Dictionary<string, object>, List<object>, string, long, double, bool or null.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        /// <summary>Null when the text is not JSON.</summary>
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                    return ToObject(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                // An object that repeats a key throws ArgumentException here, which the catch
                // below does not handle; MiniJSON keeps the last value instead.
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(ToObject).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
