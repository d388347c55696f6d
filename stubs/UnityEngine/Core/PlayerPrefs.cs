// Stand-in for UnityEngine.PlayerPrefs: values in memory, kept in a file under $XDG_CONFIG_HOME on Save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> _Values = new Dictionary<string, object>();
        private static bool _Loaded;

        public static string FilePath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");
                }
                return Path.Combine(dir, "Weltavex", "playerprefs.txt");
            }
        }

        private static void EnsureLoaded()
        {
            if (_Loaded)
            {
                return;
            }
            _Loaded = true;
            string path = FilePath;
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Unescape(parts[1]);
                string value = Unescape(parts[2]);
                if (parts[0] == "i")
                {
                    _Values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                }
                else if (parts[0] == "f")
                {
                    _Values[key] = float.Parse(value, CultureInfo.InvariantCulture);
                }
                else
                {
                    _Values[key] = value;
                }
            }
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    i++;
                    c = s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i];
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Each value is written on its own line as a kind letter, key and value, separated by
        /// tabs. Unity keeps prefs in a platform store instead, such as the registry on Windows.
        /// </summary>
        public static void Save()
        {
            EnsureLoaded();
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in _Values)
            {
                string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string value = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture)
                    : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(kind).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, sb.ToString());
        }

        private static T Get<T>(string key, T defaultValue)
        {
            EnsureLoaded();
            object v;
            return _Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        private static void Set(string key, object value)
        {
            EnsureLoaded();
            _Values[key] = value;
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        // Empties the values in memory; the file is left alone and not read again.
        internal static void ResetMemory()
        {
            _Values.Clear();
            _Loaded = true;
        }
    }
}
