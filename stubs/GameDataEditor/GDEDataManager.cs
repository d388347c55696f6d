// Stand-in for Game Data Editor's runtime (GDEDataManager): loads the game's data file, a JSON text asset of items grouped by schema.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace GameDataEditor
{
    public static class GDEDataManager
    {
        // item key -> field name -> value as text (strings as they are, numbers and bools as written)
        private static Dictionary<string, Dictionary<string, string>> _Items;
        // schema -> item keys in file order
        private static Dictionary<string, List<string>> _Schemas;

        /// <summary>
        /// The file is { "Schema": [ { "Key": "...", "Field": value, ... }, ... ], ... }.
        /// </summary>
        public static bool Init(string dataFilePath)
        {
            TextAsset asset = Resources.Load<TextAsset>(dataFilePath);
            if (asset == null)
            {
                Debug.LogError("GDE data file not found: " + dataFilePath);
                return false;
            }
            _Items = new Dictionary<string, Dictionary<string, string>>();
            _Schemas = new Dictionary<string, List<string>>();
            using (JsonDocument doc = JsonDocument.Parse(asset.text))
            {
                foreach (JsonProperty schema in doc.RootElement.EnumerateObject())
                {
                    List<string> keys = new List<string>();
                    foreach (JsonElement item in schema.Value.EnumerateArray())
                    {
                        Dictionary<string, string> fields = new Dictionary<string, string>();
                        foreach (JsonProperty field in item.EnumerateObject())
                        {
                            fields[field.Name] = field.Value.ValueKind == JsonValueKind.String
                                ? field.Value.GetString()
                                : field.Value.GetRawText();
                        }
                        keys.Add(fields["Key"]);
                        _Items[fields["Key"]] = fields;
                    }
                    _Schemas[schema.Name] = keys;
                }
            }
            return true;
        }

        public static bool GetAllDataKeysBySchema(string schema, out List<string> keys)
        {
            keys = new List<string>();
            if (_Schemas == null || !_Schemas.ContainsKey(schema))
            {
                return false;
            }
            keys.AddRange(_Schemas[schema]);
            return true;
        }

        internal static Dictionary<string, string> GetItem(string key)
        {
            return _Items[key];
        }
    }
}
