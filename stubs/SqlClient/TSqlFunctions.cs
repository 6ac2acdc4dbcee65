// Stand-in for System.Data.SqlClient (SQL Server) on SQLite: the T-SQL functions that SQLite lacks,
// registered on every connection. Dates are text 'yyyy-MM-dd HH:mm:ss.fff' so that they compare and sort.
// Registered: getdate, sysdatetime, getutcdate, len, datalength, datediff, dateadd, datepart, datename,
// year, month, day, convert (the rewriter turns convert(type, x[, style]) and cast(x as type) into
// convert('type', x[, style])), charindex, left, right, stuff, replicate, space, newid, format, ceiling,
// isnumeric, str, round with three arguments, fn_find, tsql_add (T-SQL '+' where the operand types decide);
// the collation tsql_date (a date text compared as a date).
using System;
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{

    internal static class TSqlFunctions
    {

        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";

        static readonly string[] _dateFormats = new string[]
        {
            "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd",
            "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFFK",
            "yyyy/MM/dd HH:mm:ss.FFFFFFF", "yyyy/MM/dd HH:mm:ss", "yyyy/MM/dd", "yyyy/M/d H:mm:ss", "yyyy/M/d", "yyyy-M-d H:mm:ss", "yyyy-M-d",
            "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyy.MM.dd",
        };

        public static string FormatDate(DateTime value) => value.ToString(DateFormat, CultureInfo.InvariantCulture);

        public static bool TryParseDate(string text, out DateTime value)
        {
            value = default;
            if (string.IsNullOrWhiteSpace(text)) return false;
            text = text.Trim();
            if (DateTime.TryParseExact(text, _dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out value)) return true;
            if (text.Length < 6 || !char.IsDigit(text[0])) return false;
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out value);
        }

        /// <summary>A date from an SQLite value (text; a number counts days from 1900-01-01 as SQL Server does).</summary>
        public static bool TryDate(object value, out DateTime date)
        {
            date = default;
            switch (value)
            {
                case string s: return TryParseDate(s, out date);
                case long l: date = new DateTime(1900, 1, 1).AddDays(l); return true;
                case double d: date = new DateTime(1900, 1, 1).AddDays(d); return true;
                case DateTime dt: date = dt; return true;
                default: return false;
            }
        }

        static bool IsNull(object value) => value == null || value is DBNull;

        static string Text(object value)
        {
            switch (value)
            {
                case null: return null;
                case DBNull _: return null;
                case string s: return s;
                case double d: return d.ToString("0.###############", CultureInfo.InvariantCulture);
                case byte[] b: return Encoding.UTF8.GetString(b);
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        static bool TryNumber(object value, out double number)
        {
            number = 0;
            switch (value)
            {
                case long l: number = l; return true;
                case double d: number = d; return true;
                case string s: return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
                default: return false;
            }
        }

        static long Int(object value)
        {
            if (value is long l) return l;
            if (TryNumber(value, out double d)) return (long)d;
            throw new ArgumentException("Not a number: " + Text(value));
        }

        static object Arg(object[] args, int index) => index < args.Length ? args[index] : null;

        public static void Register(SqliteConnection connection)
        {
            connection.CreateFunction("getdate", (object[] a) => (object)FormatDate(DateTime.Now), false);
            // This gives the same millisecond text as getdate, while SQL Server's SYSDATETIME is a
            // datetime2(7) with seven fractional digits.
            connection.CreateFunction("sysdatetime", (object[] a) => (object)FormatDate(DateTime.Now), false);
            connection.CreateFunction("getutcdate", (object[] a) => (object)FormatDate(DateTime.UtcNow), false);
            connection.CreateFunction("newid", (object[] a) => (object)Guid.NewGuid().ToString("D").ToUpperInvariant(), false);
            connection.CreateFunction("len", (object[] a) => IsNull(Arg(a, 0)) ? DBNull.Value : (object)(long)Text(a[0]).TrimEnd(' ').Length, true);
            // Every text counts two bytes per character here, as nvarchar does; SQL Server's
            // DATALENGTH gives one byte per character for varchar, so a varchar 'abc' measures 3
            // there but 6 here.
            connection.CreateFunction("datalength", (object[] a) => IsNull(Arg(a, 0)) ? DBNull.Value : (object)(long)(a[0] is byte[] b ? b.Length : Encoding.Unicode.GetByteCount(Text(a[0]))), true);
            connection.CreateFunction("datediff", (object[] a) => DateDiff(a), true);
            connection.CreateFunction("dateadd", (object[] a) => DateAdd(a), true);
            connection.CreateFunction("datepart", (object[] a) => DatePart(a), true);
            connection.CreateFunction("datename", (object[] a) => DateName(a), true);
            connection.CreateFunction("year", (object[] a) => DatePart(new object[] { "year", Arg(a, 0) }), true);
            connection.CreateFunction("month", (object[] a) => DatePart(new object[] { "month", Arg(a, 0) }), true);
            connection.CreateFunction("day", (object[] a) => DatePart(new object[] { "day", Arg(a, 0) }), true);
            connection.CreateFunction("convert", (object[] a) => ConvertTo(a), true);
            connection.CreateFunction("charindex", (object[] a) => CharIndex(a), true);
            connection.CreateFunction("left", (object[] a) => Left(a), true);
            connection.CreateFunction("right", (object[] a) => Right(a), true);
            connection.CreateFunction("stuff", (object[] a) => Stuff(a), true);
            connection.CreateFunction("replicate", (object[] a) => IsNull(Arg(a, 0)) || IsNull(Arg(a, 1)) ? DBNull.Value : (object)Repeat(Text(a[0]), Int(a[1])), true);
            connection.CreateFunction("space", (object[] a) => IsNull(Arg(a, 0)) ? DBNull.Value : (object)Repeat(" ", Int(a[0])), true);
            connection.CreateFunction("format", (object[] a) => Format(a), true);
            connection.CreateFunction("ceiling", (object[] a) => TryNumber(Arg(a, 0), out double d) ? (object)Math.Ceiling(d) : DBNull.Value, true);
            // This accepts only what double.TryParse with NumberStyles.Float reads, while SQL
            // Server's ISNUMERIC also gives 1 for texts such as '$', which give 0 here.
            connection.CreateFunction("isnumeric", (object[] a) => (object)(TryNumber(Arg(a, 0), out _) ? 1L : 0L), true);
            connection.CreateFunction("str", (object[] a) => Str(a), true);
            // round(x, n, f): f other than 0 truncates (the builtin round takes one or two arguments).
            connection.CreateFunction("tsql_xtype", (object[] a) => (object)XType(Text(Arg(a, 0))), true);
            connection.CreateFunction("tsql_length", (object[] a) => (object)XLength(Text(Arg(a, 0))), true);
            connection.CreateFunction("tsql_add", (object[] a) => Add(Arg(a, 0), Arg(a, 1)), true);
            connection.CreateFunction("round", (object[] a) => Round(a), true);
            // fn_find(find, text, n): the position of the n-th find in text, 0 where there is none (a function
            // of the project's database).
            connection.CreateFunction("fn_find", (object[] a) => FnFind(a), true);
            // tsql_date: the collation of a date text that a comparison names (TSqlRewriter): two dates compare as dates
            // ('2026-12-15' = '2026-12-15 00:00:00.000'), other texts as texts.
            connection.CreateCollation("tsql_date", (x, y) => TryParseDate(x, out DateTime a) && TryParseDate(y, out DateTime b)
                ? a.CompareTo(b) : string.Compare(x, y, StringComparison.OrdinalIgnoreCase));
        }

        static string Repeat(string text, long count)
        {
            if (count < 0) return null;
            var builder = new StringBuilder();
            for (long i = 0; i < count; i++) builder.Append(text);
            return builder.ToString();
        }

        static string Part(object value)
        {
            var part = (Text(value) ?? "").Trim().Trim('\'', '"', '[', ']').ToLowerInvariant();
            switch (part)
            {
                case "yy": case "yyyy": case "year": return "year";
                case "qq": case "q": case "quarter": return "quarter";
                case "mm": case "m": case "month": return "month";
                case "dy": case "y": case "dayofyear": return "dayofyear";
                case "dd": case "d": case "day": return "day";
                // iso_week, isowk and isoww are taken as week, so datepart(iso_week, x) gives the
                // Sunday-based week number here, not SQL Server's ISO 8601 week.
                case "wk": case "ww": case "week": case "iso_week": case "isowk": case "isoww": return "week";
                case "dw": case "w": case "weekday": return "weekday";
                case "hh": case "hour": return "hour";
                case "mi": case "n": case "minute": return "minute";
                case "ss": case "s": case "second": return "second";
                case "ms": case "millisecond": return "millisecond";
                default: throw new ArgumentException("Unknown date part: " + part);
            }
        }

        static object DateDiff(object[] a)
        {
            var part = Part(Arg(a, 0));
            if (!TryDate(Arg(a, 1), out DateTime start) || !TryDate(Arg(a, 2), out DateTime end)) return DBNull.Value;
            long result;
            switch (part)
            {
                case "year": result = end.Year - start.Year; break;
                case "quarter": result = (end.Year - start.Year) * 4 + (end.Month - 1) / 3 - (start.Month - 1) / 3; break;
                case "month": result = (end.Year - start.Year) * 12 + end.Month - start.Month; break;
                case "day": case "dayofyear": case "weekday": result = (long)(end.Date - start.Date).TotalDays; break;
                case "week": result = (long)Math.Floor((end.Date.AddDays(-(int)end.DayOfWeek) - start.Date.AddDays(-(int)start.DayOfWeek)).TotalDays / 7); break;
                case "hour": result = (long)(Trunc(end, TimeSpan.TicksPerHour) - Trunc(start, TimeSpan.TicksPerHour)).TotalHours; break;
                case "minute": result = (long)(Trunc(end, TimeSpan.TicksPerMinute) - Trunc(start, TimeSpan.TicksPerMinute)).TotalMinutes; break;
                case "second": result = (long)(Trunc(end, TimeSpan.TicksPerSecond) - Trunc(start, TimeSpan.TicksPerSecond)).TotalSeconds; break;
                default: result = (long)(Trunc(end, TimeSpan.TicksPerMillisecond) - Trunc(start, TimeSpan.TicksPerMillisecond)).TotalMilliseconds; break;
            }
            return result;
        }

        static DateTime Trunc(DateTime value, long ticks) => new DateTime(value.Ticks - value.Ticks % ticks);

        static object DateAdd(object[] a)
        {
            var part = Part(Arg(a, 0));
            if (IsNull(Arg(a, 1)) || !TryDate(Arg(a, 2), out DateTime date)) return DBNull.Value;
            TryNumber(a[1], out double number);
            var n = (int)Math.Truncate(number);
            switch (part)
            {
                case "year": date = date.AddYears(n); break;
                case "quarter": date = date.AddMonths(3 * n); break;
                case "month": date = date.AddMonths(n); break;
                case "week": date = date.AddDays(7 * n); break;
                case "hour": date = date.AddHours(n); break;
                case "minute": date = date.AddMinutes(n); break;
                case "second": date = date.AddSeconds(n); break;
                case "millisecond": date = date.AddMilliseconds(n); break;
                default: date = date.AddDays(n); break;
            }
            return FormatDate(date);
        }

        static object DatePart(object[] a)
        {
            var part = Part(Arg(a, 0));
            if (!TryDate(Arg(a, 1), out DateTime date)) return DBNull.Value;
            switch (part)
            {
                case "year": return (long)date.Year;
                case "quarter": return (long)((date.Month - 1) / 3 + 1);
                case "month": return (long)date.Month;
                case "dayofyear": return (long)date.DayOfYear;
                case "day": return (long)date.Day;
                // Weeks start on Sunday whatever SET DATEFIRST says, while SQL Server's week and
                // weekday follow DATEFIRST: under DATEFIRST 1 a Monday's weekday is 1 there, but
                // here it is always DayOfWeek 1 + 1 = 2.
                case "week": return (long)((date.DayOfYear + (int)new DateTime(date.Year, 1, 1).DayOfWeek - 1) / 7 + 1);
                case "weekday": return (long)date.DayOfWeek + 1;
                case "hour": return (long)date.Hour;
                case "minute": return (long)date.Minute;
                case "second": return (long)date.Second;
                default: return (long)date.Millisecond;
            }
        }

        static object DateName(object[] a)
        {
            var part = Part(Arg(a, 0));
            if (!TryDate(Arg(a, 1), out DateTime date)) return DBNull.Value;
            // Month and weekday names are always English (invariant culture, enum names), while
            // SQL Server gives them in the session's language.
            if (part == "month") return CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(date.Month);
            if (part == "weekday") return date.DayOfWeek.ToString();
            return Text(DatePart(a));
        }

        static object CharIndex(object[] a)
        {
            var find = Text(Arg(a, 0));
            var text = Text(Arg(a, 1));
            if (find == null || text == null) return DBNull.Value;
            var start = a.Length > 2 && !IsNull(a[2]) ? Math.Max(1, Int(a[2])) : 1;
            if (start > text.Length) return 0L;
            // The search always ignores case. SQL Server's CHARINDEX follows the collation of its
            // arguments, so under a case-sensitive collation it can give 0 where this gives a
            // position.
            return (long)(text.IndexOf(find, (int)start - 1, StringComparison.OrdinalIgnoreCase) + 1);
        }

        static object Left(object[] a)
        {
            var text = Text(Arg(a, 0));
            if (text == null || IsNull(Arg(a, 1))) return DBNull.Value;
            var n = Int(a[1]);
            if (n < 0) throw new ArgumentException("Invalid length parameter passed to the left function.");
            return n >= text.Length ? text : text.Substring(0, (int)n);
        }

        static object Right(object[] a)
        {
            var text = Text(Arg(a, 0));
            if (text == null || IsNull(Arg(a, 1))) return DBNull.Value;
            var n = Int(a[1]);
            if (n < 0) throw new ArgumentException("Invalid length parameter passed to the right function.");
            return n >= text.Length ? text : text.Substring(text.Length - (int)n);
        }

        static object Stuff(object[] a)
        {
            var text = Text(Arg(a, 0));
            if (text == null || IsNull(Arg(a, 1)) || IsNull(Arg(a, 2))) return DBNull.Value;
            var start = Int(a[1]);
            var length = Int(a[2]);
            if (start < 1 || start > text.Length || length < 0) return DBNull.Value;
            var insert = Text(Arg(a, 3)) ?? "";
            var end = Math.Min(text.Length, start - 1 + length);
            return text.Substring(0, (int)start - 1) + insert + text.Substring((int)end);
        }

        static object Format(object[] a)
        {
            var value = Arg(a, 0);
            var format = Text(Arg(a, 1));
            if (IsNull(value) || format == null) return DBNull.Value;
            var culture = a.Length > 2 && Text(a[2]) != null ? CultureInfo.GetCultureInfo(Text(a[2])) : CultureInfo.InvariantCulture;
            if (value is string s && TryParseDate(s, out DateTime date)) return date.ToString(format, culture);
            if (value is long l) return l.ToString(format, culture);
            if (TryNumber(value, out double d)) return ((decimal)d).ToString(format, culture);
            return Text(value);
        }

        static string BaseType(string declared, out int size)
        {
            size = -1;
            var type = (declared ?? "").Trim().ToLowerInvariant();
            var open = type.IndexOf('(');
            if (open < 0) return type;
            var inner = type.Substring(open + 1).TrimEnd(')', ' ').Split(',')[0].Trim();
            if (inner == "max") size = -1;
            else int.TryParse(inner, out size);
            return type.Substring(0, open).Trim();
        }

        /// <summary>The xtype that SQL Server's syscolumns gives for a declared type.</summary>
        static long XType(string declared)
        {
            switch (BaseType(declared, out _))
            {
                case "image": return 34;
                case "text": return 35;
                case "uniqueidentifier": return 36;
                case "date": return 40;
                case "time": return 41;
                case "datetime2": return 42;
                case "tinyint": return 48;
                case "smallint": return 52;
                case "int": case "integer": return 56;
                case "smalldatetime": return 58;
                case "real": return 59;
                case "money": return 60;
                case "datetime": return 61;
                case "float": return 62;
                case "ntext": return 99;
                case "bit": return 104;
                case "decimal": return 106;
                case "numeric": return 108;
                case "bigint": return 127;
                case "varbinary": return 165;
                case "varchar": return 167;
                case "binary": return 173;
                case "char": return 175;
                case "nvarchar": return 231;
                case "nchar": return 239;
                default: return 231;
            }
        }

        /// <summary>The length in bytes that SQL Server's syscolumns gives for a declared type.</summary>
        static long XLength(string declared)
        {
            var type = BaseType(declared, out int size);
            switch (type)
            {
                case "nvarchar": case "nchar": return size < 0 ? -1 : 2 * size;
                case "varchar": case "char": case "varbinary": case "binary": return size < 0 ? -1 : size;
                case "tinyint": case "bit": return 1;
                case "smallint": return 2;
                case "int": case "integer": case "real": case "smalldatetime": return 4;
                case "bigint": case "float": case "datetime": case "money": return 8;
                // This is always 9 bytes, which is SQL Server's length for precision 10 to 19, as
                // in the default decimal(18,0). In SQL Server, other precisions give 5, 13 or 17
                // bytes, and this stub does not read the precision.
                case "decimal": case "numeric": return 9;
                case "uniqueidentifier": return 16;
                case "date": return 3;
                case "datetime2": return 8;
                default: return 16;
            }
        }

        /// <summary>T-SQL '+': text + text concatenates, numbers add, a date plus a number adds days.</summary>
        static object Add(object a, object b)
        {
            if (IsNull(a) || IsNull(b)) return DBNull.Value;
            if (a is string sa && b is string sb) return sa + sb;
            if (a is string da && !(b is string) && TryNumber(b, out double days) && !TryNumber(a, out _) && TryParseDate(da, out DateTime date)) return FormatDate(date.AddDays(days));
            if (b is string db && !(a is string) && TryNumber(a, out double days2) && !TryNumber(b, out _) && TryParseDate(db, out DateTime date2)) return FormatDate(date2.AddDays(days2));
            if (a is long la && b is long lb) return la + lb;
            if (TryNumber(a, out double x) && TryNumber(b, out double y))
            {
                if (x == Math.Floor(x) && y == Math.Floor(y) && !(a is double) && !(b is double) && Math.Abs(x + y) < 9e15) return (long)(x + y);
                return x + y;
            }
            // A text that is neither a number nor a date meets a number here by concatenation:
            // 'abc' + 1 fails every test above and gives 'abc1'. SQL Server instead converts the
            // text to the number's type and raises a conversion error.
            return Text(a) + Text(b);
        }

        static object Round(object[] a)
        {
            if (!TryNumber(Arg(a, 0), out double d)) return DBNull.Value;
            var digits = a.Length > 1 && !IsNull(a[1]) ? (int)Int(a[1]) : 0;
            var truncate = a.Length > 2 && !IsNull(a[2]) && Int(a[2]) != 0;
            var factor = Math.Pow(10, digits);
            var result = truncate ? Math.Truncate(d * factor) / factor : Math.Round(d * factor, MidpointRounding.AwayFromZero) / factor;
            if (Arg(a, 0) is long && digits >= 0) return (long)result;
            return result;
        }

        static object FnFind(object[] a)
        {
            var find = Text(Arg(a, 0));
            var text = Text(Arg(a, 1));
            if (string.IsNullOrEmpty(find) || text == null || IsNull(Arg(a, 2))) return DBNull.Value;
            var n = Int(a[2]);
            int at = -1;
            for (long i = 0; i < n; i++)
            {
                at = text.IndexOf(find, at + 1, StringComparison.OrdinalIgnoreCase);
                if (at < 0) return 0L;
            }
            return (long)(at + 1);
        }

        static object Str(object[] a)
        {
            if (!TryNumber(Arg(a, 0), out double d)) return DBNull.Value;
            var length = a.Length > 1 ? (int)Int(a[1]) : 10;
            var decimals = a.Length > 2 ? (int)Int(a[2]) : 0;
            var text = Math.Round(d, decimals, MidpointRounding.AwayFromZero).ToString("F" + decimals, CultureInfo.InvariantCulture);
            return text.Length > length ? new string('*', length) : text.PadLeft(length);
        }

        /// <summary>convert('type', value[, style]).</summary>
        static object ConvertTo(object[] a)
        {
            var type = (Text(Arg(a, 0)) ?? "").Trim().ToLowerInvariant();
            var value = Arg(a, 1);
            if (IsNull(value)) return DBNull.Value;
            int? style = a.Length > 2 && !IsNull(a[2]) ? (int?)Int(a[2]) : null;
            int length = -1;
            int scale = 0;
            var open = type.IndexOf('(');
            var name = open < 0 ? type : type.Substring(0, open).Trim();
            if (open >= 0)
            {
                var inner = type.Substring(open + 1).TrimEnd(')', ' ').Split(',');
                if (inner[0].Trim() != "max" && int.TryParse(inner[0].Trim(), out int n)) length = n;
                if (inner.Length > 1 && int.TryParse(inner[1].Trim(), out int m)) scale = m;
            }
            switch (name)
            {
                case "varchar": case "nvarchar": case "char": case "nchar": case "text": case "ntext": case "sysname": case "xml":
                    {
                        string text;
                        if (style.HasValue && value is string s && TryParseDate(s, out DateTime date)) text = DateStyle(date, style.Value);
                        else text = Text(value);
                        if (length < 0 && open < 0 && (name == "varchar" || name == "nvarchar" || name == "char" || name == "nchar")) length = 30;
                        if (length >= 0 && text.Length > length) text = text.Substring(0, length);
                        return text;
                    }
                case "datetime": case "datetime2": case "smalldatetime": case "datetimeoffset":
                    {
                        if (TryDate(value, out DateTime date)) return FormatDate(date);
                        throw new FormatException("Conversion failed when converting date and/or time from character string: " + Text(value));
                    }
                case "date":
                    {
                        if (TryDate(value, out DateTime date)) return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                        throw new FormatException("Conversion failed when converting date from character string: " + Text(value));
                    }
                case "time":
                    {
                        if (TryDate(value, out DateTime date)) return date.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture);
                        return Text(value);
                    }
                case "int": case "bigint": case "smallint": case "tinyint": case "integer":
                    {
                        if (value is long) return value;
                        if (TryNumber(value, out double d)) return (long)Math.Truncate(d);
                        throw new FormatException("Conversion failed when converting the value '" + Text(value) + "' to data type " + name + ".");
                    }
                case "decimal": case "numeric": case "money": case "smallmoney":
                    {
                        if (!TryNumber(value, out double d)) throw new FormatException("Error converting data type to " + name + ": " + Text(value));
                        if (name == "money" || name == "smallmoney") scale = 4;
                        // The result is a double rounded to the scale, not an exact decimal, so
                        // digits beyond about 15 significant ones are lost where SQL Server's
                        // decimal keeps them.
                        return Math.Round(d, scale, MidpointRounding.AwayFromZero);
                    }
                case "float": case "real":
                    {
                        if (TryNumber(value, out double d)) return d;
                        throw new FormatException("Error converting data type to " + name + ": " + Text(value));
                    }
                case "bit":
                    {
                        if (value is string b && (b.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) || b.Trim().Equals("false", StringComparison.OrdinalIgnoreCase)))
                            return b.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) ? 1L : 0L;
                        if (TryNumber(value, out double d)) return d != 0 ? 1L : 0L;
                        throw new FormatException("Conversion failed when converting the value '" + Text(value) + "' to data type bit.");
                    }
                case "uniqueidentifier":
                    {
                        if (value is byte[] bytes && bytes.Length == 16) return new Guid(bytes).ToString("D").ToUpperInvariant();
                        if (Guid.TryParse(Text(value), out Guid guid)) return guid.ToString("D").ToUpperInvariant();
                        throw new FormatException("Conversion failed when converting from a character string to uniqueidentifier.");
                    }
                default:
                    return value;
            }
        }

        static string DateStyle(DateTime date, int style)
        {
            string format;
            switch (style)
            {
                case 1: format = "MM/dd/yy"; break;
                case 101: format = "MM/dd/yyyy"; break;
                case 2: format = "yy.MM.dd"; break;
                case 102: format = "yyyy.MM.dd"; break;
                case 3: format = "dd/MM/yy"; break;
                case 103: format = "dd/MM/yyyy"; break;
                case 4: format = "dd.MM.yy"; break;
                case 104: format = "dd.MM.yyyy"; break;
                case 5: format = "dd-MM-yy"; break;
                case 105: format = "dd-MM-yyyy"; break;
                case 8: case 108: case 24: format = "HH:mm:ss"; break;
                case 10: format = "MM-dd-yy"; break;
                case 110: format = "MM-dd-yyyy"; break;
                case 11: format = "yy/MM/dd"; break;
                case 111: format = "yyyy/MM/dd"; break;
                case 12: format = "yyMMdd"; break;
                case 112: format = "yyyyMMdd"; break;
                case 14: case 114: format = "HH:mm:ss:fff"; break;
                case 20: case 120: format = "yyyy-MM-dd HH:mm:ss"; break;
                case 21: case 25: case 121: format = "yyyy-MM-dd HH:mm:ss.fff"; break;
                case 23: format = "yyyy-MM-dd"; break;
                case 126: case 127: format = "yyyy-MM-ddTHH:mm:ss.fff"; break;
                // Styles not listed above fall to this style-0 form without an error, including
                // ones SQL Server knows such as 106 or 113. SQL Server raises an error for a style
                // it does not know, and pads style 0's day with a space where this pads it with a
                // zero.
                default: format = "MMM dd yyyy h:mmtt"; break;
            }
            return date.ToString(format, CultureInfo.InvariantCulture);
        }

    }

}
