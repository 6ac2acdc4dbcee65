// Stand-in for the Apewer library (no registry serves it), written from the project's calls:
// the attributes that map a class to a table and its properties to columns.
using System;
using System.Reflection;

namespace Apewer.Source
{

    /// <summary>Maps a class to a table of a store (catalog).</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed class TableAttribute : Attribute
    {

        public TableAttribute(string name = null, string database = null)
        {
            Name = name;
            Store = database;
        }

        /// <summary>Table name.</summary>
        public string Name { get; set; }

        /// <summary>Store (catalog) that holds the table.</summary>
        public string Store { get; set; }

        /// <summary>Same as Store.</summary>
        public string Source { get { return Store; } set { Store = value; } }

        /// <summary>Maps every public read/write property of a simple type, not only those marked with Column.</summary>
        public bool AllProperties { get; set; }

        /// <summary>The type that carries the attribute (set by Parse).</summary>
        public Type Model { get; private set; }

        /// <summary>True for a parsed attribute with a table name.</summary>
        public static implicit operator bool(TableAttribute attribute)
        {
            return !ReferenceEquals(attribute, null) && !string.IsNullOrEmpty(attribute.Name);
        }

        /// <summary>Reads the Table attribute of a type; the name falls back to the type name. Null when the type has none.</summary>
        public static TableAttribute Parse(Type model, bool throwException = false)
        {
            if (model == null)
            {
                if (throwException) throw new ArgumentNullException(nameof(model));
                return null;
            }
            var found = model.GetCustomAttribute<TableAttribute>(true);
            if (found == null)
            {
                if (throwException) throw new Exception("类型 <" + model.Name + "> 没有 Table 特性。");
                return null;
            }
            var parsed = new TableAttribute(string.IsNullOrEmpty(found.Name) ? model.Name : found.Name, found.Store);
            parsed.AllProperties = found.AllProperties;
            parsed.Model = model;
            return parsed;
        }

        /// <summary>Reads the Table attribute of a type.</summary>
        public static TableAttribute Parse<T>(bool throwException = false) => Parse(typeof(T), throwException);

    }

    /// <summary>Maps a property to a column.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class ColumnAttribute : Attribute
    {

        public ColumnAttribute(string name = null, ColumnType type = default(ColumnType), int length = 0)
        {
            Field = name;
            ColumnType = type;
            Length = length;
        }

        public ColumnAttribute(ColumnType type, int length = 0) : this(null, type, length) { }

        /// <summary>Column name; the property name when none is given.</summary>
        public string Field { get; private set; }

        /// <summary>Declared column type; 0 means "from the property type".</summary>
        public ColumnType ColumnType { get; set; }

        /// <summary>Declared length of text columns.</summary>
        public int Length { get; private set; }

        /// <summary>The mapped property (set by TableStructure).</summary>
        public PropertyInfo Property { get; private set; }

        /// <summary>The column is the primary key.</summary>
        public bool PrimaryKey { get; private set; }

        /// <summary>The column is an identity column filled by the database.</summary>
        public bool Incremental { get; private set; }

        internal static ColumnAttribute Bind(ColumnAttribute declared, PropertyInfo property, string defaultName, bool primaryKey, bool incremental)
        {
            var column = new ColumnAttribute(declared == null || string.IsNullOrEmpty(declared.Field) ? defaultName : declared.Field,
                declared == null ? default(ColumnType) : declared.ColumnType, declared == null ? 0 : declared.Length);
            column.Property = property;
            column.PrimaryKey = primaryKey;
            column.Incremental = incremental;
            return column;
        }

    }

    /// <summary>Marks the primary key property.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class PrimaryKeyAttribute : Attribute { }

    /// <summary>Marks an identity (auto-increment) property.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class IncrementalAttribute : Attribute { }

    /// <summary>Column types, written as SQL Server types when a table is created.</summary>
    public enum ColumnType
    {
        Bytes = 1,
        Int64,
        BigInt = Int64,
        INTEGER,
        Number191,
        VarChar,
        VARCHAR = VarChar,
        NVarChar,
        NVarChar191,
        NVarChar255,
        NVarCharMax,
        Text,
        TEXT = Text,
        NText,
    }

}
