// Stand-in for System.Data.SqlClient (SQL Server) on SQLite: the command. This is the one place where T-SQL
// becomes SQLite SQL (TSqlRewriter) before it runs on the connection's SqliteConnection, statement by statement.
// Stored procedures: CREATE [OR ALTER] PROCEDURE stores the definition (SqlProcedures); EXEC name args, EXEC (text)
// and CommandType.StoredProcedure run the stored body as a batch of its own on the same connection and transaction,
// with the parameters bound, and write the OUTPUT values back to the caller's output parameters. A batch with such a
// piece runs piece by piece and its rows are read ahead into tables. Each command is its session's request while it
// runs (SqlSessions: sys.dm_exec_requests, KILL).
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
        // The nesting level of procedures (and EXEC (...)); the batch, IF outcomes and transaction of the last run piece by piece.
        int _depth;
        TSqlRewriter.Result _rewritten;
        Dictionary<int, long> _ifs;
        SqlTransaction _ran;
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
            // A stored procedure's name runs as EXEC name, with the command's parameters as its arguments.
            var text = CommandType == CommandType.StoredProcedure ? "exec " + _text : _text;
            TSqlRewriter.Result rewritten;
            try
            {
                rewritten = TSqlRewriter.Rewrite(text, _connection.FileCatalog);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("T-SQL rewrite failed: " + e.Message + "\nSQL: " + _text, e);
            }
            transaction = _transaction != null && !_transaction.Completed ? _transaction : _connection.ActiveTransaction;
            _runOn = _connection;
            var owner = transaction == null ? _connection.ThreadTransactionOwner : null;
            if (owner != null && (owner.FileCatalog == _connection.FileCatalog || rewritten.Writes
                || owner.ActiveTransaction.Written.Contains(_connection.FileCatalog) || owner.ActiveTransaction.Written.Overlaps(rewritten.Catalogs)))
            {
                _runOn = owner;
                transaction = owner.ActiveTransaction;
                if (owner.FileCatalog != _connection.FileCatalog) rewritten = TSqlRewriter.Rewrite(text, owner.FileCatalog);
            }
            // The catalogs that a transaction writes to: this thread's reads of them on its other connections run in it (above).
            if (transaction != null && rewritten.Writes)
            {
                transaction.Written.Add(_connection.FileCatalog);
                transaction.Written.UnionWith(rewritten.Catalogs);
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
                // A parameter that the text does not name is left out, as SQL Server ignores it; one that it names is
                // bound under each spelling that the text uses (SQL Server's names ignore case, SQLite's do not).
                foreach (var spelling in Regex.Matches(sql, Regex.Escape(name) + @"(?![\w#$])", RegexOptions.IgnoreCase).Select(m => m.Value).Distinct())
                {
                    if (command.Parameters.Contains(spelling)) continue;
                    command.Parameters.Add(new SqliteParameter(spelling, parameter.BindValue()));
                }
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

        /// <summary>Registers the command as its session's request (a procedure's body runs in its caller's) and fills
        /// the session views that it reads.</summary>
        IDisposable Begin(TSqlRewriter.Result rewritten, SqlTransaction transaction)
        {
            var request = _depth == 0 ? SqlSessions.Begin(_connection, _runOn.SqliteConnection, CommandType == CommandType.StoredProcedure ? "EXEC " + _text : _text) : null;
            try
            {
                if (rewritten.SessionViews) SqlSessions.Fill(_runOn.SqliteConnection, transaction?.SqliteTransaction);
            }
            catch
            {
                request?.Dispose();
                throw;
            }
            return request;
        }

        /// <summary>The value of an SQLite expression, with this command's parameters and the outcomes of its IFs.</summary>
        object Scalar(string expression)
        {
            using (var command = Piece("select " + expression, _ran, _ifs, _rewritten))
            {
                try
                {
                    return command.ExecuteScalar();
                }
                catch (SqliteException e)
                {
                    throw Fail(e, command);
                }
            }
        }

        /// <summary>A command for a batch that this one runs (a procedure's body, EXEC (...)): same connection and transaction.</summary>
        SqlCommand Nested(string text)
        {
            if (_depth >= 32) throw new SqliteException("Maximum stored procedure, function, trigger, or view nesting level exceeded (limit 32).", 1);
            return new SqlCommand(text, _runOn, _ran) { CommandTimeout = CommandTimeout, _depth = _depth + 1 };
        }

        /// <summary>Runs a nested batch whole: its rows as tables.</summary>
        List<DataTable> RunAll(out int affected)
        {
            var rewritten = Prepare(out SqlTransaction transaction);
            using (Begin(rewritten, transaction))
            using (transaction == null && rewritten.Writes ? WriteGate.Enter() : null)
            {
                return RunPieces(rewritten, transaction, out affected);
            }
        }

        /// <summary>The SQLite schema of a catalog (main: the connection's own; null: its current one).</summary>
        string Schema(string catalog)
        {
            if (string.IsNullOrEmpty(catalog)) catalog = _connection.Database;
            catalog = catalog.ToLowerInvariant();
            if (catalog == "main" || catalog == _runOn.FileCatalog) return "main";
            _runOn.EnsureCatalog(catalog);
            return catalog;
        }

        /// <summary>
        /// Runs the pieces one by one and reads the rows of each SELECT and of each procedure into tables: the way of a
        /// batch with EXEC, KILL or CREATE PROCEDURE. affected: the rows that INSERT, UPDATE and DELETE changed (-1: none ran).
        /// </summary>
        List<DataTable> RunPieces(TSqlRewriter.Result rewritten, SqlTransaction transaction, out int affected)
        {
            _rewritten = rewritten;
            _ifs = new Dictionary<int, long>();
            _ran = transaction;
            var tables = new List<DataTable>();
            affected = -1;
            foreach (var piece in rewritten.Pieces)
            {
                if (piece.Condition != null && Convert.ToInt64(Scalar("case when " + piece.Condition + " then 1 else 0 end")) == 0) continue;
                int changed = -1;
                if (piece.Define != null)
                    SqlProcedures.Store(_runOn.SqliteConnection, transaction?.SqliteTransaction, Schema(null), piece.Define, piece.Sql, piece.Create, piece.Alter);
                else if (piece.Kill != null)
                    SqlSessions.Kill(_connection, Convert.ToInt64(Scalar(piece.Kill)));
                else if (piece.Dynamic != null)
                {
                    using (var nested = Nested(Convert.ToString(Scalar(piece.Dynamic), System.Globalization.CultureInfo.InvariantCulture)))
                        tables.AddRange(nested.RunAll(out changed));
                }
                else if (piece.Call != null)
                    tables.AddRange(Call(piece.Call, out changed));
                else if (piece.Rows)
                {
                    var command = Piece(piece.Sql, transaction, _ifs, rewritten);
                    using (command)
                    {
                        try
                        {
                            using (var reader = new SqlDataReader(command.ExecuteReader(), command, null, null)) tables.AddRange(Tables(reader));
                        }
                        catch (SqliteException e)
                        {
                            throw Fail(e, command);
                        }
                    }
                }
                else
                {
                    changed = Run(piece, transaction, _ifs, rewritten);
                    if (!piece.Dml) changed = -1;
                }
                if (changed >= 0) affected = Math.Max(affected, 0) + changed;
            }
            return tables;
        }

        /// <summary>
        /// EXEC of a stored procedure: binds the arguments (by position, then by name; a missing one takes its default)
        /// as the body's parameters, converted to their declared types, runs the body and writes each OUTPUT value back
        /// to the caller's output parameter that the argument names.
        /// </summary>
        List<DataTable> Call(TSqlRewriter.Call call, out int affected)
        {
            var definition = SqlProcedures.Find(_runOn.SqliteConnection, _ran?.SqliteTransaction, Schema(call.Catalog), call.Name);
            if (definition == null) throw new SqliteException("Could not find stored procedure '" + call.Name + "'.", 1);
            var procedure = TSqlRewriter.ParseProcedure(definition);
            var args = call.Args;
            if (CommandType == CommandType.StoredProcedure)
            {
                args = _parameters.Cast<SqlParameter>().Where(p => p.Direction != ParameterDirection.ReturnValue && p.BindName.Length > 0)
                    .Select(p => new TSqlRewriter.Arg { Name = p.BindName, Expr = p.BindName, Output = p.Direction != ParameterDirection.Input }).ToList();
            }
            var bound = new TSqlRewriter.Arg[procedure.Parameters.Count];
            for (int i = 0; i < args.Count; i++)
            {
                var arg = args[i];
                int index = arg.Name == null ? i : procedure.Parameters.FindIndex(p => p.Name.Equals(arg.Name, StringComparison.OrdinalIgnoreCase));
                if (index >= procedure.Parameters.Count) throw new SqliteException("Procedure or function " + procedure.Name + " has too many arguments specified.", 1);
                if (index < 0) throw new SqliteException(arg.Name + " is not a parameter for procedure " + procedure.Name + ".", 1);
                bound[index] = arg;
            }
            using (var nested = Nested(procedure.Body))
            {
                for (int i = 0; i < bound.Length; i++)
                {
                    var parameter = procedure.Parameters[i];
                    var expression = bound[i]?.Expr;
                    if (expression == null)
                    {
                        if (parameter.Default == null)
                            throw new SqliteException("Procedure or function '" + procedure.Name + "' expects parameter '" + parameter.Name + "', which was not supplied.", 1);
                        expression = TSqlRewriter.Expression(parameter.Default);
                    }
                    var value = Scalar("convert('" + parameter.Type.Replace("'", "''") + "', (" + expression + "))");
                    nested.Parameters.Add(new SqlParameter(parameter.Name, value ?? DBNull.Value));
                }
                var tables = nested.RunAll(out affected);
                for (int i = 0; i < bound.Length; i++)
                {
                    var parameter = procedure.Parameters[i];
                    if (!parameter.Output || bound[i] == null || !bound[i].Output || bound[i].Expr == null) continue;
                    var target = _parameters.Cast<SqlParameter>().FirstOrDefault(p => p.Direction != ParameterDirection.Input && p.BindName.Equals(bound[i].Expr, StringComparison.OrdinalIgnoreCase));
                    if (target == null) continue;
                    var value = nested._rewritten.Variables.TryGetValue(parameter.Name, out string final) ? final : parameter.Name;
                    target.Value = SqlDataReader.Typed(parameter.Type, nested.Scalar("convert('" + parameter.Type.Replace("'", "''") + "', (" + value + "))"));
                }
                return tables;
            }
        }

        /// <summary>Reads every result of a reader into a table (a column takes the type of its values).</summary>
        static List<DataTable> Tables(DbDataReader reader)
        {
            var tables = new List<DataTable>();
            do
            {
                if (reader.FieldCount == 0) continue;
                var types = Enumerable.Range(0, reader.FieldCount).Select(reader.GetFieldType).ToArray();
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    rows.Add(values);
                }
                var table = new DataTable();
                for (int i = 0; i < types.Length; i++)
                {
                    var type = rows.Any(r => !(r[i] is DBNull) && r[i].GetType() != types[i]) ? typeof(object) : types[i];
                    var name = reader.GetName(i);
                    for (int n = 1; table.Columns.Contains(name); n++) name = reader.GetName(i) + n;
                    table.Columns.Add(name, type);
                }
                foreach (var row in rows) table.Rows.Add(row);
                tables.Add(table);
            }
            while (reader.NextResult());
            return tables;
        }

        public override int ExecuteNonQuery()
        {
            var rewritten = Prepare(out SqlTransaction transaction);
            var ifs = new Dictionary<int, long>();
            // Statements run one by one; the rows that INSERT, UPDATE and DELETE change add up (-1 where there are none).
            using (Begin(rewritten, transaction))
            using (transaction == null && rewritten.Writes ? WriteGate.Enter() : null)
            {
                if (rewritten.Special)
                {
                    RunPieces(rewritten, transaction, out int affected);
                    return affected;
                }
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
            var request = Begin(rewritten, transaction);
            // A writing batch outside of a transaction holds the write gate until its reader closes.
            var gate = transaction == null && rewritten.Writes ? WriteGate.Enter() : null;
            SqliteCommand command = null;
            try
            {
                var close = (behavior & CommandBehavior.CloseConnection) != 0 ? _connection : null;
                if (rewritten.Special)
                {
                    // Rows of procedures come from other commands: all is read here, and the reader gives the tables.
                    var tables = RunPieces(rewritten, transaction, out _);
                    if (tables.Count == 0) tables.Add(new DataTable());
                    gate?.Dispose();
                    request?.Dispose();
                    return new SqlDataReader(new DataTableReader(tables.ToArray()), null, close, null);
                }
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
                return new SqlDataReader(inner, command, close, SqlSessions.Both(gate, request));
            }
            catch
            {
                gate?.Dispose();
                request?.Dispose();
                command?.Dispose();
                throw;
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => ExecuteReader(behavior);

    }

}
