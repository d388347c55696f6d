// Stand-in for I2 Localization's LocalizationManager: the current language (kept in PlayerPrefs) and the terms of Resources/I2Languages.csv.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private const string _PrefsKey = "I2 Language";

        private static string _CurrentCode;
        // Language codes in the order of the file's columns after Key.
        private static List<string> _Codes;
        private static Dictionary<string, List<string>> _Terms;

        public static string CurrentLanguageCode
        {
            get
            {
                if (_CurrentCode == null)
                {
                    LoadTerms();
                    _CurrentCode = PlayerPrefs.GetString(_PrefsKey, "en-US");
                    if (!_Codes.Contains(_CurrentCode))
                        _CurrentCode = "en-US";
                }
                return _CurrentCode;
            }
            set
            {
                LoadTerms();
                if (_Codes.Contains(value))
                {
                    _CurrentCode = value;
                    PlayerPrefs.SetString(_PrefsKey, value);
                }
            }
        }

        // The term in the current language; the term itself when it has no text there.
        public static string GetTranslation(string term)
        {
            LoadTerms();
            int column = _Codes.IndexOf(CurrentLanguageCode) + 1;
            List<string> row;
            if (term != null && _Terms.TryGetValue(term, out row) && column > 0 && column < row.Count && row[column].Length > 0)
                return row[column];
            return term;
        }

        private static void LoadTerms()
        {
            if (_Terms != null)
                return;
            _Codes = new List<string>();
            _Terms = new Dictionary<string, List<string>>();
            // Terms come from a CSV text asset in this stub, where I2 Localization keeps them in
            // LanguageSource assets. A missing asset leaves no languages and no terms, so every
            // term translates to itself and the current code stays en-US.
            TextAsset asset = Resources.Load<TextAsset>("I2Languages");
            if (asset == null)
                return;
            bool header = true;
            foreach (string rawLine in asset.text.Split('\n'))
            {
                string line = rawLine.TrimEnd('\r');
                // Blank lines and lines starting with # only group the file.
                if (line.Length == 0 || line[0] == '#')
                    continue;
                List<string> fields = SplitCsvLine(line);
                if (header)
                {
                    _Codes = fields.GetRange(1, fields.Count - 1);
                    header = false;
                }
                else
                {
                    _Terms[fields[0]] = fields;
                }
            }
        }

        // One CSV line: fields split by commas, a field in double quotes may hold commas and "" for a quote.
        private static List<string> SplitCsvLine(string line)
        {
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    if (c != '"')
                        field.Append(c);
                    else if (i + 1 < line.Length && line[i + 1] == '"')
                        field.Append(line[++i]);
                    else
                        quoted = false;
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    fields.Add(field.ToString());
                    field.Length = 0;
                }
                else
                {
                    field.Append(c);
                }
            }
            fields.Add(field.ToString());
            return fields;
        }
    }
}
