// Stand-in for MiniJSON.Json (outside JSON helper): a parser over System.Text.Json giving objects as
// Dictionary<string, object>, arrays as List<object>, integers as long, reals as double, strings,
// bools and null.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
    /// <summary>Turns JSON text into plain dictionaries, lists and values.</summary>
    public static class Json
    {
        /// <summary>The value the JSON text holds: Dictionary&lt;string, object&gt;, List&lt;object&gt;, long, double, string, bool or null.</summary>
        public static object Deserialize(string json)
        {
            using (var document = JsonDocument.Parse(json))
            {
                return Convert(document.RootElement);
            }
        }

        private static object Convert(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new Dictionary<string, object>();
                    foreach (var property in element.EnumerateObject()) obj[property.Name] = Convert(property.Value);
                    return obj;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (var item in element.EnumerateArray()) list.Add(Convert(item));
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    var raw = element.GetRawText();
                    if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && element.TryGetInt64(out var integer)) return integer;
                    return element.GetDouble();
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
