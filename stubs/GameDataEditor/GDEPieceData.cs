// Stand-in for Game Data Editor's generated GDEPieceData: one item of the data file; a field that changes is kept in PlayerPrefs under "<key>_<field>".
using System.Collections.Generic;
using UnityEngine;

namespace GameDataEditor
{
    public class GDEPieceData
    {
        private string _key;
        private Dictionary<string, string> _fields;

        public GDEPieceData(string key)
        {
            _key = key;
            _fields = GDEDataManager.GetItem(key);
        }

        public string Key { get { return _key; } }
        public int TitleKey { get { return GetInt("TitleKey"); } }
        public int Character { get { return GetInt("Character"); } }
        public string EnglishContent1 { get { return GetString("EnglishContent1"); } }
        public string EnglishContent2 { get { return GetString("EnglishContent2"); } }
        public string EnglishSummary { get { return GetString("EnglishSummary"); } }
        public string ChineseContent1 { get { return GetString("ChineseContent1"); } }
        public string ChineseContent2 { get { return GetString("ChineseContent2"); } }
        public string ChineseSummary { get { return GetString("ChineseSummary"); } }
        public string TraditionalContent1 { get { return GetString("TraditionalContent1"); } }
        public string TraditionalContent2 { get { return GetString("TraditionalContent2"); } }
        public string TraditionalSummary { get { return GetString("TraditionalSummary"); } }

        public bool IsRead
        {
            get { return GetBool("IsRead"); }
            set { SetBool("IsRead", value); }
        }

        public bool IsUnlocked
        {
            get { return GetBool("IsUnlocked"); }
            set { SetBool("IsUnlocked", value); }
        }

        private string GetString(string field)
        {
            string value;
            return _fields.TryGetValue(field, out value) ? value : string.Empty;
        }

        private int GetInt(string field)
        {
            string value = GetString(field);
            return value.Length == 0 ? 0 : int.Parse(value);
        }

        // The file's value (false when absent) until the field is set.
        private bool GetBool(string field)
        {
            int fileValue = GetString(field) == "true" ? 1 : 0;
            return PlayerPrefs.GetInt(_key + "_" + field, fileValue) == 1;
        }

        private void SetBool(string field, bool value)
        {
            PlayerPrefs.SetInt(_key + "_" + field, value ? 1 : 0);
        }
    }
}
