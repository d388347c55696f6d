using System;
using System.Collections;
using System.Globalization;
using System.Text.Json;

namespace Weltavex
{
    /// <summary>
    /// Reads JSON text: objects become Hashtables, arrays ArrayLists, whole numbers longs, other
    /// numbers doubles, and true, false and null bools and null.
    /// </summary>
    public static class KJson
    {
        /// <summary>
        /// The object the text holds, or null when the text is not a well-formed JSON object.
        /// </summary>
        public static Hashtable ToJsonTable(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text))
                {
                    return ToValue(doc.RootElement) as Hashtable;
                }
            }
            catch (JsonException)
            {
                return null;
            }
            catch (InvalidOperationException)
            {
                // A string holding half a surrogate pair.
                return null;
            }
        }

        private static object ToValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Hashtable table = new Hashtable();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        table[property.Name] = ToValue(property.Value);
                    }
                    return table;
                case JsonValueKind.Array:
                    ArrayList list = new ArrayList();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(ToValue(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long whole;
                    if (element.TryGetInt64(out whole))
                    {
                        return whole;
                    }
                    return double.Parse(element.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture);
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
