// Stand-in for SqlSugar, written from the project's calls: the Ado object that runs SQL on the client's
// connection (a System.Data.SqlClient.SqlConnection) inside the client's transaction, if one is open.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace SqlSugar
{
    public interface IAdo
    {
        IDbConnection Connection { get; }

        IDbTransaction Transaction { get; }

        void Open();

        void Close();

        void BeginTran();

        void BeginTran(IsolationLevel iso);

        void CommitTran();

        void RollbackTran();

        /// <summary>The next command runs the named stored procedure instead of SQL text.</summary>
        IAdo UseStoredProcedure();

        SugarParameter[] GetParameters(object parameters, PropertyInfo[] propertyInfo = null);

        int ExecuteCommand(string sql, params SugarParameter[] parameters);

        int ExecuteCommand(string sql, object parameters);

        int ExecuteCommand(string sql, List<SugarParameter> parameters);

        List<T> SqlQuery<T>(string sql, object parameters = null);

        List<T> SqlQuery<T>(string sql, params SugarParameter[] parameters);

        List<T> SqlQuery<T>(string sql, List<SugarParameter> parameters);

        DataTable GetDataTable(string sql, params SugarParameter[] parameters);

        DataTable GetDataTable(string sql, object parameters);

        DataTable GetDataTable(string sql, List<SugarParameter> parameters);
    }

    internal class AdoProvider : IAdo, IDisposable
    {
        private readonly SqlSugarClient _client;
        private readonly ConnectionConfig _config;
        private SqlConnection _connection;
        private DbTransaction _transaction;
        private bool _keepOpen;
        private bool _storedProcedure;

        public AdoProvider(SqlSugarClient client, ConnectionConfig config)
        {
            _client = client;
            _config = config;
        }

        /// <summary>The client's SqlConnection; it is created on first use and serves every database of the client.</summary>
        public IDbConnection Connection
        {
            get
            {
                // The connection is always a SqlConnection built from the connection string,
                // whatever database type the config names; SqlSugar instead picks its provider and
                // connection class from ConnectionConfig.DbType.
                if (_connection == null) _connection = new SqlConnection(_config.ConnectionString);
                return _connection;
            }
        }

        public IDbTransaction Transaction => _transaction;

        public void Open()
        {
            var connection = (SqlConnection)Connection;
            if (connection.State != ConnectionState.Open) connection.Open();
            _keepOpen = true;
        }

        public void Close()
        {
            _keepOpen = false;
            if (_transaction != null) RollbackTran();
            if (_connection != null && _connection.State != ConnectionState.Closed) _connection.Close();
        }

        public void BeginTran() => BeginTran(IsolationLevel.Unspecified);

        public void BeginTran(IsolationLevel iso)
        {
            if (_transaction != null) throw new InvalidOperationException("A transaction is already open on this client.");
            var connection = (SqlConnection)Connection;
            if (connection.State != ConnectionState.Open) connection.Open();
            _transaction = connection.BeginTransaction(iso);
        }

        public void CommitTran()
        {
            if (_transaction == null) return;
            var transaction = _transaction;
            _transaction = null;
            try
            {
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
                AutoClose();
            }
        }

        public void RollbackTran()
        {
            if (_transaction == null) return;
            var transaction = _transaction;
            _transaction = null;
            try
            {
                transaction.Rollback();
            }
            finally
            {
                transaction.Dispose();
                AutoClose();
            }
        }

        public IAdo UseStoredProcedure()
        {
            _storedProcedure = true;
            return this;
        }

        /// <summary>Parameters from an object: SugarParameters as they are, a dictionary by its keys, any other
        /// object by its public properties (@Name = value).</summary>
        public SugarParameter[] GetParameters(object parameters, PropertyInfo[] propertyInfo = null)
        {
            if (parameters == null) return new SugarParameter[0];
            if (parameters is SugarParameter one) return new[] { one };
            if (parameters is IEnumerable<SugarParameter> many) return many.ToArray();
            if (parameters is IEnumerable<KeyValuePair<string, object>> pairs)
                return pairs.Select(p => new SugarParameter(Name(p.Key), p.Value)).ToArray();
            if (parameters is IDictionary dictionary)
                return dictionary.Keys.Cast<object>().Select(k => new SugarParameter(Name(Convert.ToString(k)), dictionary[k])).ToArray();
            var properties = propertyInfo ?? parameters.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            return properties.Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .Select(p => new SugarParameter(Name(p.Name), p.GetValue(parameters))).ToArray();
        }

        private static string Name(string name) => name.StartsWith("@") ? name : "@" + name;

        public int ExecuteCommand(string sql, params SugarParameter[] parameters) => Execute(sql, parameters);

        public int ExecuteCommand(string sql, object parameters) => Execute(sql, GetParameters(parameters));

        public int ExecuteCommand(string sql, List<SugarParameter> parameters) => Execute(sql, parameters);

        public List<T> SqlQuery<T>(string sql, object parameters = null) => Query<T>(sql, GetParameters(parameters));

        public List<T> SqlQuery<T>(string sql, params SugarParameter[] parameters) => Query<T>(sql, parameters);

        public List<T> SqlQuery<T>(string sql, List<SugarParameter> parameters) => Query<T>(sql, parameters);

        public DataTable GetDataTable(string sql, params SugarParameter[] parameters) => Table(sql, parameters);

        public DataTable GetDataTable(string sql, object parameters) => Table(sql, GetParameters(parameters));

        public DataTable GetDataTable(string sql, List<SugarParameter> parameters) => Table(sql, parameters);

        internal int Execute(string sql, IEnumerable<SugarParameter> parameters)
        {
            return Run(sql, parameters, command => command.ExecuteNonQuery());
        }

        internal object Scalar(string sql, IEnumerable<SugarParameter> parameters)
        {
            return Run(sql, parameters, command => command.ExecuteScalar());
        }

        internal List<T> Query<T>(string sql, IEnumerable<SugarParameter> parameters)
        {
            return Run(sql, parameters, command =>
            {
                using (var reader = command.ExecuteReader())
                {
                    return Values.Read<T>(reader);
                }
            });
        }

        internal DataTable Table(string sql, IEnumerable<SugarParameter> parameters)
        {
            return Run(sql, parameters, command =>
            {
                using (var reader = command.ExecuteReader())
                {
                    var table = new DataTable();
                    // Columns of one name are read under a numbered name, as a DataTable needs.
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        var name = reader.GetName(i);
                        var unique = name;
                        for (int n = 1; table.Columns.Contains(unique); n++) unique = name + n;
                        table.Columns.Add(unique, typeof(object));
                    }
                    var values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values);
                        table.Rows.Add(values);
                    }
                    // Each column takes the type of its values, as the reader gives them.
                    var typed = table.Clone();
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        var types = table.Rows.Cast<DataRow>().Select(r => r[i]).Where(v => !(v is DBNull)).Select(v => v.GetType()).Distinct().ToList();
                        // Here each column's type comes from the values read: a column with no
                        // rows or only NULLs becomes string, and long mixed with double becomes
                        // double. SqlSugar fills the table through a data adapter, which takes
                        // each column's type from the reader's field type even when no rows come
                        // back.
                        typed.Columns[i].DataType = types.Count == 1 ? types[0] : types.Count == 0 ? typeof(string) : typeof(object);
                        if (types.Count > 1 && types.All(t => t == typeof(long) || t == typeof(double))) typed.Columns[i].DataType = typeof(double);
                    }
                    foreach (DataRow row in table.Rows) typed.ImportRow(row);
                    return typed;
                }
            });
        }

        /// <summary>Runs one command on the open connection (opening it when needed) inside the open transaction.
        /// A parameter whose value is a list stands for the list: @p becomes @p0,@p1,... (NULL for an empty one).</summary>
        private TResult Run<TResult>(string sql, IEnumerable<SugarParameter> parameters, Func<DbCommand, TResult> run)
        {
            var storedProcedure = _storedProcedure;
            _storedProcedure = false;
            // Each parameter as bound: its name, value and the caller's parameter that gets an output value back.
            var bound = new List<Tuple<string, object, SugarParameter>>();
            foreach (var parameter in parameters ?? Enumerable.Empty<SugarParameter>())
            {
                if (parameter == null) continue;
                var name = Name(parameter.ParameterName);
                if (parameter.Value is IEnumerable values && !(parameter.Value is string) && !(parameter.Value is byte[]))
                {
                    var names = new List<string>();
                    foreach (var value in values)
                    {
                        var item = name + names.Count;
                        names.Add(item);
                        bound.Add(Tuple.Create(item, value, (SugarParameter)null));
                    }
                    var expanded = names.Count > 0 ? string.Join(",", names) : "NULL";
                    sql = Regex.Replace(sql, Regex.Escape(name) + @"(?![\w@#$])", expanded.Replace("$", "$$"), RegexOptions.IgnoreCase);
                    continue;
                }
                bound.Add(Tuple.Create(name, parameter.Value, parameter));
            }
            // A procedure named without its catalog is the current database's (ChangeDatabase), as on that database's connection.
            if (storedProcedure && sql.IndexOf('.') < 0) sql = "[" + _client.Catalog + "].[dbo].[" + sql.Trim() + "]";
            _client.CurrentConnectionConfig.AopEvents?.OnLogExecuting?.Invoke(sql, bound.Select(b => new SugarParameter(b.Item1, b.Item2)).ToArray());
            var connection = (SqlConnection)Connection;
            if (connection.State != ConnectionState.Open) connection.Open();
            try
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.CommandType = storedProcedure ? CommandType.StoredProcedure : CommandType.Text;
                    command.Transaction = (SqlTransaction)_transaction;
                    var outputs = new List<Tuple<DbParameter, SugarParameter>>();
                    foreach (var b in bound)
                    {
                        DbParameter p = command.CreateParameter();
                        p.ParameterName = b.Item1;
                        p.Value = Values.ToParameter(b.Item2);
                        if (b.Item3 != null)
                        {
                            p.Direction = b.Item3.Direction;
                            if (p.Direction != ParameterDirection.Input) outputs.Add(Tuple.Create(p, b.Item3));
                        }
                        command.Parameters.Add(p);
                    }
                    var result = run(command);
                    foreach (var output in outputs)
                        output.Item2.Value = output.Item1.Value is DBNull ? null : output.Item1.Value;
                    return result;
                }
            }
            finally
            {
                AutoClose();
            }
        }

        /// <summary>With IsAutoCloseConnection, a connection that Open did not open is closed after each
        /// command outside a transaction.</summary>
        private void AutoClose()
        {
            if (_config.IsAutoCloseConnection && !_keepOpen && _transaction == null && _connection != null && _connection.State == ConnectionState.Open)
                _connection.Close();
        }

        public void Dispose()
        {
            Close();
            _connection?.Dispose();
            _connection = null;
        }
    }
}
