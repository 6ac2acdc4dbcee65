// Stand-in for the Apewer library (no registry serves it), written from the project's calls:
// helpers over clients and query results.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;

namespace Apewer.Source
{

    /// <summary>Helpers over clients and query results.</summary>
    public static class SourceUtility
    {

        /// <summary>Runs a query with named values as parameters.</summary>
        public static IQuery Query(this IDbClient source, string sql, IEnumerable<KeyValuePair<string, object>> parameters)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            return source.Query(sql, ToParameters(source, parameters));
        }

        /// <summary>Runs a command with named values as parameters.</summary>
        public static IExecute Execute(this IDbClient source, string sql, IEnumerable<KeyValuePair<string, object>> parameters, bool autoTransaction = false)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            return source.Execute(sql, ToParameters(source, parameters), autoTransaction);
        }

        static List<IDataParameter> ToParameters(IDbClient source, IEnumerable<KeyValuePair<string, object>> parameters)
        {
            if (parameters == null) return null;
            var list = new List<IDataParameter>();
            foreach (var pair in parameters) list.Add(source.Parameter(pair.Key, pair.Value));
            return list;
        }

        /// <summary>The text of the first cell of a query; null when there is none or the query failed.</summary>
        public static string SimpleCell(IDbClient source, string sql)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            using (var query = source.Query(sql))
            {
                if (!query.Success) return null;
                return query.Text(0, 0);
            }
        }

        /// <summary>
        /// Makes a record of T from each row. A column fills the property mapped to the same field (see
        /// <see cref="TableStructure"/>), else the property of the same name, both ignoring case. Values are
        /// converted to the property types.
        /// </summary>
        public static T[] Fill<T>(this IQuery query) where T : class, new()
        {
            if (query == null || query.Table == null) return new T[0];
            var table = query.Table;
            var setters = Setters(typeof(T), table);
            var result = new T[table.Rows.Count];
            for (int r = 0; r < result.Length; r++)
            {
                var record = new T();
                var row = table.Rows[r];
                for (int c = 0; c < setters.Length; c++)
                {
                    var property = setters[c];
                    if (property == null) continue;
                    var value = row[c];
                    property.SetValue(record, Values.To(value is DBNull ? null : value, property.PropertyType));
                }
                result[r] = record;
            }
            return result;
        }

        static PropertyInfo[] Setters(Type type, DataTable table)
        {
            var byName = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length > 0 || property.GetSetMethod(true) == null) continue;
                if (!byName.ContainsKey(property.Name)) byName.Add(property.Name, property);
            }
            var byField = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
            var structure = TableStructure.Parse(type, false);
            if (structure != null)
            {
                foreach (var column in structure.Columns)
                {
                    if (!byField.ContainsKey(column.Field)) byField.Add(column.Field, column.Property);
                }
            }
            // A property read from its mapped column (Key from _key) is not read again from a column of its own name.
            var setters = new PropertyInfo[table.Columns.Count];
            for (int c = 0; c < setters.Length; c++)
            {
                if (byField.TryGetValue(table.Columns[c].ColumnName, out PropertyInfo property)) setters[c] = property;
            }
            for (int c = 0; c < setters.Length; c++)
            {
                if (setters[c] == null && byName.TryGetValue(table.Columns[c].ColumnName, out PropertyInfo property) && Array.IndexOf(setters, property) < 0) setters[c] = property;
            }
            return setters;
        }

        /// <summary>Each row as a dictionary of column name to value (null for NULL).</summary>
        public static Dictionary<string, object>[] ObjectSet(this IQuery query)
        {
            if (query == null || query.Table == null) return new Dictionary<string, object>[0];
            var table = query.Table;
            var result = new Dictionary<string, object>[table.Rows.Count];
            for (int r = 0; r < result.Length; r++)
            {
                var set = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    var value = table.Rows[r][c];
                    set[table.Columns[c].ColumnName] = value is DBNull ? null : value;
                }
                result[r] = set;
            }
            return result;
        }

        /// <summary>A table with a column for each mapped property of T and a row for each record.</summary>
        public static DataTable DataTable<T>(this IEnumerable<T> records, string tableName = null) where T : class
        {
            if (records == null) throw new ArgumentNullException(nameof(records));
            var structure = TableStructure.Parse(typeof(T), true, true);
            var table = new DataTable();
            table.TableName = string.IsNullOrEmpty(tableName) ? structure.Table?.Name : tableName;
            var columns = new List<ColumnAttribute>();
            foreach (var column in structure.Columns)
            {
                if (column.Incremental) continue;
                var type = column.Property.PropertyType;
                type = Nullable.GetUnderlyingType(type) ?? type;
                if (type.IsEnum) type = Enum.GetUnderlyingType(type);
                var dc = new DataColumn(column.Field, type);
                dc.AllowDBNull = true;
                table.Columns.Add(dc);
                columns.Add(column);
            }
            foreach (var record in records)
            {
                if (record == null) continue;
                var values = new object[columns.Count];
                for (int i = 0; i < values.Length; i++)
                {
                    var value = columns[i].Property.GetValue(record);
                    if (value != null && value.GetType().IsEnum) value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
                    values[i] = value ?? DBNull.Value;
                }
                table.Rows.Add(values);
            }
            return table;
        }

    }

    /// <summary>Conversions between database values and property values.</summary>
    internal static class Values
    {

        /// <summary>A value as a parameter takes it: DBNull for null, enums as numbers, Guids as text.</summary>
        public static object ToDb(object value)
        {
            if (value == null) return DBNull.Value;
            if (value is Guid guid) return guid.ToString();
            var type = value.GetType();
            if (type.IsEnum) return Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture);
            if (value is char ch) return ch.ToString();
            return value;
        }

        /// <summary>Converts a database value to a property type; a value that does not convert gives the default.</summary>
        public static object To(object value, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            var nullable = underlying != null || !type.IsValueType;
            var target = underlying ?? type;
            if (value == null || value is DBNull) return nullable ? null : Activator.CreateInstance(target);
            if (target.IsInstanceOfType(value)) return value;
            try
            {
                if (target == typeof(string))
                {
                    return Query.ValueText(value);
                }
                if (target == typeof(byte[]))
                {
                    if (value is string b64) return Convert.FromBase64String(b64);
                    return null;
                }
                if (target == typeof(Guid)) return Guid.Parse(value.ToString());
                if (target == typeof(DateTime))
                {
                    if (value is string text) return DateTime.Parse(text, CultureInfo.InvariantCulture);
                    if (value is long ms) return Extensions.DateTime(ms);
                    return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                }
                if (target == typeof(bool))
                {
                    if (value is string text)
                    {
                        text = text.Trim();
                        if (text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase)) return true;
                        if (text == "0" || text.Equals("false", StringComparison.OrdinalIgnoreCase) || text.Length < 1) return false;
                        return Convert.ToDouble(text, CultureInfo.InvariantCulture) != 0;
                    }
                    return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                }
                if (target.IsEnum)
                {
                    if (value is string name) return Enum.Parse(target, name, true);
                    return Enum.ToObject(target, Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture));
                }
                if (target == typeof(TimeSpan)) return TimeSpan.Parse(value.ToString(), CultureInfo.InvariantCulture);
                if (value is string number)
                {
                    number = number.Trim();
                    if (number.Length < 1) return nullable ? null : Activator.CreateInstance(target);
                    if (target == typeof(long) || target == typeof(int) || target == typeof(short) || target == typeof(byte)
                        || target == typeof(ulong) || target == typeof(uint) || target == typeof(ushort) || target == typeof(sbyte))
                    {
                        var d = decimal.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
                        return Convert.ChangeType(decimal.Truncate(d), target, CultureInfo.InvariantCulture);
                    }
                }
                if (value is DateTime date && target == typeof(long)) return Extensions.Stamp(date);
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            catch
            {
                return nullable ? null : Activator.CreateInstance(target);
            }
        }

    }

}
