// Stand-in for the Apewer library (no registry serves it), written from the project's calls:
// the SQL Server client. It opens its connections only through System.Data.SqlClient.SqlConnection.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace Apewer.Source
{

    /// <summary>A database client.</summary>
    public interface IDbClient : IDisposable
    {
        IDbConnection Connection { get; }
        IDbTransaction Transaction { get; }
        bool ThrowAdoException { get; set; }
        string Begin();
        string Commit();
        string Rollback();
        string Change(string store);
        IDataParameter Parameter(string name, object value);
        IQuery Query(string sql, IEnumerable<IDataParameter> parameters = null);
        IExecute Execute(string sql, IEnumerable<IDataParameter> parameters = null, bool autoTransaction = false);
        Result<T[], T> Query<T>(string sql, IEnumerable<IDataParameter> parameters = null) where T : class, new();
        Result<T[], T> Query<T>(string sql, object parameters) where T : class, new();
        string Cell(string sql);
        string[] Column(string sql);
        string Initialize<T>() where T : class, new();
        string Initialize(Type model, string table = null);
        string Insert(object record, string table = null, bool autoIncrement = false);
        string Update(IRecord record, string table = null, bool adjust = false);
        Result<T[]> Records<T>(long flag = 0) where T : class, IRecord, new();
        T[] List<T>(long flag = 0) where T : class, IRecord, new();
        Result<T> Get<T>(string key, long flag = 0) where T : class, IRecord, new();
        Result<T> Record<T>(string key, long flag = 0) where T : class, IRecord, new();
    }

    /// <summary>
    /// SQL Server client over System.Data.SqlClient. A client made from a connection string owns its connection
    /// (opened on first use, closed by Dispose); a client made from an open connection shares it and leaves it open.
    /// <para>Errors come back as messages: null means success.</para>
    /// </summary>
    public class SqlClient : IDbClient
    {

        IDbConnection _connection;
        IDbTransaction _transaction;
        bool _ownConnection;
        bool _ownTransaction;
        string _connectionString;

        /// <summary>Connects by a connection string.</summary>
        public SqlClient(string connectionString)
        {
            _connectionString = connectionString;
            _ownConnection = true;
        }

        /// <summary>Connects to a host and a database with SQL Server authentication.</summary>
        public SqlClient(string address, string store, string user, string pass)
            : this($"Data Source={address}; Initial Catalog={store}; User ID={user}; Password={pass}") { }

        /// <summary>Uses an open connection of another client; the connection stays open on Dispose.</summary>
        public SqlClient(IDbConnection connection)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _ownConnection = false;
        }

        /// <summary>The connection; made on first use.</summary>
        public IDbConnection Connection
        {
            get
            {
                if (_connection == null && _connectionString != null)
                {
                    _connection = new System.Data.SqlClient.SqlConnection(_connectionString);
                }
                return _connection;
            }
        }

        /// <summary>Throw the exception of a failed query or command instead of returning it as a message.</summary>
        public bool ThrowAdoException { get; set; }

        /// <summary>The transaction that commands join; null when there is none (or it has ended).</summary>
        public IDbTransaction Transaction
        {
            get
            {
                // A transaction set from outside may have been committed or rolled back there; it has no connection then.
                if (_transaction != null && !_ownTransaction && _transaction.Connection == null) _transaction = null;
                return _transaction;
            }
        }

        /// <summary>Opens the connection (when closed); returns an error message or null.</summary>
        string Connect()
        {
            try
            {
                var connection = Connection;
                if (connection == null) return "没有指定数据库连接。";
                if (connection.State == ConnectionState.Broken) connection.Close();
                if (connection.State == ConnectionState.Closed) connection.Open();
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>Makes commands join a transaction begun elsewhere on the same connection.</summary>
        public void SetTransaction(IDbTransaction transaction)
        {
            _transaction = transaction;
            _ownTransaction = false;
        }

        /// <summary>Begins a transaction; returns an error message or null.</summary>
        public string Begin()
        {
            if (Transaction != null) return "已存在未完成的事务。";
            var error = Connect();
            if (error != null) return error;
            try
            {
                _transaction = _connection.BeginTransaction();
                _ownTransaction = true;
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>Commits the transaction; returns an error message or null.</summary>
        public string Commit()
        {
            if (_transaction == null) return "不存在事务。";
            try
            {
                _transaction.Commit();
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                EndTransaction();
            }
        }

        /// <summary>Rolls the transaction back; returns an error message or null.</summary>
        public string Rollback()
        {
            if (_transaction == null) return "不存在事务。";
            try
            {
                _transaction.Rollback();
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                EndTransaction();
            }
        }

        void EndTransaction()
        {
            if (_ownTransaction)
            {
                try { _transaction.Dispose(); } catch { }
            }
            _transaction = null;
            _ownTransaction = false;
        }

        /// <summary>Switches the connection to another store (catalog); returns an error message or null.</summary>
        public string Change(string store)
        {
            if (string.IsNullOrEmpty(store)) return "没有指定数据库。";
            var error = Connect();
            if (error != null) return error;
            try
            {
                if (!string.Equals(_connection.Database, store, StringComparison.OrdinalIgnoreCase)) _connection.ChangeDatabase(store);
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>Makes a parameter; the name gets a leading @ when it has none.</summary>
        public IDataParameter Parameter(string name, object value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));
            var parameter = new System.Data.SqlClient.SqlParameter();
            parameter.ParameterName = name.StartsWith("@") ? name : "@" + name;
            parameter.Value = Values.ToDb(value);
            return parameter;
        }

        IDbCommand Command(string sql, IEnumerable<IDataParameter> parameters)
        {
            var command = _connection.CreateCommand();
            command.CommandText = sql;
            var transaction = Transaction;
            if (transaction != null) command.Transaction = transaction;
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    if (parameter == null) continue;
                    var copy = command.CreateParameter();
                    copy.ParameterName = parameter.ParameterName.StartsWith("@") ? parameter.ParameterName : "@" + parameter.ParameterName;
                    copy.Value = Values.ToDb(parameter.Value);
                    command.Parameters.Add(copy);
                }
            }
            return command;
        }

        /// <summary>Runs a query and reads all its rows.</summary>
        public IQuery Query(string sql, IEnumerable<IDataParameter> parameters = null)
        {
            if (string.IsNullOrEmpty(sql)) return Failed(new ArgumentNullException(nameof(sql), "没有指定 SQL 语句。"));
            var error = Connect();
            if (error != null) return Failed(new Exception(error));
            try
            {
                using (var command = Command(sql, parameters))
                using (var reader = command.ExecuteReader())
                {
                    return new Query(Apewer.Source.Query.Read(reader));
                }
            }
            catch (Exception ex)
            {
                if (ThrowAdoException) throw;
                return new Query(ex);
            }
        }

        IQuery Failed(Exception exception)
        {
            if (ThrowAdoException) throw exception;
            return new Query(exception);
        }

        /// <summary>Runs a command; with autoTransaction it runs in its own transaction when none is open.</summary>
        public IExecute Execute(string sql, IEnumerable<IDataParameter> parameters = null, bool autoTransaction = false)
        {
            if (string.IsNullOrEmpty(sql)) return Failed(new Execute(new ArgumentNullException(nameof(sql), "没有指定 SQL 语句。")));
            var error = Connect();
            if (error != null) return Failed(new Execute(new Exception(error)));
            var begun = false;
            try
            {
                if (autoTransaction && Transaction == null)
                {
                    var begin = Begin();
                    if (begin != null) return Failed(new Execute(new Exception(begin)));
                    begun = true;
                }
                int rows;
                using (var command = Command(sql, parameters))
                {
                    rows = command.ExecuteNonQuery();
                }
                if (begun)
                {
                    begun = false;
                    var commit = Commit();
                    if (commit != null) return Failed(new Execute(new Exception(commit)));
                }
                return new Execute(rows);
            }
            catch (Exception ex)
            {
                if (begun) Rollback();
                if (ThrowAdoException) throw;
                return new Execute(ex);
            }
        }

        IExecute Failed(Execute execute)
        {
            if (ThrowAdoException) throw execute.Exception;
            return execute;
        }

        /// <summary>Runs a query and fills records of T from its rows (see <see cref="SourceUtility.Fill{T}(IQuery)"/>);
        /// the result enumerates the records.</summary>
        public Result<T[], T> Query<T>(string sql, IEnumerable<IDataParameter> parameters = null) where T : class, new()
        {
            using (var query = Query(sql, parameters))
            {
                if (!query.Success) return new Result<T[], T>(query.Exception ?? new Exception(query.Message));
                try
                {
                    return new Result<T[], T>(query.Fill<T>());
                }
                catch (Exception ex)
                {
                    if (ThrowAdoException) throw;
                    return new Result<T[], T>(ex);
                }
            }
        }

        /// <summary>Runs a query whose parameters are the properties of an object (or the pairs of a dictionary),
        /// and fills records of T from its rows.</summary>
        public Result<T[], T> Query<T>(string sql, object parameters) where T : class, new()
        {
            return Query<T>(sql, Parameters(parameters));
        }

        /// <summary>Parameters from an object: its properties, or the pairs of a dictionary, or the parameters themselves.</summary>
        List<IDataParameter> Parameters(object parameters)
        {
            if (parameters == null) return null;
            var list = new List<IDataParameter>();
            if (parameters is IEnumerable<IDataParameter> given)
            {
                list.AddRange(given);
            }
            else if (parameters is IEnumerable<KeyValuePair<string, object>> pairs)
            {
                foreach (var pair in pairs) list.Add(Parameter(pair.Key, pair.Value));
            }
            else if (parameters is System.Collections.IDictionary dictionary)
            {
                foreach (System.Collections.DictionaryEntry entry in dictionary) list.Add(Parameter(Convert.ToString(entry.Key), entry.Value));
            }
            else
            {
                foreach (var property in parameters.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    if (property.GetIndexParameters().Length > 0) continue;
                    list.Add(Parameter(property.Name, property.GetValue(parameters)));
                }
            }
            return list;
        }

        /// <summary>The text of the first cell of a query; null when there is none (or the query failed).</summary>
        public string Cell(string sql)
        {
            using (var query = Query(sql))
            {
                return query.Success ? query.Text(0, 0) : null;
            }
        }

        /// <summary>The texts of the first column of a query; empty when the query failed.</summary>
        public string[] Column(string sql)
        {
            using (var query = Query(sql))
            {
                var result = new string[query.Success && query.Columns > 0 ? query.Rows : 0];
                for (int i = 0; i < result.Length; i++) result[i] = query.Text(i, 0);
                return result;
            }
        }

        #region ORM

        /// <summary>The name of the table of a structure as this client reaches it: [name], or [store].[dbo].[name]
        /// when the record's store is not the current database.</summary>
        string TableName(TableStructure structure, string table)
        {
            if (!string.IsNullOrEmpty(table)) return table;
            var name = structure.Table.Name;
            var store = structure.Table.Store;
            if (!string.IsNullOrEmpty(store))
            {
                string database = null;
                try { database = Connection?.Database; } catch { }
                if (!string.IsNullOrEmpty(database) && !string.Equals(database, store, StringComparison.OrdinalIgnoreCase))
                {
                    return "[" + store + "].[dbo].[" + name + "]";
                }
            }
            return "[" + name + "]";
        }

        static TableStructure Structure(Type model, out string error)
        {
            error = null;
            TableStructure structure;
            try
            {
                structure = TableStructure.Parse(model);
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }
            if (structure.Table == null)
            {
                error = "类型 <" + model.Name + "> 不是有效的数据模型：没有表名。";
                return null;
            }
            if (structure.Columns.Length < 1)
            {
                error = "类型 <" + model.Name + "> 不是有效的数据模型：没有字段。";
                return null;
            }
            return structure;
        }

        /// <summary>Creates the table of a record type when it is missing and adds its missing columns;
        /// returns an error message or null.</summary>
        public string Initialize<T>() where T : class, new() => Initialize(typeof(T), null);

        /// <summary>Creates the table of a record type when it is missing and adds its missing columns;
        /// returns an error message or null.</summary>
        /// <param name="model">The record type.</param>
        /// <param name="table">The table name; null for the one of the Table attribute.</param>
        public string Initialize(Type model, string table = null)
        {
            if (model == null) return "没有指定数据模型。";
            var structure = Structure(model, out string error);
            if (structure == null) return error;
            var name = TableName(structure, table);

            // The columns that the table already has; a failed query means there is no table.
            using (var query = Query("select * from " + name + " where 1 = 0"))
            {
                if (query.Success)
                {
                    var existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    foreach (DataColumn dc in query.Table.Columns) existing.Add(dc.ColumnName);
                    foreach (var column in structure.Columns)
                    {
                        if (existing.Contains(column.Field)) continue;
                        var sql = "alter table " + name + " add [" + column.Field + "] " + SqlType(column) + " NULL";
                        var alter = Execute(sql);
                        if (!alter.Success) return alter.Message;
                        existing.Add(column.Field);
                    }
                    return null;
                }
            }

            var create = new StringBuilder();
            create.Append("create table ").Append(name).Append(" (");
            var first = true;
            foreach (var column in structure.Columns)
            {
                if (!first) create.Append(", ");
                first = false;
                create.Append('[').Append(column.Field).Append("] ").Append(SqlType(column));
                if (column == structure.PrimaryKey)
                {
                    if (column.Incremental) create.Append(" IDENTITY(1,1)");
                    create.Append(" NOT NULL PRIMARY KEY");
                }
                else
                {
                    create.Append(" NULL");
                }
            }
            create.Append(")");
            var execute = Execute(create.ToString());
            return execute.Success ? null : execute.Message;
        }

        /// <summary>The SQL Server type of a column, from its ColumnType and the property type.</summary>
        internal static string SqlType(ColumnAttribute column)
        {
            var type = column.Property.PropertyType;
            type = Nullable.GetUnderlyingType(type) ?? type;
            var length = column.Length;
            var text = type == typeof(string) || type == typeof(Guid) || type == typeof(char);
            switch (column.ColumnType)
            {
                case ColumnType.Bytes: return "varbinary(max)";
                case ColumnType.Int64: return text ? NVarChar(length > 0 ? length : 191) : "bigint";
                case ColumnType.INTEGER: return text ? NVarChar(length > 0 ? length : 191) : "int";
                case ColumnType.Number191: return text ? "nvarchar(191)" : TypeOf(type, 191, column.PrimaryKey);
                case ColumnType.VarChar: return length > 0 && length <= 8000 ? "varchar(" + length.ToString() + ")" : "varchar(max)";
                case ColumnType.NVarChar: return NVarChar(length);
                case ColumnType.NVarChar191: return "nvarchar(191)";
                case ColumnType.NVarChar255: return "nvarchar(255)";
                case ColumnType.NVarCharMax: return "nvarchar(max)";
                case ColumnType.Text: return column.PrimaryKey ? NVarChar(length > 0 ? length : 191) : "text";
                case ColumnType.NText: return column.PrimaryKey ? NVarChar(length > 0 ? length : 191) : "ntext";
                default: return TypeOf(type, length, column.PrimaryKey);
            }
        }

        static string NVarChar(int length) => length > 0 && length <= 4000 ? "nvarchar(" + length.ToString() + ")" : "nvarchar(max)";

        static string TypeOf(Type type, int length, bool primaryKey)
        {
            if (type.IsEnum) return "int";
            if (type == typeof(long) || type == typeof(ulong) || type == typeof(uint)) return "bigint";
            if (type == typeof(int) || type == typeof(ushort)) return "int";
            if (type == typeof(short) || type == typeof(sbyte)) return "smallint";
            if (type == typeof(byte)) return "tinyint";
            if (type == typeof(bool)) return "bit";
            if (type == typeof(decimal)) return "decimal(38, 10)";
            if (type == typeof(double)) return "float";
            if (type == typeof(float)) return "real";
            if (type == typeof(DateTime)) return "datetime";
            if (type == typeof(DateTimeOffset)) return "datetimeoffset";
            if (type == typeof(TimeSpan)) return "time";
            if (type == typeof(Guid)) return "uniqueidentifier";
            if (type == typeof(byte[])) return "varbinary(max)";
            return NVarChar(length > 0 ? length : primaryKey ? 191 : 0);
        }

        /// <summary>Fills Key (when empty) and the Created/Updated columns of a record about to be inserted.</summary>
        static void PrepareInsert(object record)
        {
            if (record is IRecordPrimaryKey keyed && string.IsNullOrEmpty(keyed.Key)) keyed.ResetKey();
            if (record is IRecordStamp stamp)
            {
                if (stamp.Created == 0L) stamp.Created = stamp.GenerateStamp();
                if (stamp.Updated == 0L) stamp.Updated = stamp.Created;
            }
            if (record is IRecordMoment moment)
            {
                if (string.IsNullOrEmpty(moment.Created)) moment.Created = moment.GenerateMoment();
                if (string.IsNullOrEmpty(moment.Updated)) moment.Updated = moment.Created;
            }
        }

        /// <summary>Inserts a record into its table, writing every mapped column except identity columns (an empty Key is
        /// made first; empty Created/Updated of IRecordStamp and IRecordMoment are filled); returns an error message or null.</summary>
        /// <param name="record">The record.</param>
        /// <param name="table">The table name; null for the one of the Table attribute.</param>
        /// <param name="autoIncrement">Read the value that the database gave the identity column back into the record.</param>
        public string Insert(object record, string table = null, bool autoIncrement = false)
        {
            if (record == null) return "没有指定记录。";
            var structure = Structure(record.GetType(), out string error);
            if (structure == null) return error;
            PrepareInsert(record);

            var names = new StringBuilder();
            var values = new StringBuilder();
            var parameters = new List<IDataParameter>();
            foreach (var column in structure.Columns)
            {
                if (column.Incremental && column == structure.PrimaryKey) continue;
                if (names.Length > 0) { names.Append(", "); values.Append(", "); }
                names.Append('[').Append(column.Field).Append(']');
                if (column.Incremental)
                {
                    // SQLite numbers only its row key by itself: another identity column takes the next number here.
                    values.Append("(select ifnull(max([").Append(column.Field).Append("]), 0) + 1 from ").Append(TableName(structure, table)).Append(')');
                    continue;
                }
                var p = "@p" + parameters.Count.ToString();
                values.Append(p);
                parameters.Add(Parameter(p, ColumnValue(column, record, false)));
            }
            if (parameters.Count < 1) return "类型 <" + record.GetType().Name + "> 没有可写入的字段。";
            var sql = "insert into " + TableName(structure, table) + " (" + names.ToString() + ") values (" + values.ToString() + ")";
            var execute = Execute(sql, parameters);
            if (!execute.Success) return execute.Message;
            if (execute.Rows < 1) return "没有插入任何记录。";
            if (autoIncrement)
            {
                foreach (var column in structure.Columns)
                {
                    if (!column.Incremental) continue;
                    try
                    {
                        using (var query = Query(column == structure.PrimaryKey ? "select @@IDENTITY" : "select max([" + column.Field + "]) from " + TableName(structure, table)))
                        {
                            var value = query.Success ? query.Value(0, 0) : null;
                            if (value != null) column.Property.SetValue(record, Values.To(value, column.Property.PropertyType));
                        }
                    }
                    catch { }
                    break;
                }
            }
            return null;
        }

        /// <summary>Updates the row of a record, matched by its key column (Key of a Record, else the primary key),
        /// writing every other mapped column except identity columns; returns an error message or null.</summary>
        /// <param name="record">The record.</param>
        /// <param name="table">The table name; null for the one of the Table attribute.</param>
        /// <param name="adjust">Cut texts that are longer than the declared length of their columns.</param>
        public string Update(IRecord record, string table = null, bool adjust = false) => Update((object)record, table, adjust);

        string Update(object record, string table, bool adjust)
        {
            if (record == null) return "没有指定记录。";
            var structure = Structure(record.GetType(), out string error);
            if (structure == null) return error;
            var key = structure.Key;
            if (key == null) return "类型 <" + record.GetType().Name + "> 没有主键。";
            var keyValue = key.Property.GetValue(record);
            if (keyValue == null || (keyValue is string s && s.Length < 1)) return "记录没有主键值。";
            if (record is IRecordStamp stamp) stamp.Updated = stamp.GenerateStamp();
            if (record is IRecordMoment moment) moment.Updated = moment.GenerateMoment();

            var sets = new StringBuilder();
            var parameters = new List<IDataParameter>();
            foreach (var column in structure.Columns)
            {
                if (column.Incremental || column == key || string.Equals(column.Field, key.Field, StringComparison.OrdinalIgnoreCase)) continue;
                var p = "@p" + parameters.Count.ToString();
                if (parameters.Count > 0) sets.Append(", ");
                sets.Append('[').Append(column.Field).Append("] = ").Append(p);
                parameters.Add(Parameter(p, ColumnValue(column, record, adjust)));
            }
            if (parameters.Count < 1) return "类型 <" + record.GetType().Name + "> 没有可更新的字段。";
            parameters.Add(Parameter("@key", keyValue));
            var sql = "update " + TableName(structure, table) + " set " + sets.ToString() + " where [" + key.Field + "] = @key";
            var execute = Execute(sql, parameters);
            if (!execute.Success) return execute.Message;
            if (execute.Rows < 1) return "没有找到要更新的记录。";
            return null;
        }

        static object ColumnValue(ColumnAttribute column, object record, bool adjust)
        {
            var value = column.Property.GetValue(record);
            if (adjust && value is string text && column.Length > 0 && text.Length > column.Length && !IsUnbounded(column.ColumnType))
            {
                value = text.Substring(0, column.Length);
            }
            return value;
        }

        static bool IsUnbounded(ColumnType type) => type == ColumnType.NVarCharMax || type == ColumnType.Text || type == ColumnType.NText || type == ColumnType.Bytes;

        /// <summary>Reads the records of T whose flag is the given one (0: all records).</summary>
        public Result<T[]> Records<T>(long flag = 0) where T : class, IRecord, new()
        {
            var structure = Structure(typeof(T), out string error);
            if (structure == null) return new Result<T[]>(error);
            var sql = "select * from " + TableName(structure, null);
            var parameters = new List<IDataParameter>();
            if (flag != 0)
            {
                if (structure.Flag == null) return new Result<T[]>("类型 <" + typeof(T).Name + "> 没有 Flag 字段。");
                sql += " where [" + structure.Flag.Field + "] = @flag";
                parameters.Add(Parameter("@flag", flag));
            }
            var result = Query<T>(sql, parameters);
            return result ? new Result<T[]>(result.Value) : new Result<T[]>(result.Exception ?? new Exception(result.Message));
        }

        /// <summary>Reads the records of T whose flag is the given one (0: all records); empty when the read failed.</summary>
        public T[] List<T>(long flag = 0) where T : class, IRecord, new()
        {
            var result = Records<T>(flag);
            if (!result)
            {
                if (ThrowAdoException) throw result.Exception ?? new Exception(result.Message);
                return new T[0];
            }
            return result.Value;
        }

        /// <summary>Reads the record of T with the given key (and flag, unless it is 0); Value is null when there is none.</summary>
        public Result<T> Get<T>(string key, long flag = 0) where T : class, IRecord, new()
        {
            if (string.IsNullOrEmpty(key)) return new Result<T>("没有指定主键。");
            var structure = Structure(typeof(T), out string error);
            if (structure == null) return new Result<T>(error);
            if (structure.Key == null) return new Result<T>("类型 <" + typeof(T).Name + "> 没有主键。");
            var sql = "select * from " + TableName(structure, null) + " where [" + structure.Key.Field + "] = @key";
            var parameters = new List<IDataParameter> { Parameter("@key", key) };
            if (flag != 0)
            {
                if (structure.Flag == null) return new Result<T>("类型 <" + typeof(T).Name + "> 没有 Flag 字段。");
                sql += " and [" + structure.Flag.Field + "] = @flag";
                parameters.Add(Parameter("@flag", flag));
            }
            var result = Query<T>(sql, parameters);
            if (!result) return new Result<T>(result.Exception ?? new Exception(result.Message));
            return new Result<T>(result.Value.Length > 0 ? result.Value[0] : null);
        }

        /// <summary>Reads the record of T with the given key (and flag, unless it is 0).</summary>
        public Result<T> Record<T>(string key, long flag = 0) where T : class, IRecord, new() => Get<T>(key, flag);

        /// <summary>Writes the rows of a table into a table of the database, in one transaction.</summary>
        public void BulkCopy(DataTable table, string tableName = null)
        {
            if (table == null) throw new ArgumentNullException(nameof(table));
            var name = string.IsNullOrEmpty(tableName) ? table.TableName : tableName;
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("没有指定表名。", nameof(tableName));
            if (table.Columns.Count < 1 || table.Rows.Count < 1) return;
            if (!name.Contains("[") && !name.Contains(".")) name = "[" + name + "]";

            var names = new StringBuilder();
            var values = new StringBuilder();
            for (int i = 0; i < table.Columns.Count; i++)
            {
                if (i > 0) { names.Append(", "); values.Append(", "); }
                names.Append('[').Append(table.Columns[i].ColumnName).Append(']');
                values.Append("@p").Append(i);
            }
            var sql = "insert into " + name + " (" + names.ToString() + ") values (" + values.ToString() + ")";

            var begun = false;
            if (Transaction == null)
            {
                var begin = Begin();
                if (begin != null) throw new Exception(begin);
                begun = true;
            }
            try
            {
                foreach (DataRow row in table.Rows)
                {
                    var parameters = new List<IDataParameter>(table.Columns.Count);
                    for (int i = 0; i < table.Columns.Count; i++) parameters.Add(Parameter("@p" + i.ToString(), row[i]));
                    var execute = Execute(sql, parameters);
                    if (!execute.Success) throw execute.Exception ?? new Exception(execute.Message);
                }
                if (begun)
                {
                    begun = false;
                    var commit = Commit();
                    if (commit != null) throw new Exception(commit);
                }
            }
            catch
            {
                if (begun) Rollback();
                throw;
            }
        }

        #endregion

        /// <summary>Ends an own transaction and closes an own connection.</summary>
        public void Dispose()
        {
            if (_transaction != null && _ownTransaction) Rollback();
            _transaction = null;
            if (_ownConnection && _connection != null)
            {
                try { _connection.Close(); } catch { }
                try { _connection.Dispose(); } catch { }
                _connection = null;
            }
        }

    }

}
