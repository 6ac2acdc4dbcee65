// Stand-in for SqlSugar, written from the project's calls: the mapping attributes that entities carry.
using System;

namespace SqlSugar
{
    /// <summary>Maps an entity to a table. The project puts the store (catalog) name in the description.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class SugarTable : Attribute
    {
        public SugarTable(string tableName)
        {
            TableName = tableName;
        }

        public SugarTable(string tableName, string tableDescription)
        {
            TableName = tableName;
            TableDescription = tableDescription;
        }

        public string TableName { get; set; }

        public string TableDescription { get; set; }
    }

    /// <summary>Marks the key and identity columns of an entity.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class SugarColumn : Attribute
    {
        public bool IsPrimaryKey { get; set; }

        public bool IsIdentity { get; set; }
    }
}
