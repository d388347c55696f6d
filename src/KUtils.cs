using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

namespace Weltavex
{
    public static class KUtils
    {
        /// <summary>
        /// Hue, saturation and value in x, y and z, each 0..1, as Color.HSVToRGB takes them.
        /// </summary>
        public static Vector3 RGBToHSV(this Color color)
        {
            float h, s, v;
            Color.RGBToHSV(color, out h, out s, out v);
            return new Vector3(h, s, v);
        }

        /// <summary>
        /// 0 when the text is not a whole number.
        /// </summary>
        public static long ToLong(this string text)
        {
            long value;
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return 0;
        }

        /// <summary>
        /// 0 when the text is not a whole number.
        /// </summary>
        public static int ToInt(this string text)
        {
            int value;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return 0;
        }

        public static bool IsNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        /// <summary>
        /// Maps value from fromMin..fromMax onto toMin..toMax, e.g. 0.5 from 0..1 onto 0.2..0.7
        /// gives 0.45; with clamp the result stays within toMin..toMax.
        /// </summary>
        public static float CalValueByLimit(float value, float fromMin, float fromMax, float toMin, float toMax, bool clamp)
        {
            float t = fromMax == fromMin ? 0 : (value - fromMin) / (fromMax - fromMin);
            if (clamp)
            {
                t = Mathf.Clamp01(t);
            }
            return toMin + (toMax - toMin) * t;
        }

        public static float ClampAbs1(float value)
        {
            return Mathf.Clamp(value, -1f, 1f);
        }

        /// <summary>
        /// The value under key as text (numbers in invariant form), or defaultValue when the table
        /// or the value is missing.
        /// </summary>
        public static string GetString(Hashtable table, string key, string defaultValue)
        {
            if (table == null || !table.ContainsKey(key) || table[key] == null)
            {
                return defaultValue;
            }
            return Convert.ToString(table[key], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The object under key, or null when it is missing or not an object.
        /// </summary>
        public static Hashtable GetTable(Hashtable table, string key)
        {
            if (table == null || !table.ContainsKey(key))
            {
                return null;
            }
            return table[key] as Hashtable;
        }
    }
}
