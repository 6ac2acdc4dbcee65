// Stand-in for the Apewer library (no registry serves it), written from the project's calls:
// the result of a query (a DataTable) and of a command.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace Apewer.Source
{

    /// <summary>The result of a query.</summary>
    public interface IQuery : IDisposable
    {
        /// <summary>The query ran without error.</summary>
        bool Success { get; }

        /// <summary>The error message; null on success.</summary>
        string Message { get; }

        /// <summary>The exception of the error, if any.</summary>
        Exception Exception { get; }

        /// <summary>The rows read; an empty table when the query failed.</summary>
        DataTable Table { get; }

        /// <summary>Number of rows.</summary>
        int Rows { get; }

        /// <summary>Number of columns.</summary>
        int Columns { get; }

        /// <summary>The value of a cell; null for NULL or a cell out of range.</summary>
        object Value(int row = 0, int column = 0);

        /// <summary>The value of a cell; null for NULL or a cell out of range.</summary>
        object Value(int row, string column);

        /// <summary>The text of a cell; null for NULL or a cell out of range.</summary>
        string Text(int row = 0, int column = 0);

        /// <summary>The text of a cell; null for NULL or a cell out of range.</summary>
        string Text(int row, string column);

        /// <summary>A cell as an Int32; 0 when it is NULL or not a number.</summary>
        int Int32(int row = 0, int column = 0);

        /// <summary>A cell as an Int32; 0 when it is NULL or not a number.</summary>
        int Int32(int row, string column);

        /// <summary>A cell as an Int64; 0 when it is NULL or not a number.</summary>
        long Int64(int row = 0, int column = 0);

        /// <summary>A cell as an Int64; 0 when it is NULL or not a number.</summary>
        long Int64(int row, string column);

        /// <summary>A cell as a Double; 0 when it is NULL or not a number.</summary>
        double Double(int row = 0, int column = 0);

        /// <summary>A cell as a Double; 0 when it is NULL or not a number.</summary>
        double Double(int row, string column);

        /// <summary>A cell as a Decimal; 0 when it is NULL or not a number.</summary>
        decimal Decimal(int row = 0, int column = 0);

        /// <summary>A cell as a date; null when it is NULL or not a date.</summary>
        System.DateTime? DateTime(int row = 0, int column = 0);

        /// <summary>A cell as a date; null when it is NULL or not a date.</summary>
        System.DateTime? DateTime(int row, string column);
    }

    /// <summary>The result of a command that returns no rows.</summary>
    public interface IExecute
    {
        /// <summary>The command ran without error.</summary>
        bool Success { get; }

        /// <summary>The error message; null on success.</summary>
        string Message { get; }

        /// <summary>The exception of the error, if any.</summary>
        Exception Exception { get; }

        /// <summary>Number of rows affected.</summary>
        int Rows { get; }
    }

    /// <summary>The result of a query, over a DataTable.</summary>
    public class Query : IQuery
    {

        DataTable _table;

        /// <summary>Wraps a DataTable.</summary>
        public Query(DataTable table)
        {
            _table = table ?? new DataTable();
        }

        /// <summary>A failed query.</summary>
        public Query(Exception exception)
        {
            _table = new DataTable();
            Exception = exception;
            Message = exception == null ? "查询失败。" : exception.Message;
        }

        public bool Success { get { return Message == null; } }

        public string Message { get; private set; }

        public Exception Exception { get; private set; }

        public DataTable Table { get { return _table; } }

        public int Rows { get { return _table == null ? 0 : _table.Rows.Count; } }

        public int Columns { get { return _table == null ? 0 : _table.Columns.Count; } }

        public object Value(int row = 0, int column = 0)
        {
            if (_table == null || row < 0 || row >= _table.Rows.Count || column < 0 || column >= _table.Columns.Count) return null;
            var value = _table.Rows[row][column];
            return value is DBNull ? null : value;
        }

        public object Value(int row, string column)
        {
            if (_table == null || string.IsNullOrEmpty(column)) return null;
            var index = _table.Columns.IndexOf(column);
            return index < 0 ? null : Value(row, index);
        }

        public string Text(int row = 0, int column = 0) => ValueText(Value(row, column));

        public string Text(int row, string column) => ValueText(Value(row, column));

        public int Int32(int row = 0, int column = 0) => NumberUtility.Int32(Value(row, column));

        public int Int32(int row, string column) => NumberUtility.Int32(Value(row, column));

        public long Int64(int row = 0, int column = 0) => NumberUtility.Int64(Value(row, column));

        public long Int64(int row, string column) => NumberUtility.Int64(Value(row, column));

        public double Double(int row = 0, int column = 0) => NumberUtility.Double(Value(row, column));

        public double Double(int row, string column) => NumberUtility.Double(Value(row, column));

        public decimal Decimal(int row = 0, int column = 0) => NumberUtility.Decimal(Value(row, column));

        public System.DateTime? DateTime(int row = 0, int column = 0) => ToDateTime(Value(row, column));

        public System.DateTime? DateTime(int row, string column) => ToDateTime(Value(row, column));

        static System.DateTime? ToDateTime(object value)
        {
            if (value == null) return null;
            if (value is System.DateTime dt) return dt;
            if (value is string s && System.DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out System.DateTime parsed)) return parsed;
            return null;
        }

        /// <summary>The text of a value: dates as yyyy-MM-dd HH:mm:ss.fff, numbers in invariant form.</summary>
        internal static string ValueText(object value)
        {
            if (value == null || value is DBNull) return null;
            if (value is string s) return s;
            if (value is System.DateTime dt) return dt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            if (value is byte[] bytes) return Convert.ToBase64String(bytes);
            if (value is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }

        public void Dispose()
        {
            if (_table != null)
            {
                _table.Dispose();
                _table = null;
            }
        }

        /// <summary>Reads every row of a reader into a table. A column takes the type its values share.</summary>
        internal static DataTable Read(IDataReader reader)
        {
            var table = new DataTable();
            var count = reader.FieldCount;
            var names = new string[count];
            var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < count; i++)
            {
                var name = reader.GetName(i);
                if (string.IsNullOrEmpty(name)) name = "Column" + (i + 1).ToString();
                var unique = name;
                for (int n = 1; used.Contains(unique); n++) unique = name + n.ToString();
                used.Add(unique);
                names[i] = unique;
            }

            var rows = new List<object[]>();
            while (reader.Read())
            {
                var values = new object[count];
                for (int i = 0; i < count; i++)
                {
                    var value = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    values[i] = value;
                }
                rows.Add(values);
            }

            for (int i = 0; i < count; i++)
            {
                Type type = null;
                foreach (var row in rows)
                {
                    var value = row[i];
                    if (value == null) continue;
                    var t = value.GetType();
                    if (type == null) type = t;
                    else if (type != t)
                    {
                        if (IsNumber(type) && IsNumber(t)) type = Wider(type, t);
                        else { type = typeof(object); break; }
                    }
                }
                if (type == null)
                {
                    try { type = reader.GetFieldType(i); } catch { type = null; }
                    if (type == null || type == typeof(DBNull)) type = typeof(string);
                }
                var column = new DataColumn(names[i], type);
                column.AllowDBNull = true;
                table.Columns.Add(column);
            }

            table.BeginLoadData();
            foreach (var row in rows)
            {
                var values = new object[count];
                for (int i = 0; i < count; i++)
                {
                    var value = row[i];
                    var type = table.Columns[i].DataType;
                    if (value == null) values[i] = DBNull.Value;
                    else if (type != typeof(object) && value.GetType() != type) values[i] = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    else values[i] = value;
                }
                table.Rows.Add(values);
            }
            table.EndLoadData();
            return table;
        }

        static bool IsNumber(Type t) => t == typeof(long) || t == typeof(int) || t == typeof(short) || t == typeof(byte) || t == typeof(double) || t == typeof(float) || t == typeof(decimal);

        static Type Wider(Type a, Type b)
        {
            if (a == typeof(decimal) || b == typeof(decimal)) return typeof(decimal);
            if (a == typeof(double) || b == typeof(double) || a == typeof(float) || b == typeof(float)) return typeof(double);
            return typeof(long);
        }

    }

    /// <summary>The result of a command.</summary>
    internal sealed class Execute : IExecute
    {

        public Execute(int rows) { Rows = rows; }

        public Execute(Exception exception)
        {
            Exception = exception;
            Message = exception == null ? "执行失败。" : exception.Message;
        }

        public bool Success { get { return Message == null; } }

        public string Message { get; private set; }

        public Exception Exception { get; private set; }

        public int Rows { get; private set; }

    }

}
