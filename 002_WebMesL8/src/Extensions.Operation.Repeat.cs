/*
 * String and collection helpers: escaping text for single-quoted literals with optional UTF-8
 * length truncation, finding a string in an array, building a dictionary where the first key wins,
 * and splitting delimited text into trimmed non-empty parts. On null or empty input, each method
 * returns an empty or not-found result rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WebMes_L8
{
    public static partial class Extensions
    {
        
        public static string Escape(this string text, int bytes = 0)
        {
            if (text.IsEmpty())
            {
                return "";
            }

            string escaped = text ?? "";
            // Backslashes are escaped first, so the backslashes added by the later replacements
            // are not doubled again.
            escaped = escaped.Replace("\\", "\\\\");
            escaped = escaped.Replace("'", "\\'");
            escaped = escaped.Replace("\n", "\\n");
            escaped = escaped.Replace("\r", "\\r");
            escaped = escaped.Replace("\b", "\\b");
            escaped = escaped.Replace("\t", "\\t");
            escaped = escaped.Replace("\f", "\\f");
            // Drops one character at a time until the text fits in bytes - 4, then appends the
            // four-byte " ...", so the result stays within bytes. For example, with bytes 10 and
            // 12 bytes of ASCII, 6 characters are kept plus the suffix.
            if (bytes > 5 && escaped.Bytes(System.Text.Encoding.UTF8).Length > bytes)
            {
                do
                {
                    escaped = escaped.Substring(0, escaped.Length - 1);
                }
                while (escaped.Bytes(System.Text.Encoding.UTF8).Length > bytes - 4);
                escaped += " ...";
            }

            return escaped;
        }
        
        public static int IndexOf(this string[] array, string item)
        {
            if (array == null)
            {
                return -1;
            }

            int length = array.Length;
            if (length < 1)
            {
                return -1;
            }

            for (int i = 0; i < length; i++)
            {
                if (array[i] == item)
                {
                    return i;
                }
            }

            return -1;
        }

        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<TValue> items, Func<TValue, TKey> key)
        {
            if (items == null || key == null)
            {
                return new Dictionary<TKey, TValue>();
            }

            Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();
            foreach (TValue item in items)
            {
                if (item is object)
                {
                    TKey k = key(item);
                    if (k.IsNull() == false)
                    {
                        // Duplicate keys keep the first item. Null items and null keys are
                        // skipped.
                        if (dictionary.ContainsKey(k) == false)
                        {
                            dictionary.Add(k, item);
                        }
                    }
                }
            }

            return dictionary;
        }
        
        public static string[] SplitValues(this string input, params char[] separators)
        {
            if (input.IsEmpty())
            {
                return new string[0];
            }

            if (separators.IsEmpty())
            {
                // These separators apply when none are passed: CR, LF, tab, pipe and comma. For
                // example, "a, b||c" gives a, b and c.
                separators = new char[] { '\r', '\n', '\t', '|', ',' };
            }

            string[] parts = input.Split(separators);
            List<string> list = new List<string>(parts.Length);
            foreach (string part in parts)
            {
                string trim = part.ToTrim(false);
                if (trim.IsEmpty() == false)
                {
                    list.Add(trim);
                }
            }

            return list.ToArray();
        }

    }
}
