// Stand-in for UnityEngine.Resources, TextAsset and ScriptableObject: assets read from the output's Resources folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(_bytes); }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            return so;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Unity's Resources.Load&lt;TextAsset&gt; recognises more text extensions than these four,
        /// such as .xml and .yaml.
        /// </summary>
        private static readonly string[] _TextExtensions = { ".txt", ".csv", ".json", ".bytes" };
        private static readonly Dictionary<string, Object> _Loaded = new Dictionary<string, Object>();

        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            Object asset;
            if (_Loaded.TryGetValue(key, out asset))
            {
                return asset;
            }
            string basePath = Path.Combine(Root, path);
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in _TextExtensions)
                {
                    if (File.Exists(basePath + ext))
                    {
                        asset = new TextAsset(File.ReadAllBytes(basePath + ext));
                        break;
                    }
                }
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && File.Exists(basePath + ".json"))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(systemTypeInstance);
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(basePath + ".json")))
                {
                    JsonFiller.Fill(so, doc.RootElement);
                }
                asset = so;
            }
            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
                _Loaded[key] = asset;
            }
            return asset;
        }

        internal static void Reset()
        {
            _Loaded.Clear();
        }
    }

    // Fills an object's public and [SerializeField] fields from JSON, as the engine's JsonUtility does.
    internal static class JsonFiller
    {
        internal static void Fill(object target, JsonElement json)
        {
            if (json.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (FieldInfo f in target.GetType().GetFields(flags))
            {
                if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                {
                    continue;
                }
                JsonElement value;
                if (json.TryGetProperty(f.Name, out value))
                {
                    object v = Convert(value, f.FieldType, f.GetValue(target));
                    if (v != null || !f.FieldType.IsValueType)
                    {
                        f.SetValue(target, v);
                    }
                }
            }
        }

        private static object Convert(JsonElement json, Type type, object current)
        {
            if (json.ValueKind == JsonValueKind.Null || typeof(Object).IsAssignableFrom(type))
            {
                return current;
            }
            if (type == typeof(string))
            {
                return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
            }
            if (type == typeof(bool))
            {
                return json.ValueKind == JsonValueKind.True || (json.ValueKind == JsonValueKind.Number && json.GetDouble() != 0);
            }
            if (type.IsEnum)
            {
                return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString())
                    : Enum.ToObject(type, json.GetInt64());
            }
            if (type.IsPrimitive)
            {
                return System.Convert.ChangeType(json.GetDouble(), type);
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (JsonElement e in json.EnumerateArray())
                {
                    list.Add(Convert(e, et, null));
                }
                if (!type.IsArray)
                {
                    return list;
                }
                Array a = Array.CreateInstance(et, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            // A nested field of any class or struct is created and filled here, while JsonUtility
            // fills only types marked [Serializable].
            object obj = current ?? Activator.CreateInstance(type, true);
            Fill(obj, json);
            return obj;
        }
    }
}
