// Stand-in for System.Data.SqlClient (SQL Server) on SQLite: the command. This is the one place where T-SQL
// becomes SQLite SQL (TSqlRewriter) before it runs on the connection's SqliteConnection.
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{

    public sealed class SqlCommand : DbCommand
    {

        string _text = "";
        SqlConnection _connection;
        SqlTransaction _transaction;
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

        /// <summary>The SQLite text that the command runs.</summary>
        internal string SqliteText => TSqlRewriter.Rewrite(_text, _connection?.Database).Sql;

        /// <summary>Builds the SQLite command: rewritten text, bound parameters, transaction.</summary>
        SqliteCommand Build() => Build(out _);

        SqliteCommand Build(out bool gated)
        {
            if (_connection == null) throw new InvalidOperationException("SqlCommand: the Connection property has not been initialized.");
            var sqlite = _connection.SqliteConnection;
            if (sqlite == null || sqlite.State != ConnectionState.Open) throw new InvalidOperationException("SqlCommand requires an open and available Connection. The connection's current state is closed.");
            if (CommandType == CommandType.StoredProcedure)
                throw new NotSupportedException("Stored procedures are not available on the SQLite stand-in: " + _text);
            TSqlRewriter.Result rewritten;
            try
            {
                rewritten = TSqlRewriter.Rewrite(_text, _connection.Database);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("T-SQL rewrite failed: " + e.Message + "\nSQL: " + _text, e);
            }
            foreach (var catalog in rewritten.Catalogs) _connection.EnsureCatalog(catalog);
            if (rewritten.SystemViews) _connection.EnsureSystemViews();
            var command = sqlite.CreateCommand();
            command.CommandText = rewritten.Sql;
            command.CommandTimeout = CommandTimeout;
            var transaction = _transaction != null && !_transaction.Completed ? _transaction : _connection.ActiveTransaction;
            if (transaction != null) command.Transaction = transaction.SqliteTransaction;
            gated = transaction == null && rewritten.Writes;
            foreach (SqlParameter parameter in _parameters)
            {
                if (parameter.Direction == ParameterDirection.ReturnValue) continue;
                var name = parameter.BindName;
                if (name.Length < 1) continue;
                // A parameter that the text does not name is left out, as SQL Server ignores it.
                if (rewritten.Sql.IndexOf(name, StringComparison.OrdinalIgnoreCase) < 0) continue;
                if (command.Parameters.Contains(name)) continue;
                command.Parameters.Add(new SqliteParameter(name, parameter.BindValue()));
            }
            return command;
        }

        Exception Fail(SqliteException e, SqliteCommand command)
        {
            var message = e.Message + "\nSQL: " + _text;
            if (command != null && command.CommandText != _text) message += "\nSQLite: " + command.CommandText;
            return new SqliteException(message, e.SqliteErrorCode, e.SqliteExtendedErrorCode);
        }

        public override int ExecuteNonQuery()
        {
            using (var command = Build(out bool gated))
            using (gated ? WriteGate.Enter() : null)
            {
                try
                {
                    return command.ExecuteNonQuery();
                }
                catch (SqliteException e)
                {
                    throw Fail(e, command);
                }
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
            var command = Build(out bool gated);
            // A writing statement outside of a transaction holds the write gate until its reader closes.
            var gate = gated ? WriteGate.Enter() : null;
            try
            {
                var inner = command.ExecuteReader(behavior & ~CommandBehavior.CloseConnection);
                return new SqlDataReader(inner, command, (behavior & CommandBehavior.CloseConnection) != 0 ? _connection : null, gate);
            }
            catch (SqliteException e)
            {
                gate?.Dispose();
                command.Dispose();
                throw Fail(e, command);
            }
            catch
            {
                gate?.Dispose();
                command.Dispose();
                throw;
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => ExecuteReader(behavior);

    }

}
