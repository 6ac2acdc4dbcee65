// Stand-in for System.Data.SqlClient (SQL Server) on SQLite: the stored procedures of a catalog. CREATE [OR ALTER] /
// ALTER PROCEDURE keeps the definition as written in the catalog's table __procedures(name, definition, modified),
// made on demand; EXEC finds it there by name (without regard to case) and SqlCommand runs its body as a batch with
// the parameters bound (TSqlRewriter.ParseProcedure reads the parameters and the body).
using System;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{

    internal static class SqlProcedures
    {

        static SqliteCommand Command(SqliteConnection sqlite, SqliteTransaction transaction, string sql)
        {
            var command = sqlite.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = sql;
            return command;
        }

        /// <summary>Stores a definition in a schema ("main" or an attached catalog): CREATE fails where the name is taken,
        /// ALTER where it is not, CREATE OR ALTER replaces.</summary>
        public static void Store(SqliteConnection sqlite, SqliteTransaction transaction, string schema, string name, string definition, bool create, bool alter)
        {
            TSqlRewriter.ParseProcedure(definition);
            var table = "\"" + schema + "\".__procedures";
            using (var command = Command(sqlite, transaction, "create table if not exists " + table + " (name nvarchar primary key collate nocase, definition nvarchar, modified datetime)"))
                command.ExecuteNonQuery();
            bool exists;
            using (var command = Command(sqlite, transaction, "select count(*) from " + table + " where name = @name"))
            {
                command.Parameters.AddWithValue("@name", name);
                exists = Convert.ToInt64(command.ExecuteScalar()) > 0;
            }
            if (exists && !alter) throw new SqliteException("There is already an object named '" + name + "' in the database.", 1);
            if (!exists && !create) throw new SqliteException("Cannot alter '" + name + "' because it does not exist or you do not have permission.", 1);
            using (var command = Command(sqlite, transaction, "insert or replace into " + table + " (name, definition, modified) values (@name, @definition, @modified)"))
            {
                command.Parameters.AddWithValue("@name", name);
                command.Parameters.AddWithValue("@definition", definition);
                command.Parameters.AddWithValue("@modified", TSqlFunctions.FormatDate(DateTime.Now));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>The definition of a procedure in a schema; null where there is none.</summary>
        public static string Find(SqliteConnection sqlite, SqliteTransaction transaction, string schema, string name)
        {
            using (var command = Command(sqlite, transaction, "select count(*) from \"" + schema + "\".sqlite_master where type = 'table' and name = '__procedures'"))
            {
                if (Convert.ToInt64(command.ExecuteScalar()) == 0) return null;
            }
            using (var command = Command(sqlite, transaction, "select definition from \"" + schema + "\".__procedures where name = @name"))
            {
                command.Parameters.AddWithValue("@name", name);
                return command.ExecuteScalar() as string;
            }
        }

    }

}
