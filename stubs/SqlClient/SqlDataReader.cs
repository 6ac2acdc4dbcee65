// Stand-in for System.Data.SqlClient (SQL Server) on SQLite: the data reader. It wraps SqliteDataReader and gives
// each column the .NET type that SQL Server would give, taken from the column's declared type:
// datetime/datetime2/smalldatetime/date -> DateTime, bit -> bool, tinyint -> byte, smallint -> short,
// int/integer -> int, bigint -> long, decimal/numeric/money -> decimal, float -> double, real -> double,
// uniqueidentifier -> Guid, char/varchar/nchar/nvarchar/text -> string, binary/varbinary/image -> byte[].
// A column with no declared type (an expression) keeps SQLite's type (long read as int, like count(*) in SQL Server),
// except text in the stored date format 'yyyy-MM-dd HH:mm:ss.fff', which reads as DateTime.
// The rows of a batch that runs procedures are read ahead into tables (SqlCommand): the reader then wraps a
// DataTableReader, whose columns are named by their .NET types.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{

    public sealed class SqlDataReader : DbDataReader
    {

        enum Kind { Unknown, String, Int32, Int64, Int16, Byte, Boolean, Decimal, Double, DateTime, Guid, Bytes, Dynamic }

        static readonly Regex _storedDate = new Regex(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}\.\d{3}$", RegexOptions.Compiled);

        readonly DbDataReader _inner;
        readonly IDisposable _command;
        readonly SqlConnection _closeConnection;
        IDisposable _gate;
        Kind[] _kinds;
        bool _closed;
        // The first row may be read ahead, so that a column with no declared type can be typed from its value
        // before the caller reads (DataTable.Load asks for the types first).
        bool _started, _peeked, _peekResult;

        internal SqlDataReader(DbDataReader inner, IDisposable command, SqlConnection closeConnection, IDisposable gate)
        {
            _gate = gate;
            _inner = inner;
            _command = command;
            _closeConnection = closeConnection;
        }

        public override int Depth => 0;

        public override int FieldCount => _inner.FieldCount;

        public override bool HasRows => _inner.HasRows;

        public override bool IsClosed => _closed;

        public override int RecordsAffected => _inner.RecordsAffected;

        public override int VisibleFieldCount => _inner.FieldCount;

        public override object this[int ordinal] => GetValue(ordinal);

        public override object this[string name] => GetValue(GetOrdinal(name));

        public override bool Read()
        {
            _started = true;
            if (_peeked)
            {
                _peeked = false;
                return _peekResult;
            }
            return _inner.Read();
        }

        public override bool NextResult()
        {
            _kinds = null;
            _started = _peeked = false;
            return _inner.NextResult();
        }

        public override void Close()
        {
            if (_closed) return;
            _closed = true;
            try
            {
                _inner.Dispose();
                _command?.Dispose();
            }
            finally
            {
                _gate?.Dispose();
                _gate = null;
            }
            _closeConnection?.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }

        public override string GetName(int ordinal) => _inner.GetName(ordinal);

        public override int GetOrdinal(string name)
        {
            for (int i = 0; i < _inner.FieldCount; i++)
            {
                if (string.Equals(_inner.GetName(i), name, StringComparison.Ordinal)) return i;
            }
            for (int i = 0; i < _inner.FieldCount; i++)
            {
                if (string.Equals(_inner.GetName(i), name, StringComparison.OrdinalIgnoreCase)) return i;
            }
            throw new IndexOutOfRangeException(name);
        }

        /// <summary>
        /// Gives nvarchar for every text column and decimal for money columns, where SqlClient
        /// names the column's own server type (varchar, char, ntext, money and so on).
        /// </summary>
        public override string GetDataTypeName(int ordinal)
        {
            switch (KindOf(ordinal))
            {
                case Kind.String: return "nvarchar";
                case Kind.Int32: return "int";
                case Kind.Int64: return "bigint";
                case Kind.Int16: return "smallint";
                case Kind.Byte: return "tinyint";
                case Kind.Boolean: return "bit";
                case Kind.Decimal: return "decimal";
                case Kind.Double: return "float";
                case Kind.DateTime: return "datetime";
                case Kind.Guid: return "uniqueidentifier";
                case Kind.Bytes: return "varbinary";
                default: return "sql_variant";
            }
        }

        public override Type GetFieldType(int ordinal)
        {
            switch (KindOf(ordinal))
            {
                case Kind.String: return typeof(string);
                case Kind.Int32: return typeof(int);
                case Kind.Int64: return typeof(long);
                case Kind.Int16: return typeof(short);
                case Kind.Byte: return typeof(byte);
                case Kind.Boolean: return typeof(bool);
                case Kind.Decimal: return typeof(decimal);
                case Kind.Double: return typeof(double);
                case Kind.DateTime: return typeof(DateTime);
                case Kind.Guid: return typeof(Guid);
                case Kind.Bytes: return typeof(byte[]);
                default: return typeof(object);
            }
        }

        /// <summary>The declared type of a column as SQLite reports it ("" where it has none).</summary>
        public string GetDeclaredType(int ordinal)
        {
            return _inner.GetDataTypeName(ordinal) ?? "";
        }

        Kind KindOf(int ordinal)
        {
            if (_kinds == null || _kinds.Length != _inner.FieldCount) _kinds = new Kind[_inner.FieldCount];
            var kind = _kinds[ordinal];
            if (kind != Kind.Unknown) return kind;
            var declared = _inner.GetDataTypeName(ordinal) ?? "";
            kind = FromDeclared(declared);
            // SQLite names a column with no declared type after the value in the current row ("TEXT", "INTEGER", ...):
            // text in the stored date format is a date there.
            if (kind == Kind.String && declared == "TEXT" && Peek(ordinal) is string text && _storedDate.IsMatch(text)) kind = Kind.DateTime;
            if (kind == Kind.Unknown)
            {
                // No declared type: look at the value in the current row.
                var value = Peek(ordinal);
                if (value is string s && _storedDate.IsMatch(s)) kind = Kind.DateTime;
                else if (value is long) kind = Kind.Int32;
                else if (value is double) kind = Kind.Double;
                else if (value is byte[]) kind = Kind.Bytes;
                else kind = Kind.String;
            }
            _kinds[ordinal] = kind;
            return kind;
        }

        object Peek(int ordinal)
        {
            if (!_started && !_peeked)
            {
                _peekResult = _inner.Read();
                _peeked = true;
            }
            if (_peeked && !_peekResult) return null;
            try { return _inner.IsDBNull(ordinal) ? null : _inner.GetValue(ordinal); }
            catch (InvalidOperationException) { return null; }
        }

        /// <summary>
        /// A declared time or timestamp falls to the default and reads as string, datetimeoffset
        /// reads as DateTime and real as double, where SqlClient gives TimeSpan, byte[],
        /// DateTimeOffset and float.
        /// </summary>
        static Kind FromDeclared(string declared)
        {
            var type = declared.Trim().ToLowerInvariant();
            var paren = type.IndexOf('(');
            if (paren >= 0) type = type.Substring(0, paren).Trim();
            switch (type)
            {
                case "": return Kind.Unknown;
                // SQLite's own names where a column has no declared type; "blob" also stands for NULL there.
                case "integer": return Kind.Int32;
                case "real": return Kind.Double;
                case "text": return Kind.String;
                case "blob": return Kind.Unknown;
                case "datetime": case "datetime2": case "smalldatetime": case "date": case "datetimeoffset": case "timestamp without time zone": return Kind.DateTime;
                case "bit": case "bool": case "boolean": return Kind.Boolean;
                case "tinyint": case "byte": return Kind.Byte;
                case "smallint": case "int16": return Kind.Int16;
                case "single": return Kind.Double;
                case "byte[]": return Kind.Bytes;
                case "object": return Kind.Dynamic;
                case "int": case "mediumint": case "int32": return Kind.Int32;
                case "bigint": case "int64": case "long": return Kind.Int64;
                case "decimal": case "numeric": case "money": case "smallmoney": return Kind.Decimal;
                case "float": case "double": case "double precision": return Kind.Double;
                case "uniqueidentifier": case "guid": return Kind.Guid;
                case "binary": case "varbinary": case "image": case "rowversion": return Kind.Bytes;
                default: return Kind.String;
            }
        }

        /// <summary>An SQLite value as a column of that declared type gives it.</summary>
        internal static object Typed(string declared, object raw)
        {
            if (raw == null || raw is DBNull) return DBNull.Value;
            var kind = FromDeclared(declared ?? "");
            return kind == Kind.Unknown ? raw : Map(kind, raw);
        }

        /// <summary>
        /// Also true where Map turns blank text in a date, bit, uniqueidentifier or numeric column
        /// into DBNull, whereas SqlClient reports only a stored NULL.
        /// </summary>
        public override bool IsDBNull(int ordinal) => GetValue(ordinal) is DBNull;

        public override object GetValue(int ordinal)
        {
            if (_inner.IsDBNull(ordinal)) return DBNull.Value;
            var raw = _inner.GetValue(ordinal);
            return Map(KindOf(ordinal), raw);
        }

        /// <summary>
        /// A value that cannot be converted, such as text abc in an int column or a date string
        /// that does not parse, comes back as SQLite gave it, so GetValue can disagree with
        /// GetFieldType; SqlClient's values always have the column's type.
        /// </summary>
        static object Map(Kind kind, object raw)
        {
            try
            {
                switch (kind)
                {
                    case Kind.String:
                        switch (raw)
                        {
                            case string s: return s;
                            case double d: return d.ToString(CultureInfo.InvariantCulture);
                            case byte[] b: return System.Text.Encoding.UTF8.GetString(b);
                            default: return Convert.ToString(raw, CultureInfo.InvariantCulture);
                        }
                    case Kind.DateTime:
                        if (raw is string text)
                        {
                            if (TSqlFunctions.TryParseDate(text, out DateTime date)) return date;
                            if (text.Trim().Length == 0) return DBNull.Value;
                            return raw;
                        }
                        if (TSqlFunctions.TryDate(raw, out DateTime number)) return number;
                        return raw;
                    case Kind.Boolean:
                        switch (raw)
                        {
                            case long l: return l != 0;
                            case double d: return d != 0;
                            case string s:
                                s = s.Trim();
                                if (s.Length == 0) return DBNull.Value;
                                if (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase)) return true;
                                if (s == "0" || s.Equals("false", StringComparison.OrdinalIgnoreCase)) return false;
                                return raw;
                            default: return raw;
                        }
                    case Kind.Guid:
                        if (raw is byte[] bytes && bytes.Length == 16) return new Guid(bytes);
                        if (raw is string g)
                        {
                            if (Guid.TryParse(g, out Guid guid)) return guid;
                            if (g.Trim().Length == 0) return DBNull.Value;
                        }
                        return raw;
                    case Kind.Bytes:
                        if (raw is string bs) return System.Text.Encoding.UTF8.GetBytes(bs);
                        return raw;
                    case Kind.Int32:
                    case Kind.Int64:
                    case Kind.Int16:
                    case Kind.Byte:
                    case Kind.Decimal:
                    case Kind.Double:
                        return Number(kind, raw);
                    default:
                        return raw;
                }
            }
            catch (FormatException) { return raw; }
            catch (InvalidCastException) { return raw; }
            catch (OverflowException) { return raw; }
        }

        static object Number(Kind kind, object raw)
        {
            if (raw is string s)
            {
                s = s.Trim();
                if (s.Length == 0) return DBNull.Value;
                if (s.Equals("true", StringComparison.OrdinalIgnoreCase)) raw = 1L;
                else if (s.Equals("false", StringComparison.OrdinalIgnoreCase)) raw = 0L;
                else if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l)) raw = l;
                else if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) raw = d;
                else return raw;
            }
            switch (kind)
            {
                case Kind.Int32:
                    // A long outside the int range is returned as it is, so 3000000000 in an int
                    // column reads as long while GetFieldType says int.
                    if (raw is long l32 && (l32 > int.MaxValue || l32 < int.MinValue)) return l32;
                    return Convert.ToInt32(raw, CultureInfo.InvariantCulture);
                case Kind.Int64: return Convert.ToInt64(raw, CultureInfo.InvariantCulture);
                case Kind.Int16: return Convert.ToInt16(raw, CultureInfo.InvariantCulture);
                case Kind.Byte: return Convert.ToByte(raw, CultureInfo.InvariantCulture);
                case Kind.Decimal: return Convert.ToDecimal(raw, CultureInfo.InvariantCulture);
                default: return Convert.ToDouble(raw, CultureInfo.InvariantCulture);
            }
        }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++) values[i] = GetValue(i);
            return count;
        }

        /// <summary>
        /// A value of another type is converted with Convert.ChangeType, so GetInt32 on a bigint or
        /// text column works here, where SqlClient's typed getters throw InvalidCastException; a
        /// null throws InvalidCastException here but SqlNullValueException in SqlClient.
        /// </summary>
        T As<T>(int ordinal)
        {
            var value = GetValue(ordinal);
            if (value is DBNull) throw new InvalidCastException("Data is Null. This method or property cannot be called on Null values.");
            if (value is T typed) return typed;
            if (typeof(T) == typeof(DateTime) && value is string s && TSqlFunctions.TryParseDate(s, out DateTime date)) return (T)(object)date;
            if (typeof(T) == typeof(Guid)) return (T)(object)Guid.Parse(Convert.ToString(value, CultureInfo.InvariantCulture));
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public override bool GetBoolean(int ordinal) => As<bool>(ordinal);

        public override byte GetByte(int ordinal) => As<byte>(ordinal);

        /// <summary>
        /// Returns the first character of the text and throws on empty text, where SqlClient's
        /// GetChar throws NotSupportedException.
        /// </summary>
        public override char GetChar(int ordinal) => As<string>(ordinal)[0];

        public override DateTime GetDateTime(int ordinal) => As<DateTime>(ordinal);

        public override decimal GetDecimal(int ordinal) => As<decimal>(ordinal);

        public override double GetDouble(int ordinal) => As<double>(ordinal);

        public override float GetFloat(int ordinal) => As<float>(ordinal);

        public override Guid GetGuid(int ordinal) => As<Guid>(ordinal);

        public override short GetInt16(int ordinal) => As<short>(ordinal);

        public override int GetInt32(int ordinal) => As<int>(ordinal);

        public override long GetInt64(int ordinal) => As<long>(ordinal);

        public override string GetString(int ordinal) => As<string>(ordinal);

        /// <summary>
        /// A null gives default for reference types and Nullable&lt;T&gt; here, where SqlClient
        /// throws SqlNullValueException; other values are converted as the typed getters do, and
        /// enums from their number.
        /// </summary>
        public override T GetFieldValue<T>(int ordinal)
        {
            var value = GetValue(ordinal);
            if (value is DBNull)
            {
                if (default(T) == null) return default;
                throw new InvalidCastException("Data is Null. This method or property cannot be called on Null values.");
            }
            if (value is T typed) return typed;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target == typeof(DateTime) && value is string s && TSqlFunctions.TryParseDate(s, out DateTime date)) return (T)(object)date;
            if (target == typeof(Guid)) return (T)(object)Guid.Parse(Convert.ToString(value, CultureInfo.InvariantCulture));
            if (target.IsEnum) return (T)Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            var bytes = As<byte[]>(ordinal);
            if (buffer == null) return bytes.Length;
            int count = (int)Math.Max(0, Math.Min(length, bytes.Length - dataOffset));
            Array.Copy(bytes, dataOffset, buffer, bufferOffset, count);
            return count;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            var text = As<string>(ordinal);
            if (buffer == null) return text.Length;
            int count = (int)Math.Max(0, Math.Min(length, text.Length - dataOffset));
            text.CopyTo((int)dataOffset, buffer, bufferOffset, count);
            return count;
        }

        public override IEnumerator GetEnumerator() => new DbEnumerator(this, false);

        /// <summary>
        /// The columns with their mapped types. No column is reported as key, unique or not null, so that a DataTable
        /// loaded from a join keeps every row.
        /// </summary>
        public override DataTable GetSchemaTable()
        {
            var table = new DataTable("SchemaTable");
            table.Columns.Add("ColumnName", typeof(string));
            table.Columns.Add("ColumnOrdinal", typeof(int));
            table.Columns.Add("ColumnSize", typeof(int));
            table.Columns.Add("NumericPrecision", typeof(short));
            table.Columns.Add("NumericScale", typeof(short));
            table.Columns.Add("IsUnique", typeof(bool));
            table.Columns.Add("IsKey", typeof(bool));
            table.Columns.Add("BaseColumnName", typeof(string));
            table.Columns.Add("BaseTableName", typeof(string));
            table.Columns.Add("DataType", typeof(Type));
            table.Columns.Add("AllowDBNull", typeof(bool));
            table.Columns.Add("ProviderType", typeof(int));
            table.Columns.Add("IsAliased", typeof(bool));
            table.Columns.Add("IsExpression", typeof(bool));
            table.Columns.Add("IsIdentity", typeof(bool));
            table.Columns.Add("IsAutoIncrement", typeof(bool));
            table.Columns.Add("IsRowVersion", typeof(bool));
            table.Columns.Add("IsHidden", typeof(bool));
            table.Columns.Add("IsLong", typeof(bool));
            table.Columns.Add("IsReadOnly", typeof(bool));
            table.Columns.Add("DataTypeName", typeof(string));
            for (int i = 0; i < FieldCount; i++)
            {
                var row = table.NewRow();
                row["ColumnName"] = GetName(i);
                row["ColumnOrdinal"] = i;
                // ColumnSize is -1 and NumericPrecision and NumericScale are null for every
                // column, where SqlClient fills them from each column's type.
                row["ColumnSize"] = -1;
                row["NumericPrecision"] = DBNull.Value;
                row["NumericScale"] = DBNull.Value;
                row["IsUnique"] = false;
                row["IsKey"] = false;
                row["BaseColumnName"] = GetName(i);
                row["BaseTableName"] = DBNull.Value;
                row["DataType"] = GetFieldType(i);
                row["AllowDBNull"] = true;
                row["ProviderType"] = (int)SqlParameter.ToSqlDbType(DbTypeOf(GetFieldType(i)));
                row["IsAliased"] = false;
                row["IsExpression"] = false;
                row["IsIdentity"] = false;
                row["IsAutoIncrement"] = false;
                row["IsRowVersion"] = false;
                row["IsHidden"] = false;
                row["IsLong"] = false;
                row["IsReadOnly"] = false;
                row["DataTypeName"] = GetDataTypeName(i);
                table.Rows.Add(row);
            }
            return table;
        }

        static DbType DbTypeOf(Type type)
        {
            if (type == typeof(int)) return DbType.Int32;
            if (type == typeof(long)) return DbType.Int64;
            if (type == typeof(short)) return DbType.Int16;
            if (type == typeof(byte)) return DbType.Byte;
            if (type == typeof(bool)) return DbType.Boolean;
            if (type == typeof(decimal)) return DbType.Decimal;
            if (type == typeof(double)) return DbType.Double;
            if (type == typeof(DateTime)) return DbType.DateTime;
            if (type == typeof(Guid)) return DbType.Guid;
            if (type == typeof(byte[])) return DbType.Binary;
            return DbType.String;
        }

    }

}
