// Stand-in for System.Data.SqlClient (SQL Server) on SQLite: parameters.
// Values are handed to SQLite by SqlCommand; a DateTime is bound as the text 'yyyy-MM-dd HH:mm:ss.fff'.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace System.Data.SqlClient
{

    public sealed class SqlParameter : DbParameter
    {

        string _name = "";
        object _value;
        DbType? _dbType;
        SqlDbType? _sqlDbType;

        public SqlParameter() { }

        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public SqlParameter(string parameterName, SqlDbType dbType)
        {
            ParameterName = parameterName;
            SqlDbType = dbType;
        }

        public SqlParameter(string parameterName, SqlDbType dbType, int size)
        {
            ParameterName = parameterName;
            SqlDbType = dbType;
            Size = size;
        }

        public SqlParameter(string parameterName, SqlDbType dbType, int size, string sourceColumn)
        {
            ParameterName = parameterName;
            SqlDbType = dbType;
            Size = size;
            SourceColumn = sourceColumn;
        }

        public override string ParameterName
        {
            get => _name;
            set => _name = value ?? "";
        }

        public override object Value
        {
            get => _value;
            set => _value = value;
        }

        public override DbType DbType
        {
            get
            {
                if (_dbType.HasValue) return _dbType.Value;
                if (_sqlDbType.HasValue) return ToDbType(_sqlDbType.Value);
                return InferDbType(_value);
            }
            // Setting DbType here leaves an earlier SqlDbType in place, so the two properties can
            // disagree; in SqlClient each setter also changes the other.
            set => _dbType = value;
        }

        public SqlDbType SqlDbType
        {
            get
            {
                if (_sqlDbType.HasValue) return _sqlDbType.Value;
                return ToSqlDbType(DbType);
            }
            set => _sqlDbType = value;
        }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public override bool IsNullable { get; set; }

        /// <summary>
        /// Size, Precision and Scale are only stored: BindValue never reads them. SqlClient instead
        /// trims a longer string or byte array to Size when it sends the value.
        /// </summary>
        public override int Size { get; set; }

        public override string SourceColumn { get; set; } = "";

        public override bool SourceColumnNullMapping { get; set; }

        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

        public override byte Precision { get; set; }

        public override byte Scale { get; set; }

        public override void ResetDbType()
        {
            _dbType = null;
            _sqlDbType = null;
        }

        public override string ToString() => _name;

        /// <summary>The name as SQLite binds it, with its prefix.</summary>
        internal string BindName
        {
            get
            {
                var name = _name.Trim();
                if (name.Length < 1) return name;
                if (name[0] == '@' || name[0] == ':' || name[0] == '$') return name;
                return "@" + name;
            }
        }

        /// <summary>The value as SQLite stores it.</summary>
        internal object BindValue()
        {
            var value = _value;
            if (value == null || value is DBNull) return DBNull.Value;
            var type = _sqlDbType;
            if (!type.HasValue && _dbType.HasValue) type = ToSqlDbType(_dbType.Value);
            if (type.HasValue && value is string text)
            {
                // A string sent to a typed parameter is converted the way SQL Server would.
                switch (type.Value)
                {
                    case SqlDbType.DateTime:
                    case SqlDbType.DateTime2:
                    case SqlDbType.SmallDateTime:
                    case SqlDbType.Date:
                        if (TSqlFunctions.TryParseDate(text, out DateTime parsed)) return TSqlFunctions.FormatDate(parsed);
                        break;
                }
            }
            return ToStorage(value);
        }

        /// <summary>Turns a .NET value into what SQLite stores for it.</summary>
        internal static object ToStorage(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case DBNull _: return DBNull.Value;
                case DateTime dt: return TSqlFunctions.FormatDate(dt);
                case DateTimeOffset dto: return TSqlFunctions.FormatDate(dto.LocalDateTime);
                case TimeSpan ts: return ts.ToString("c", CultureInfo.InvariantCulture);
                case Guid guid: return guid.ToString("D").ToUpperInvariant();
                case bool b: return b ? 1L : 0L;
                case decimal m: return (double)m;
                case Enum e: return Convert.ToInt64(e, CultureInfo.InvariantCulture);
                case char c: return c.ToString();
                case ulong ul: return (long)ul;
                default: return value;
            }
        }

        static DbType InferDbType(object value)
        {
            switch (value)
            {
                case null: return DbType.String;
                case DBNull _: return DbType.String;
                case string _: return DbType.String;
                case DateTime _: return DbType.DateTime;
                case DateTimeOffset _: return DbType.DateTimeOffset;
                case bool _: return DbType.Boolean;
                case byte _: return DbType.Byte;
                case short _: return DbType.Int16;
                case int _: return DbType.Int32;
                case long _: return DbType.Int64;
                case float _: return DbType.Single;
                case double _: return DbType.Double;
                case decimal _: return DbType.Decimal;
                case Guid _: return DbType.Guid;
                case byte[] _: return DbType.Binary;
                case TimeSpan _: return DbType.Time;
                default: return DbType.Object;
            }
        }

        internal static DbType ToDbType(SqlDbType type)
        {
            switch (type)
            {
                case SqlDbType.BigInt: return DbType.Int64;
                case SqlDbType.Binary:
                case SqlDbType.Image:
                case SqlDbType.Timestamp:
                case SqlDbType.VarBinary: return DbType.Binary;
                case SqlDbType.Bit: return DbType.Boolean;
                case SqlDbType.Char: return DbType.AnsiStringFixedLength;
                case SqlDbType.Date: return DbType.Date;
                case SqlDbType.DateTime:
                case SqlDbType.SmallDateTime: return DbType.DateTime;
                case SqlDbType.DateTime2: return DbType.DateTime2;
                case SqlDbType.DateTimeOffset: return DbType.DateTimeOffset;
                case SqlDbType.Decimal:
                case SqlDbType.Money:
                case SqlDbType.SmallMoney: return DbType.Decimal;
                case SqlDbType.Float: return DbType.Double;
                case SqlDbType.Int: return DbType.Int32;
                case SqlDbType.NChar: return DbType.StringFixedLength;
                case SqlDbType.Real: return DbType.Single;
                case SqlDbType.SmallInt: return DbType.Int16;
                case SqlDbType.Time: return DbType.Time;
                case SqlDbType.TinyInt: return DbType.Byte;
                case SqlDbType.UniqueIdentifier: return DbType.Guid;
                case SqlDbType.VarChar:
                case SqlDbType.Text: return DbType.AnsiString;
                case SqlDbType.Xml: return DbType.Xml;
                case SqlDbType.Variant: return DbType.Object;
                default: return DbType.String;
            }
        }

        internal static SqlDbType ToSqlDbType(DbType type)
        {
            switch (type)
            {
                case DbType.AnsiString: return SqlDbType.VarChar;
                case DbType.AnsiStringFixedLength: return SqlDbType.Char;
                case DbType.Binary: return SqlDbType.VarBinary;
                case DbType.Boolean: return SqlDbType.Bit;
                case DbType.Byte: return SqlDbType.TinyInt;
                case DbType.Currency: return SqlDbType.Money;
                case DbType.Date: return SqlDbType.Date;
                case DbType.DateTime: return SqlDbType.DateTime;
                case DbType.DateTime2: return SqlDbType.DateTime2;
                case DbType.DateTimeOffset: return SqlDbType.DateTimeOffset;
                case DbType.Decimal:
                case DbType.VarNumeric: return SqlDbType.Decimal;
                case DbType.Double: return SqlDbType.Float;
                case DbType.Guid: return SqlDbType.UniqueIdentifier;
                // SByte, UInt16, UInt32, UInt64 and VarNumeric map to a wider SQL Server type
                // here, where SqlClient rejects them with an ArgumentException.
                case DbType.Int16:
                case DbType.SByte: return SqlDbType.SmallInt;
                case DbType.Int32:
                case DbType.UInt16: return SqlDbType.Int;
                case DbType.Int64:
                case DbType.UInt32:
                case DbType.UInt64: return SqlDbType.BigInt;
                case DbType.Object: return SqlDbType.Variant;
                case DbType.Single: return SqlDbType.Real;
                case DbType.StringFixedLength: return SqlDbType.NChar;
                case DbType.Time: return SqlDbType.Time;
                case DbType.Xml: return SqlDbType.Xml;
                default: return SqlDbType.NVarChar;
            }
        }

    }

    public sealed class SqlParameterCollection : DbParameterCollection
    {

        readonly List<SqlParameter> _items = new List<SqlParameter>();

        internal SqlParameterCollection() { }

        public override int Count => _items.Count;

        public override object SyncRoot => ((ICollection)_items).SyncRoot;

        public new SqlParameter this[int index]
        {
            get => _items[index];
            set => _items[index] = value;
        }

        public new SqlParameter this[string parameterName]
        {
            get => _items[IndexOrThrow(parameterName)];
            set => _items[IndexOrThrow(parameterName)] = value;
        }

        int IndexOrThrow(string parameterName)
        {
            var index = IndexOf(parameterName);
            if (index < 0) throw new IndexOutOfRangeException("No parameter named " + parameterName + ".");
            return index;
        }

        static SqlParameter Cast(object value)
        {
            if (value is SqlParameter parameter) return parameter;
            // Any other IDataParameter is copied into a new SqlParameter, so the caller's object
            // is not the one stored. SqlClient throws InvalidCastException for anything but a
            // SqlParameter.
            if (value is IDataParameter other)
            {
                // Another provider's parameter is carried over by name and value.
                var copy = new SqlParameter(other.ParameterName, other.Value);
                copy.Direction = other.Direction;
                if (other.Value == null) copy.DbType = other.DbType;
                return copy;
            }
            throw new InvalidCastException("The SqlParameterCollection only accepts SqlParameter objects.");
        }

        public SqlParameter Add(SqlParameter value)
        {
            // A null, or a parameter already held by another collection, is added without a check;
            // SqlClient throws for both.
            _items.Add(value);
            return value;
        }

        public override int Add(object value)
        {
            _items.Add(Cast(value));
            return _items.Count - 1;
        }

        public SqlParameter Add(string parameterName, SqlDbType sqlDbType) => Add(new SqlParameter(parameterName, sqlDbType));

        public SqlParameter Add(string parameterName, SqlDbType sqlDbType, int size) => Add(new SqlParameter(parameterName, sqlDbType, size));

        public SqlParameter AddWithValue(string parameterName, object value) => Add(new SqlParameter(parameterName, value));

        public override void AddRange(Array values)
        {
            foreach (var value in values) Add(value);
        }

        public void AddRange(SqlParameter[] values)
        {
            foreach (var value in values) Add(value);
        }

        public override void Clear() => _items.Clear();

        public override bool Contains(object value) => value is SqlParameter p && _items.Contains(p);

        public override bool Contains(string value) => IndexOf(value) >= 0;

        public override void CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);

        public override IEnumerator GetEnumerator() => _items.GetEnumerator();

        public override int IndexOf(object value) => value is SqlParameter p ? _items.IndexOf(p) : -1;

        public override int IndexOf(string parameterName)
        {
            if (parameterName == null) return -1;
            // The prefix is stripped from both names and case is ignored, so "id" finds "@ID".
            // SqlClient compares whole names and does not strip the prefix.
            var bare = parameterName.TrimStart('@', ':', '$');
            for (int i = 0; i < _items.Count; i++)
            {
                if (string.Equals(_items[i].ParameterName.TrimStart('@', ':', '$'), bare, StringComparison.OrdinalIgnoreCase)) return i;
            }
            return -1;
        }

        public override void Insert(int index, object value) => _items.Insert(index, Cast(value));

        public override void Remove(object value)
        {
            // An object not in the list is ignored here; SqlClient throws an ArgumentException.
            if (value is SqlParameter p) _items.Remove(p);
        }

        public override void RemoveAt(int index) => _items.RemoveAt(index);

        public override void RemoveAt(string parameterName)
        {
            // A missing name does nothing here; SqlClient throws IndexOutOfRangeException.
            var index = IndexOf(parameterName);
            if (index >= 0) _items.RemoveAt(index);
        }

        protected override DbParameter GetParameter(int index) => _items[index];

        protected override DbParameter GetParameter(string parameterName) => _items[IndexOrThrow(parameterName)];

        protected override void SetParameter(int index, DbParameter value) => _items[index] = Cast(value);

        protected override void SetParameter(string parameterName, DbParameter value) => _items[IndexOrThrow(parameterName)] = Cast(value);

    }

}
