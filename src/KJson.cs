using System;
using System.Collections;
using System.Globalization;
using System.Text;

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
                int index = 0;
                object value = ReadValue(text, ref index);
                SkipSpace(text, ref index);
                if (index != text.Length)
                {
                    return null;
                }
                return value as Hashtable;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static object ReadValue(string text, ref int index)
        {
            SkipSpace(text, ref index);
            if (index >= text.Length)
            {
                throw new FormatException("unexpected end");
            }
            char c = text[index];
            if (c == '{')
            {
                return ReadObject(text, ref index);
            }
            if (c == '[')
            {
                return ReadArray(text, ref index);
            }
            if (c == '"')
            {
                return ReadString(text, ref index);
            }
            if (c == '-' || (c >= '0' && c <= '9'))
            {
                return ReadNumber(text, ref index);
            }
            if (ReadWord(text, ref index, "true"))
            {
                return true;
            }
            if (ReadWord(text, ref index, "false"))
            {
                return false;
            }
            if (ReadWord(text, ref index, "null"))
            {
                return null;
            }
            throw new FormatException("unexpected " + c);
        }

        private static Hashtable ReadObject(string text, ref int index)
        {
            Hashtable table = new Hashtable();
            index++;
            SkipSpace(text, ref index);
            if (index < text.Length && text[index] == '}')
            {
                index++;
                return table;
            }
            while (true)
            {
                SkipSpace(text, ref index);
                if (index >= text.Length || text[index] != '"')
                {
                    throw new FormatException("key expected");
                }
                string key = ReadString(text, ref index);
                SkipSpace(text, ref index);
                Expect(text, ref index, ':');
                table[key] = ReadValue(text, ref index);
                SkipSpace(text, ref index);
                if (index < text.Length && text[index] == ',')
                {
                    index++;
                    continue;
                }
                Expect(text, ref index, '}');
                return table;
            }
        }

        private static ArrayList ReadArray(string text, ref int index)
        {
            ArrayList list = new ArrayList();
            index++;
            SkipSpace(text, ref index);
            if (index < text.Length && text[index] == ']')
            {
                index++;
                return list;
            }
            while (true)
            {
                list.Add(ReadValue(text, ref index));
                SkipSpace(text, ref index);
                if (index < text.Length && text[index] == ',')
                {
                    index++;
                    continue;
                }
                Expect(text, ref index, ']');
                return list;
            }
        }

        private static string ReadString(string text, ref int index)
        {
            StringBuilder sb = new StringBuilder();
            index++;
            while (index < text.Length)
            {
                char c = text[index++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (index >= text.Length)
                {
                    break;
                }
                c = text[index++];
                switch (c)
                {
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        if (index + 4 > text.Length)
                        {
                            throw new FormatException("bad escape");
                        }
                        sb.Append((char)int.Parse(text.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        index += 4;
                        break;
                    default: sb.Append(c); break;
                }
            }
            throw new FormatException("unterminated string");
        }

        private static object ReadNumber(string text, ref int index)
        {
            int start = index;
            bool whole = true;
            while (index < text.Length && "+-0123456789.eE".IndexOf(text[index]) >= 0)
            {
                if (text[index] == '.' || text[index] == 'e' || text[index] == 'E')
                {
                    whole = false;
                }
                index++;
            }
            string number = text.Substring(start, index - start);
            long l;
            if (whole && long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
            {
                return l;
            }
            return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static bool ReadWord(string text, ref int index, string word)
        {
            if (string.CompareOrdinal(text, index, word, 0, word.Length) != 0)
            {
                return false;
            }
            index += word.Length;
            return true;
        }

        private static void Expect(string text, ref int index, char c)
        {
            if (index >= text.Length || text[index] != c)
            {
                throw new FormatException(c + " expected");
            }
            index++;
        }

        private static void SkipSpace(string text, ref int index)
        {
            while (index < text.Length && char.IsWhiteSpace(text[index]))
            {
                index++;
            }
        }
    }
}
