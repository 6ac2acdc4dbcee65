/*
 * Stateless extension helpers on strings, dates, numbers and data clients. Besides escaping, array
 * search, dictionary building and value splitting, they convert between DateTime and timestamps
 * with an explicit UTC choice and fetch a record through an IDbClient. Distinct removes duplicate
 * strings, with separate handling for null, empty and single-space values. Int32 and Double
 * forward to NumberUtility. The only call between these methods is the Distinct array overload
 * forwarding to the sequence overload.
 */
using One;
using Apewer;
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace WebMes_L8
{
    public static partial class Extensions
    {

        /// <summary>
        /// 对字符串内容进行转义，以避免内容被恶意注入。
        /// </summary>
        /// <param name="text">要转义的字符串。</param>
        /// <param name="bytes">转义后字符串占用的最大字节数；小于等于 5 则不进行截断操作。</param>
        public static string Escape(this string text, int bytes = 0)
        {
            if (text.IsEmpty())
                return "";

            string escape = text ?? "";
            // Backslash is escaped before the other replacements insert backslashes. Only single
            // quotes are escaped; double quotes pass through unchanged.
            escape = escape.Replace("\\", "\\\\");
            escape = escape.Replace("'", @"\'");
            escape = escape.Replace("\n", @"\n");
            escape = escape.Replace("\r", @"\r");
            escape = escape.Replace("\b", @"\b");
            escape = escape.Replace("\t", @"\t");
            escape = escape.Replace("\f", @"\f");
            // Example: with bytes 10 and an escaped ASCII text of 12 bytes, characters are dropped
            // until 6 bytes remain, then " ..." adds 4, giving exactly 10. A limit of 5 or less
            // disables truncation.
            if (bytes > 5) // 自动截取过长字符串。
                if (escape.Bytes(Encoding.UTF8).Length > bytes)
                {
                    do
                        escape = escape.Substring(0, escape.Length - 1);
                    while (escape.Bytes(Encoding.UTF8).Length > bytes - 4);
                    escape += " ...";
                }
            return escape;
        }

        /// <summary>
        /// 从一个自负的数组中查找对应项目。
        /// </summary>
        public static int IndexOf(this string[] array, string item)
        {
            if (array == null)
                return -1;

            int length = array.Length;
            if (length < 1)
                return -1;

            // Compares with ==, so matching is ordinal and case-sensitive, and a null item matches
            // the first null element.
            for (int index = 0; index < length; index++)
                if (item == array[index])
                    return index;

            return -1;
        }

        /// <summary>
        /// 将指定的对象集合转换为 <see cref="Dictionary{TKey, TValue}"/>。
        /// 参数:
        ///   items: 要转换的对象集合。
        ///   key  : 提取键的委托。
        ///   TKey (类型参数): 提取出来的键。
        ///   TValue (类型参数): 对象的类型。
        /// </summary>
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<TValue> items, Func<TValue, TKey> key)
        {
            if (items == null || key == null)
                return new Dictionary<TKey, TValue>();

            Dictionary<TKey, TValue> dict = new Dictionary<TKey, TValue>();
            // Null items, null keys and repeated keys are skipped, so the first item for each key
            // wins. Unlike the LINQ method of the same name, duplicates raise no exception.
            foreach (TValue item in items)
            {
                if (item == null) // 容错。
                    continue;

                TKey x = key(item);
                if (x.IsNull())
                    continue;

                if (dict.ContainsKey(x))
                    continue;

                dict.Add(x, item);
            }

            return dict;

        }

        /// <summary>
        /// 拆分一个值，并将每个不同的项转换为单独字符串，最后将这些字符串转存到一个数组中。
        /// </summary>
        /// <param name="input">要拆分的字符串。</param>
        /// <param name="separators">分隔符。</param>
        public static string[] SplitValues(this string input, params char[] separators)
        {
            if (input.IsEmpty())
                return new string[0];

            if (separators.IsEmpty())
                separators = new char[] { '\r', '\n', '\t', '|', ',' };

            // Empty pieces from adjacent or trailing separators are dropped after trimming, so
            // a,,b| gives two values.
            var array = input.Split(separators);
            var list = new List<string>(array.Length);
            foreach (var item in array)
            {
                string trimmed = item.ToTrim(false);
                if (trimmed.IsEmpty())
                    continue;

                list.Add(trimmed);
            }

            return list.ToArray();
        }

        /// <summary>
        /// 转换为时间戳。
        /// </summary>
        /// <param name="dateTime">指定时间。</param>
        /// <param name="utc">参考世界协调时间(UTC)。</param>
        public static long Stamp(this DateTime dateTime, bool utc)
        {
            // When utc is true, the value is converted to UTC before stamping. A value of Utc kind
            // is left unchanged by ToUniversalTime, and one of Unspecified kind is treated as
            // local.
            return global::Extensions.Stamp(utc ? dateTime.ToUniversalTime() : dateTime);
        }

        /// <summary>
        /// 转换为日期和时间值。
        /// </summary>
        /// <param name="stamp">时间戳。</param>
        /// <param name="isUTC">参考世界协调时间(UTC)。</param>
        public static DateTime DateTime(this long stamp, bool isUTC)
        {
            var date = global::Extensions.DateTime(stamp);
            // When isUTC is true, the decoded value is marked Utc and converted to local time.
            // Otherwise it is only relabeled Local, without shifting the clock value.
            return isUTC ? ClockUtility.Clone(date, DateTimeKind.Utc).ToLocalTime() : ClockUtility.Clone(date, DateTimeKind.Local);
        }

        /// <summary>
        /// 使用一个有符号整数标记，获取指定记录。
        /// </summary>
        /// <typeparam name="T">指定记录的类型。</typeparam>
        /// <param name="source">指定数据源。</param>
        /// <param name="key">键。</param>
        /// <param name="flag">标记。</param>
        public static T Record<T>(this Apewer.Source.IDbClient source, string key, long flag = 0L) where T : class, Apewer.Source.IRecord, new()
        {
            // The flag defaults to 0 and is passed to Get unchanged.
            return source.Get<T>(key, flag);
        }

        /// <summary>
        /// 去除一组字符串中自负重复的内容。
        /// </summary>
        /// <param name="valid">忽略无效项。</param>
        public static string[] Distinct(this string[] strings, bool valid = true)
        {
            return Distinct((IEnumerable<string>)strings, valid);
        }

        /// <summary>
        /// 去除一组字符串中自负重复的内容。
        /// </summary>
        /// <param name="valid">忽略无效项。</param>
        public static string[] Distinct(this IEnumerable<string> strings, bool valid = true)
        {
            if (strings == null)
                return new string[0];

            // Items are kept in first-seen order. Each new ordinary item is compared with every
            // kept one, so the cost grows with the square of the count.
            var builder = new ArrayBuilder<string>(256);
            bool nullKept = false;
            bool emptyKept = false;
            bool space = false;
            foreach (var item in strings)
            {
                // The default section runs only for items that match none of the cases, whatever
                // its position. Null, "" and a single space are each kept once when valid is
                // false, and dropped when it is true. For example, {"a", null, "a", " ", "b"}
                // gives a, b when valid is true, and a, null, space, b when it is false.
                switch (item) 
                {
                    default:
                        {
                            bool match = false;
                            for (int i = 0; i < builder.Length; i++)
                            {
                                if (builder[i] != item)
                                    continue;

                                match = true;
                                break;
                            }
                            if (!match)
                                builder.Add(item);
                            break;
                        }
                    case null:
                        {
                            if (valid)
                                break;

                            if (nullKept)
                                break;

                            nullKept = true;
                            builder.Add(item);
                            break;
                        }
                    case "":
                        {
                            if (valid)
                                break;

                            if (emptyKept)
                                break;

                            emptyKept = true;
                            builder.Add(item);
                            break;
                        }
                    case " ":
                        {
                            if (valid)
                                break;

                            if (space)
                                break;

                            space = true;
                            builder.Add(item);
                            break;
                        }
                }
            }

            return builder.Export(false);
        }

        /// <summary>
        /// 将值转为 Int32 型整数。
        /// </summary>
        public static int Int32(this object target)
        {
            return NumberUtility.Int32(target);
        }

        /// <summary>
        /// 将值转为 Double 浮点数。
        /// </summary>
        public static double Double(this object target)
        {
            return NumberUtility.Double(target);
        }

    }
}
