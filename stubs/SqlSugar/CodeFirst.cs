// Stand-in for SqlSugar, written from the project's calls: creates the tables of entity types
// (the project's ModelsInitializer calls InitTables for every [SugarTable] entity of a store).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlSugar
{
    public class CodeFirstProvider
    {
        private readonly SqlSugarClient _client;

        internal CodeFirstProvider(SqlSugarClient client)
        {
            _client = client;
        }

        /// <summary>Creates each entity's table when it is missing and adds the columns that an existing table
        /// lacks (another mapping of the same table may have made it first).</summary>
        public void InitTables(params Type[] entityTypes)
        {
            foreach (var type in entityTypes ?? new Type[0]) InitTable(type);
        }

        private void InitTable(Type type)
        {
            var info = EntityInfo.Of(type);
            var table = _client.TableName(info);
            var ado = _client.AdoProvider;
            HashSet<string> existing = null;
            try
            {
                var schema = ado.Table("SELECT * FROM " + table + " WHERE 1 = 0", null);
                existing = new HashSet<string>(schema.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName), StringComparer.OrdinalIgnoreCase);
            }
            catch (System.Data.Common.DbException)
            {
                // No such table.
            }
            if (existing != null)
            {
                foreach (var column in info.Columns.Where(c => !existing.Contains(c.Name)))
                    ado.Execute("ALTER TABLE " + table + " ADD [" + column.Name + "] " + SqlType(column) + " NULL", null);
                return;
            }
            var keys = info.Keys.ToList();
            // An identity column without a key column is the table's key, as SQL Server tables have it.
            if (keys.Count == 0 && info.Identity != null) keys.Add(info.Identity);
            var sql = new StringBuilder("CREATE TABLE " + table + " (");
            var first = true;
            foreach (var column in info.Columns)
            {
                if (!first) sql.Append(", ");
                first = false;
                sql.Append('[').Append(column.Name).Append("] ").Append(SqlType(column));
                if (column.IsIdentity) sql.Append(" IDENTITY(1,1)");
                if (keys.Count == 1 && keys[0] == column) sql.Append(" NOT NULL PRIMARY KEY");
                else sql.Append(keys.Contains(column) || column.IsIdentity ? " NOT NULL" : " NULL");
            }
            if (keys.Count > 1) sql.Append(", PRIMARY KEY (").Append(string.Join(", ", keys.Select(k => "[" + k.Name + "]"))).Append(')');
            sql.Append(')');
            ado.Execute(sql.ToString(), null);
        }

        /// <summary>The SQL Server type of a property.</summary>
        internal static string SqlType(EntityColumn column)
        {
            var type = Nullable.GetUnderlyingType(column.Property.PropertyType) ?? column.Property.PropertyType;
            if (type.IsEnum) return "int";
            if (type == typeof(string)) return column.IsPrimaryKey ? "nvarchar(255)" : "nvarchar(max)";
            if (type == typeof(int)) return "int";
            if (type == typeof(long)) return "bigint";
            if (type == typeof(short)) return "smallint";
            if (type == typeof(byte)) return "tinyint";
            if (type == typeof(bool)) return "bit";
            if (type == typeof(decimal)) return "decimal(18,4)";
            if (type == typeof(double)) return "float";
            if (type == typeof(float)) return "real";
            if (type == typeof(DateTime)) return "datetime";
            if (type == typeof(DateTimeOffset)) return "datetimeoffset";
            if (type == typeof(TimeSpan)) return "time";
            if (type == typeof(Guid)) return "uniqueidentifier";
            if (type == typeof(byte[])) return "varbinary(max)";
            if (type == typeof(char)) return "nchar(1)";
            return "nvarchar(max)";
        }
    }
}
