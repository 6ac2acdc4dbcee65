// Stand-in for the Apewer library (no registry serves it), written from the project's calls:
// how a record type maps to a table.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Apewer.Source
{

    /// <summary>
    /// The table of a record type: the Table attribute and the mapped columns.
    /// <para>A property is mapped when it has a public getter and a setter, and either carries [Column], or the
    /// table has AllProperties = true and the property is of a simple type (text, number, bool, date, Guid, bytes,
    /// enum or their nullable forms). The column name is the Column name, else the property name.</para>
    /// <para>Types derived from <see cref="Record"/> always map Key to "_key" and Flag to "_flag" unless those
    /// properties carry their own [Column]. The primary key is the [PrimaryKey] property; a Record without one uses
    /// Key.</para>
    /// </summary>
    public sealed class TableStructure
    {

        /// <summary>The Table attribute; null when the type has none.</summary>
        public TableAttribute Table { get; private set; }

        /// <summary>The mapped columns, in property order.</summary>
        public ColumnAttribute[] Columns { get; private set; }

        /// <summary>The key column: Key of a Record, else the primary key column; null when there is none.</summary>
        public ColumnAttribute Key { get; private set; }

        /// <summary>The flag column of a Record; null otherwise.</summary>
        public ColumnAttribute Flag { get; private set; }

        /// <summary>The primary key column; null when there is none.</summary>
        public ColumnAttribute PrimaryKey { get; private set; }

        /// <summary>The record type.</summary>
        public Type Model { get; private set; }

        static Dictionary<string, TableStructure> _cache = new Dictionary<string, TableStructure>();

        /// <summary>Parses the structure of a record type.</summary>
        /// <param name="model">The record type.</param>
        /// <param name="throwException">Throw on an invalid type instead of returning null.</param>
        /// <param name="distinctFieldName">Keep only the first column of each field name (case-insensitive).</param>
        public static TableStructure Parse(Type model, bool throwException = true, bool distinctFieldName = false)
        {
            if (model == null || model.IsInterface || model.IsGenericTypeDefinition)
            {
                if (throwException) throw new ArgumentException("数据模型的类型无效。", nameof(model));
                return null;
            }
            var cacheKey = model.AssemblyQualifiedName + "|" + distinctFieldName.ToString();
            lock (_cache)
            {
                if (_cache.TryGetValue(cacheKey, out TableStructure cached)) return cached;
            }

            var structure = new TableStructure();
            structure.Model = model;
            structure.Table = TableAttribute.Parse(model);
            var all = structure.Table != null && structure.Table.AllProperties;
            var isRecord = typeof(Record).IsAssignableFrom(model);

            var columns = new List<ColumnAttribute>();
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            ColumnAttribute keyColumn = null;
            ColumnAttribute flagColumn = null;
            var explicitPrimary = false;
            foreach (var property in model.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length > 0) continue;
                if (property.GetGetMethod() == null || property.GetSetMethod(true) == null) continue;

                var declared = (ColumnAttribute)Attribute.GetCustomAttribute(property, typeof(ColumnAttribute), true);
                var recordKey = isRecord && property.Name == nameof(Record.Key) && property.PropertyType == typeof(string);
                var recordFlag = isRecord && property.Name == nameof(Record.Flag) && property.PropertyType == typeof(long);
                if (declared == null && !recordKey && !recordFlag && !(all && IsSimple(property.PropertyType))) continue;

                var defaultName = recordKey ? "_key" : recordFlag ? "_flag" : property.Name;
                var primary = Attribute.IsDefined(property, typeof(PrimaryKeyAttribute), true);
                // Only a whole number can number itself (as on SQL Server); a text key marked incremental is written by its callers.
                var incremental = Attribute.IsDefined(property, typeof(IncrementalAttribute), true)
                    && Type.GetTypeCode(Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType) is >= TypeCode.SByte and <= TypeCode.UInt64;
                var column = declared == null && recordKey
                    ? ColumnAttribute.Bind(new ColumnAttribute(defaultName, ColumnType.NVarChar, 191), property, defaultName, primary, incremental)
                    : ColumnAttribute.Bind(declared, property, defaultName, primary, incremental);
                if (distinctFieldName && names.Contains(column.Field)) continue;
                names.Add(column.Field);
                columns.Add(column);

                if (primary && !explicitPrimary)
                {
                    explicitPrimary = true;
                    structure.PrimaryKey = column;
                }
                if (recordKey) keyColumn = column;
                if (recordFlag) flagColumn = column;
            }

            // A Record without its own [PrimaryKey] is keyed by Key.
            if (structure.PrimaryKey == null && keyColumn != null)
            {
                structure.PrimaryKey = ColumnAttribute.Bind(keyColumn, keyColumn.Property, keyColumn.Field, true, false);
                columns[columns.IndexOf(keyColumn)] = structure.PrimaryKey;
                keyColumn = structure.PrimaryKey;
            }

            structure.Columns = columns.ToArray();
            structure.Key = keyColumn ?? structure.PrimaryKey;
            structure.Flag = flagColumn;

            lock (_cache)
            {
                _cache[cacheKey] = structure;
            }
            return structure;
        }

        internal static bool IsSimple(Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null) type = underlying;
            if (type.IsEnum) return true;
            if (type.IsPrimitive) return type != typeof(IntPtr) && type != typeof(UIntPtr);
            return type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(DateTimeOffset)
                || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(byte[]);
        }

    }

}
