// Stand-in for System.Data.SqlClient (SQL Server) on SQLite: the command. This is the one place where T-SQL
// becomes SQLite SQL (TSqlRewriter) before it runs on the connection's SqliteConnection, statement by statement.
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{

    public sealed class SqlCommand : DbCommand
    {

        string _text = "";
        SqlConnection _connection;
        SqlTransaction _transaction;
        // The connection that runs the statements: this command's, or the one of this thread's open transaction.
        SqlConnection _runOn;
        readonly SqlParameterCollection _parameters = new SqlParameterCollection();

        public SqlCommand() { }

        public SqlCommand(string cmdText) { CommandText = cmdText; }

        public SqlCommand(string cmdText, SqlConnection connection)
        {
            CommandText = cmdText;
            _connection = connection;
        }

        public SqlCommand(string cmdText, SqlConnection connection, SqlTransaction transaction)
        {
            CommandText = cmdText;
            _connection = connection;
            _transaction = transaction;
        }

        public override string CommandText
        {
            get => _text;
            set => _text = value ?? "";
        }

        public override int CommandTimeout { get; set; } = 30;

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; } = UpdateRowSource.None;

        public new SqlConnection Connection
        {
            get => _connection;
            set => _connection = value;
        }

        protected override DbConnection DbConnection
        {
            get => _connection;
            set
            {
                if (value != null && !(value is SqlConnection)) throw new InvalidCastException("SqlCommand needs a SqlConnection.");
                _connection = (SqlConnection)value;
            }
        }

        public new SqlParameterCollection Parameters => _parameters;

        protected override DbParameterCollection DbParameterCollection => _parameters;

        public new SqlTransaction Transaction
        {
            get => _transaction;
            set => _transaction = value;
        }

        protected override DbTransaction DbTransaction
        {
            get => _transaction;
            set
            {
                if (value != null && !(value is SqlTransaction)) throw new InvalidCastException("SqlCommand needs a SqlTransaction.");
                _transaction = (SqlTransaction)value;
            }
        }

        public override void Cancel() { }

        public override void Prepare() { }

        public new SqlParameter CreateParameter() => new SqlParameter();

        protected override DbParameter CreateDbParameter() => CreateParameter();

        /// <summary>Rewrites the text and makes the connection ready for it (catalogs attached, catalog views).</summary>
        TSqlRewriter.Result Prepare(out SqlTransaction transaction)
        {
            if (_connection == null) throw new InvalidOperationException("SqlCommand: the Connection property has not been initialized.");
            var sqlite = _connection.SqliteConnection;
            if (sqlite == null || sqlite.State != ConnectionState.Open) throw new InvalidOperationException("SqlCommand requires an open and available Connection. The connection's current state is closed.");
            if (CommandType == CommandType.StoredProcedure)
                throw new NotSupportedException("Stored procedures are not available on the SQLite stand-in: " + _text);
            TSqlRewriter.Result rewritten;
            try
            {
                rewritten = TSqlRewriter.Rewrite(_text, _connection.FileCatalog);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("T-SQL rewrite failed: " + e.Message + "\nSQL: " + _text, e);
            }
            transaction = _transaction != null && !_transaction.Completed ? _transaction : _connection.ActiveTransaction;
            _runOn = _connection;
            var owner = transaction == null ? _connection.ThreadTransactionOwner : null;
            if (owner != null && (owner.FileCatalog == _connection.FileCatalog || rewritten.Writes))
            {
                _runOn = owner;
                transaction = owner.ActiveTransaction;
                if (owner.FileCatalog != _connection.FileCatalog) rewritten = TSqlRewriter.Rewrite(_text, owner.FileCatalog);
            }
            foreach (var catalog in rewritten.Catalogs) _runOn.EnsureCatalog(catalog);
            if (rewritten.SystemViews) _runOn.EnsureSystemViews();
            return rewritten;
        }

        /// <summary>An SQLite command for one piece, with the parameters that it names and the outcomes of the IFs before it.</summary>
        SqliteCommand Piece(string sql, SqlTransaction transaction, Dictionary<int, long> ifs, TSqlRewriter.Result rewritten)
        {
            if (sql.IndexOf("__tsql_if_", StringComparison.Ordinal) >= 0)
            {
                sql = Regex.Replace(sql, @"\b__tsql_if_(\d+)\b", m =>
                {
                    var n = int.Parse(m.Groups[1].Value);
                    if (ifs.TryGetValue(n, out long value)) return value.ToString();
                    // Not evaluated yet (it comes after the rows that a reader returns): evaluate it in place.
                    var piece = rewritten.Pieces.First(p => p.If == n);
                    return "(" + piece.Sql + ")";
                });
            }
            sql = SkipIdentity(sql, transaction);
            var command = _runOn.SqliteConnection.CreateCommand();
            command.CommandText = sql;
            command.CommandTimeout = CommandTimeout;
            if (transaction != null) command.Transaction = transaction.SqliteTransaction;
            foreach (SqlParameter parameter in _parameters)
            {
                if (parameter.Direction == ParameterDirection.ReturnValue) continue;
                var name = parameter.BindName;
                if (name.Length < 1) continue;
                // A parameter that the text does not name is left out, as SQL Server ignores it.
                if (sql.IndexOf(name, StringComparison.OrdinalIgnoreCase) < 0) continue;
                if (command.Parameters.Contains(name)) continue;
                command.Parameters.Add(new SqliteParameter(name, parameter.BindValue()));
            }
            return command;
        }

        static readonly Regex InsertWithoutColumns = new Regex(@"^\s*insert\s+(?:into\s+)?((?:(\w+)\.)?(\w+))\s+values\s*\(", RegexOptions.IgnoreCase);

        /// <summary>
        /// INSERT INTO t VALUES (...) without a column list: SQL Server fills every column but the IDENTITY one, so
        /// where the values are one fewer than the columns and the table has an autoincrement key, the column list
        /// without that key is written in.
        /// </summary>
        string SkipIdentity(string sql, SqlTransaction transaction)
        {
            var match = InsertWithoutColumns.Match(sql);
            if (!match.Success) return sql;
            int values = 1, depth = 0;
            for (int i = match.Length; i < sql.Length; i++)
            {
                var c = sql[i];
                if (c == '\'')
                {
                    // a '...' text ('' inside it is a quote)
                    i++;
                    while (i < sql.Length && !(sql[i] == '\'' && !(i + 1 < sql.Length && sql[i + 1] == '\'')))
                        i += sql[i] == '\'' ? 2 : 1;
                    continue;
                }
                if (c == '(') depth++;
                else if (c == ')') { if (depth == 0) break; depth--; }
                else if (c == ',' && depth == 0) values++;
            }
            var schema = match.Groups[2].Success ? match.Groups[2].Value : "main";
            var table = match.Groups[3].Value;
            var columns = new List<string>();
            string key = null;
            using (var info = _runOn.SqliteConnection.CreateCommand())
            {
                if (transaction != null) info.Transaction = transaction.SqliteTransaction;
                info.CommandText = "select sql from " + schema + ".sqlite_master where type = 'table' and name = $t collate nocase";
                info.Parameters.AddWithValue("$t", table);
                var ddl = info.ExecuteScalar() as string;
                if (ddl == null || ddl.IndexOf("autoincrement", StringComparison.OrdinalIgnoreCase) < 0) return sql;
                info.CommandText = "pragma " + schema + ".table_info([" + table + "])";
                info.Parameters.Clear();
                using (var reader = info.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        columns.Add(reader.GetString(1));
                        if (Convert.ToInt32(reader.GetValue(5)) == 1) key = reader.GetString(1);
                    }
                }
            }
            if (key == null || values != columns.Count - 1) return sql;
            var list = string.Join(", ", columns.Where(x => x != key).Select(x => "[" + x + "]"));
            return sql.Substring(0, match.Groups[1].Index + match.Groups[1].Length) + " (" + list + ")" + sql.Substring(match.Groups[1].Index + match.Groups[1].Length);
        }

        Exception Fail(SqliteException e, SqliteCommand command)
        {
            var message = e.Message + "\nSQL: " + _text;
            if (command != null && command.CommandText != _text) message += "\nSQLite: " + command.CommandText;
            return new SqliteException(message, e.SqliteErrorCode, e.SqliteExtendedErrorCode);
        }

        /// <summary>Runs one piece that gives no rows; returns its changed rows.</summary>
        int Run(TSqlRewriter.Piece piece, SqlTransaction transaction, Dictionary<int, long> ifs, TSqlRewriter.Result rewritten)
        {
            using (var command = Piece(piece.Sql, transaction, ifs, rewritten))
            {
                try
                {
                    if (piece.If > 0)
                    {
                        ifs[piece.If] = Convert.ToInt64(command.ExecuteScalar());
                        return 0;
                    }
                    return command.ExecuteNonQuery();
                }
                catch (SqliteException e)
                {
                    throw Fail(e, command);
                }
            }
        }

        public override int ExecuteNonQuery()
        {
            var rewritten = Prepare(out SqlTransaction transaction);
            var ifs = new Dictionary<int, long>();
            // Statements run one by one; the rows that INSERT, UPDATE and DELETE change add up (-1 where there are none).
            using (transaction == null && rewritten.Writes ? WriteGate.Enter() : null)
            {
                int total = 0;
                bool dml = false;
                foreach (var piece in rewritten.Pieces)
                {
                    var changed = Run(piece, transaction, ifs, rewritten);
                    if (piece.Dml)
                    {
                        total += changed;
                        dml = true;
                    }
                }
                return dml ? total : -1;
            }
        }

        public override object ExecuteScalar()
        {
            using (var reader = ExecuteReader())
            {
                if (reader.Read() && reader.FieldCount > 0) return reader.GetValue(0);
                return null;
            }
        }

        public new SqlDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);

        public new SqlDataReader ExecuteReader(CommandBehavior behavior)
        {
            var rewritten = Prepare(out SqlTransaction transaction);
            var ifs = new Dictionary<int, long>();
            // A writing batch outside of a transaction holds the write gate until its reader closes.
            var gate = transaction == null && rewritten.Writes ? WriteGate.Enter() : null;
            SqliteCommand command = null;
            try
            {
                // The statements before the first one that gives rows run on their own; the rest makes the reader.
                var pieces = rewritten.Pieces;
                int first = pieces.FindIndex(p => p.Rows);
                if (first < 0) first = Math.Max(0, pieces.Count - 1);
                for (int i = 0; i < first; i++) Run(pieces[i], transaction, ifs, rewritten);
                var rest = string.Join(";\n", pieces.Skip(first).Where(p => p.If == 0).Select(p => p.Sql));
                command = Piece(rest, transaction, ifs, rewritten);
                SqliteDataReader inner;
                try
                {
                    inner = command.ExecuteReader(behavior & ~CommandBehavior.CloseConnection);
                }
                catch (SqliteException e)
                {
                    throw Fail(e, command);
                }
                return new SqlDataReader(inner, command, (behavior & CommandBehavior.CloseConnection) != 0 ? _connection : null, gate);
            }
            catch
            {
                gate?.Dispose();
                command?.Dispose();
                throw;
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => ExecuteReader(behavior);

    }

}
