// Stand-in for SqlSugar, written from the project's calls: how entities map to tables and how
// database values become property values.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace SqlSugar
{
    /// <summary>A mapped property: the column has the property's name (an Apewer Record's Key and Flag also have
    /// a column of Apewer's name).</summary>
    internal class EntityColumn
    {
        public PropertyInfo Property;
        public string Name;
        public bool IsPrimaryKey;
        public bool IsIdentity;

        public object Get(object entity) => Property.GetValue(entity);

        public void Set(object entity, object dbValue) => Property.SetValue(entity, Values.To(dbValue, Property.PropertyType));
    }

    /// <summary>The table of an entity type: SugarTable's name (else the class name); its store is
    /// SugarTable's description, lower-cased, as the project reads it.</summary>
    internal class EntityInfo
    {
        private static readonly ConcurrentDictionary<Type, EntityInfo> Cache = new ConcurrentDictionary<Type, EntityInfo>();

        public Type Type;
        public string TableName;
        public string Store;
        public List<EntityColumn> Columns;

        public IEnumerable<EntityColumn> Keys => Columns.Where(c => c.IsPrimaryKey);

        public EntityColumn Identity => Columns.FirstOrDefault(c => c.IsIdentity);

        public EntityColumn Column(string name) => Columns.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));

        public static EntityInfo Of(Type type) => Cache.GetOrAdd(type, Build);

        private static EntityInfo Build(Type type)
        {
            var info = new EntityInfo { Type = type, TableName = type.Name };
            var table = type.GetCustomAttributes(typeof(SugarTable), true).FirstOrDefault() as SugarTable;
            if (table != null)
            {
                if (!string.IsNullOrEmpty(table.TableName)) info.TableName = table.TableName;
                if (!string.IsNullOrEmpty(table.TableDescription)) info.Store = table.TableDescription.ToLower();
            }
            info.Columns = new List<EntityColumn>();
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0) continue;
                if (!Values.IsScalar(property.PropertyType)) continue;
                // A property redeclared with "new" appears twice; the most derived one wins.
                if (info.Columns.Any(c => string.Equals(c.Name, property.Name, StringComparison.OrdinalIgnoreCase))) continue;
                var column = property.GetCustomAttributes(typeof(SugarColumn), true).FirstOrDefault() as SugarColumn;
                info.Columns.Add(new EntityColumn
                {
                    Property = property,
                    Name = property.Name,
                    IsPrimaryKey = column != null && column.IsPrimaryKey,
                    // Only a whole number can number itself (as on SQL Server); a text key marked identity is written by its callers.
                    IsIdentity = column != null && column.IsIdentity && Type.GetTypeCode(Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType) is >= TypeCode.SByte and <= TypeCode.UInt64,
                });
            }
            // An Apewer Record's Key and Flag are also written to Apewer's columns (_key, _flag), which both ORMs read them from.
            var record = typeof(Apewer.Source.Record).IsAssignableFrom(type) ? Apewer.Source.TableStructure.Parse(type, false) : null;
            foreach (var mapped in new[] { record?.Key, record?.Flag })
                if (mapped != null && info.Column(mapped.Field) == null) info.Columns.Add(new EntityColumn { Property = mapped.Property, Name = mapped.Field });
            return info;
        }
    }

    /// <summary>Conversions between database values and .NET values.</summary>
    internal static class Values
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";

        public static bool IsScalar(Type type)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Guid) || t == typeof(byte[]);
        }

        /// <summary>The public property of a name: the one of that exact name, else one whose name differs only
        /// in case; the most derived one when a property is redeclared.</summary>
        public static PropertyInfo Property(Type type, string name)
        {
            PropertyInfo found = null;
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetIndexParameters().Length > 0 || !string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)) continue;
                if (found == null) found = p;
                else if (p.Name == name && found.Name != name) found = p;
                else if (p.Name == found.Name && p.DeclaringType.IsSubclassOf(found.DeclaringType)) found = p;
            }
            return found;
        }

        /// <summary>Converts a value read from the database (or given by a caller) to the type asked for.</summary>
        public static object To(object value, Type type)
        {
            if (value == null || value is DBNull)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type == typeof(object) || type.IsInstanceOfType(value)) return value;
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (t.IsInstanceOfType(value)) return value;
            var text = value as string;
            var inv = CultureInfo.InvariantCulture;
            if (t == typeof(string))
            {
                if (value is DateTime dt) return dt.ToString(DateFormat, inv);
                if (value is byte[] bytes) return Convert.ToBase64String(bytes);
                return Convert.ToString(value, inv);
            }
            if (text != null)
            {
                text = text.Trim();
                // An empty string read into a nullable number or date is taken as no value.
                if (text.Length == 0 && t != type) return null;
            }
            if (t.IsEnum)
            {
                if (text != null)
                {
                    if (long.TryParse(text, NumberStyles.Integer, inv, out var n)) return Enum.ToObject(t, n);
                    return Enum.Parse(t, text, true);
                }
                return Enum.ToObject(t, Convert.ChangeType(value, Enum.GetUnderlyingType(t), inv));
            }
            if (t == typeof(bool))
            {
                if (text != null)
                {
                    if (bool.TryParse(text, out var b)) return b;
                    return decimal.Parse(text, NumberStyles.Any, inv) != 0;
                }
                return Convert.ToDecimal(value, inv) != 0;
            }
            if (t == typeof(DateTime))
            {
                if (text != null) return DateTime.Parse(text, inv, DateTimeStyles.AllowWhiteSpaces);
                if (value is DateTimeOffset dto) return dto.DateTime;
                return Convert.ToDateTime(value, inv);
            }
            if (t == typeof(DateTimeOffset))
            {
                if (text != null) return DateTimeOffset.Parse(text, inv);
                return new DateTimeOffset(Convert.ToDateTime(value, inv));
            }
            if (t == typeof(TimeSpan))
            {
                if (text != null) return TimeSpan.Parse(text, inv);
                return TimeSpan.FromTicks(Convert.ToInt64(value, inv));
            }
            if (t == typeof(Guid))
            {
                if (value is byte[] g) return new Guid(g);
                return Guid.Parse(Convert.ToString(value, inv));
            }
            if (t == typeof(byte[]))
            {
                if (text != null) return System.Text.Encoding.UTF8.GetBytes(text);
            }
            if (t == typeof(char))
            {
                var s = Convert.ToString(value, inv);
                return s.Length > 0 ? s[0] : '\0';
            }
            if (text != null && (t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte)
                || t == typeof(uint) || t == typeof(ulong) || t == typeof(ushort) || t == typeof(sbyte)))
            {
                // "12.0" read into an integer, as SQL Server would convert it.
                if (!long.TryParse(text, NumberStyles.Integer, inv, out var whole))
                    return Convert.ChangeType(decimal.Parse(text, NumberStyles.Any, inv), t, inv);
                return Convert.ChangeType(whole, t, inv);
            }
            if (value is bool flag) value = flag ? 1 : 0;
            return Convert.ChangeType(value, t, inv);
        }

        /// <summary>A value as it is handed to a command parameter.</summary>
        public static object ToParameter(object value)
        {
            if (value == null) return DBNull.Value;
            if (value is Enum) return Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
            return value;
        }

        /// <summary>Reads every row of a reader as T: an entity or view model filled by column name,
        /// an ExpandoObject for object/dynamic, or the first column for a scalar type.</summary>
        public static List<T> Read<T>(DbDataReader reader)
        {
            var list = new List<T>();
            var type = typeof(T);
            var names = new string[reader.FieldCount];
            for (int i = 0; i < names.Length; i++) names[i] = reader.GetName(i);
            if (type == typeof(object) || type == typeof(ExpandoObject))
            {
                while (reader.Read())
                {
                    IDictionary<string, object> row = new ExpandoObject();
                    for (int i = 0; i < names.Length; i++)
                    {
                        var v = reader.GetValue(i);
                        row[names[i]] = v is DBNull ? null : v;
                    }
                    list.Add((T)row);
                }
                return list;
            }
            if (IsScalar(type))
            {
                while (reader.Read()) list.Add((T)To(reader.GetValue(0), type));
                return list;
            }
            var setters = new PropertyInfo[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                var p = Property(type, names[i]);
                if (p != null && p.CanWrite && IsScalar(p.PropertyType)) setters[i] = p;
            }
            // A Record's Key and Flag are read from Apewer's columns when the row has them, not from their own names' columns.
            foreach (var mapped in EntityInfo.Of(type).Columns.Where(c => c.Name != c.Property.Name))
            {
                var at = Array.FindIndex(names, n => string.Equals(n, mapped.Name, StringComparison.OrdinalIgnoreCase));
                if (at < 0) continue;
                for (int i = 0; i < setters.Length; i++) if (setters[i] == mapped.Property) setters[i] = null;
                setters[at] = mapped.Property;
            }
            while (reader.Read())
            {
                var item = Activator.CreateInstance<T>();
                for (int i = 0; i < names.Length; i++)
                {
                    var p = setters[i];
                    if (p == null) continue;
                    var v = reader.GetValue(i);
                    try
                    {
                        p.SetValue(item, To(v, p.PropertyType));
                    }
                    catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                    {
                        throw new InvalidCastException("Column " + names[i] + " (" + v + ") cannot be read into " + type.Name + "." + p.Name + " (" + p.PropertyType.Name + ").", ex);
                    }
                }
                list.Add(item);
            }
            return list;
        }
    }
}
