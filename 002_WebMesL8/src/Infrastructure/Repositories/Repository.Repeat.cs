/*
 * Gives repositories two data paths over one unit of work. The first is the Apewer SqlClient
 * exposed as UnitOfWork.Source, used for raw SQL, record insert, update and get, bulk insert and
 * flag changes. The second is the SqlSugar client, used by the generic Repository<T> for
 * expression queries, inserts, updates and deletes. Before running, both paths switch the shared
 * connection to a store name taken from the lower-cased TableDescription of a SugarTable
 * attribute, and a type without one leaves the connection on whatever database the previous call
 * selected. Methods with a throwEx flag default it to false, so their failures come back as a
 * failed result or a non-empty message.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using WebDemo_L8.Infrastructure.unitOfWork.DBManager;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories
{
    /// <summary>
    /// Base for all repositories; it holds the unit of work, and every Apewer call below runs on
    /// that unit's shared Source.
    /// </summary>
    public class Repository : IRepository
    {
        #region new code


        /// <summary>
        /// 一直为 <see langword="false"/>.
        /// </summary>
        private const bool ThrowEx = false;

        /// <summary>
        /// 当前时间的时间戳.
        /// </summary>
        public static long NowStamp { get { return DateTime.Now.Stamp(); } }

        public IDbClient NewSource()
        {
            // The client is built from the SqlSugar connection string, so it is separate from the
            // shared Source and from anything set on it.
            return new SqlClient(this.UnitOfWork.SqlSugarClient.CurrentConnectionConfig.ConnectionString);
        }

        protected static string GetStoreName<TRecord>()
        {
            // Attributes inherited from base types are searched too, and only the first SugarTable
            // found is used.
            var attribute = typeof(TRecord).GetTypeInfo().GetCustomAttributes(typeof(SqlSugar.SugarTable), true).FirstOrDefault() as SqlSugar.SugarTable;
            // TableDescription, not TableName, carries the store name; for example a description
            // "MES_AUTH" gives "mes_auth".
            if (attribute != null && attribute.TableDescription.NotEmpty())
            {
                return attribute.TableDescription.ToLower();
            }
            // Null means no database switch, which callers test with NotEmpty.
            return null;
        }

        private T UseSource<T>(Func<SqlClient, T> func)
        {
            // The store is looked up from the result type T, not from a record type, so
            // record-typed callers run UseStore<TRecord> first to select the record's database.
            var store = GetStoreName<T>();
            if (store.NotEmpty())
            {
                // Change answers with an error message, and an empty message means the switch
                // worked.
                var message = _UnitOfWork.Source.Change(store);
                if (message.NotEmpty())
                {
                    // A failed switch stops the call before any SQL runs on the wrong database.
                    throw new SqlException("Change database [" + store + "] failed: " + message);
                }
            }
            // The delegate always receives the unit of work's shared Source, so every call shares
            // its connection and current database.
            return func(_UnitOfWork.Source);
        }

        /// <summary>
        /// Switches the database to TRecord's store when TRecord carries a SugarTable description.
        /// </summary>
        private void UseStore<TRecord>()
        {
            // Same switch as UseSource but keyed on the record type; it changes the shared
            // Source's current database for all later calls until another switch happens.
            var store = GetStoreName<TRecord>();
            if (store.NotEmpty())
            {
                var message = _UnitOfWork.Source.Change(store);
                if (message.NotEmpty())
                {
                    throw new SqlException("Change database [" + store + "] failed: " + message);
                }
            }
        }

        /// <summary>
        /// 查询并返回指定名称和数据的参数.
        /// </summary>
        /// <param name="name">参数名.</param>
        /// <param name="value">参数值.</param>
        public IDataParameter Parameter(string name, object value)
        {
            // The parameter is created by the shared Source, so it matches the kind of parameter
            // that client binds.
            return UseSource(source => source.Parameter(name, value));
        }

        /// <summary>
        /// 查询并返回 <see cref="IQuery"/> 对象.
        /// </summary>
        /// <param name="sql">SQL 语句.</param>
        /// <param name="throwEx">指示查询出错时引发异常.</param>
        public IQuery Query(string sql, bool throwEx = ThrowEx)
        {
            // No parameters are passed; with throwEx left false a failed query is returned with
            // Success false and its Message.
            var query = UseSource(source => source.Query(sql, null));
            if (throwEx && !query.Success)
            {
                throw new Exception(query.Message);
            }
            return query;
        }

        /// <summary>
        /// 查询并返回 <see cref="IQuery"/> 对象.
        /// </summary>
        /// <param name="sql">SQL 语句.</param>
        /// <param name="parameters">SQL 参数.</param>
        /// <param name="throwEx">指示查询出错时引发异常.</param>
        public IQuery Query(string sql, IEnumerable<IDataParameter> parameters, bool throwEx = ThrowEx)
        {
            // Same as the parameterless overload, but the given parameters are bound.
            var query = UseSource(source => source.Query(sql, parameters));
            if (throwEx && !query.Success)
            {
                throw new Exception(query.Message);
            }
            return query;
        }

        /// <summary>
        /// Turns a query result into records and is shared by the parameterised
        /// Query&lt;TRecord&gt; overloads below.
        /// </summary>
        private T[] Query<T>(IQuery query, bool throwEx = ThrowEx) where T : class, new()
        {
            // A null result gives an empty array, or an exception when throwEx is set.
            if (query == null)
            {
                if (throwEx)
                {
                    throw new Exception("查询结果集无效。");
                }
                return new T[0];
            }
            // A failed query also yields an empty array unless throwEx is set, so callers cannot
            // tell a failure from zero rows without throwEx.
            if (!query.Success)
            {
                if (throwEx)
                {
                    throw new Exception(query.Message);
                }
                return new T[0];
            }
            // Columns are mapped onto new T instances by Fill.
            return query.Fill<T>();
        }

        /// <summary>
        /// 查询并返回指定类型的记录数组.
        /// </summary>
        /// <typeparam name="TRecord">记录类型.</typeparam>
        /// <param name="sql">SQL 语句.</param>
        /// <param name="throwEx">指示查询出错时引发异常.</param>
        public TRecord[] Query<TRecord>(string sql, bool throwEx = ThrowEx) where TRecord : class, new()
        {
            // The record type's store is selected before the query because UseSource looks only at
            // its own result type.
            UseStore<TRecord>();
            var result = UseSource(source => source.Query<TRecord>(sql));
            // The result converts to bool for success; on failure without throwEx, its Value is
            // returned as is.
            if (throwEx && !result)
            {
                throw new Exception(result.Message);
            }
            return result.Value;
        }

        /// <summary>
        /// 查询并返回指定类型的记录数组.
        /// </summary>
        /// <typeparam name="TRecord">记录类型.</typeparam>
        /// <param name="sql">SQL 语句.</param>
        /// <param name="parameters">SQL 参数.</param>
        /// <param name="throwEx">指示查询出错时引发异常.</param>
        public TRecord[] Query<TRecord>(string sql, IEnumerable<IDataParameter> parameters, bool throwEx = ThrowEx) where TRecord : class, new()
        {
            // The database switch must come before the query, since the parameterised query itself
            // carries no record type.
            UseStore<TRecord>();
            var query = UseSource(source => source.Query(sql, parameters));
            // A null or failed query yields an empty array unless throwEx is set.
            return Query<TRecord>(query, throwEx);
        }

        /// <summary>
        /// 查询并返回指定类型的记录数组.
        /// </summary>
        /// <typeparam name="TRecord">记录类型.</typeparam>
        /// <param name="sql">SQL 语句.</param>
        /// <param name="parameters">SQL 参数.</param>
        /// <param name="throwEx">指示查询出错时引发异常.</param>
        public TRecord[] Query<TRecord>(string sql, IEnumerable<KeyValuePair<string, object>> parameters, bool throwEx = ThrowEx) where TRecord : class, new()
        {
            // Same as the IDataParameter overload, but parameters come as name-value pairs that
            // the source turns into parameters.
            UseStore<TRecord>();
            var query = UseSource(source => source.Query(sql, parameters));
            return Query<TRecord>(query, throwEx);
        }

        /// <summary>
        /// 执行并返回 <see cref="IExecute"/> 对象.
        /// </summary>
        /// <param name="sql">SQL 语句.</param>
        /// <param name="throwEx">指示查询出错时引发异常.</param>
        public IExecute Execute(string sql, bool throwEx = ThrowEx)
        {
            // The statement runs without parameters; a failure is thrown only when throwEx is set.
            var execute = UseSource(source => source.Execute(sql, null));
            if (throwEx && !execute.Success)
            {
                throw new Exception(execute.Message);
            }
            return execute;
        }

        /// <summary>
        /// 执行并返回 <see cref="IExecute"/> 对象.
        /// </summary>
        /// <param name="sql">SQL 语句.</param>
        /// <param name="parameters">SQL 参数.</param>
        /// <param name="throwEx">指示查询出错时引发异常.</param>
        public IExecute Execute(string sql, IEnumerable<IDataParameter> parameters, bool throwEx = ThrowEx)
        {
            // The statement runs with the given parameters bound; a failure is thrown only when
            // throwEx is set.
            var execute = UseSource(source => source.Execute(sql, parameters));
            if (throwEx && !execute.Success)
            {
                throw new Exception(execute.Message);
            }
            return execute;
        }

        /// <summary>
        /// 插入并返回插入的记录的编号.
        /// </summary>
        /// <param name="record">要插入的记录，要求为类.</param>
        /// <param name="throwEx">指示操作出错时引发异常.</param>
        public string Insert(object record, bool throwEx = ThrowEx)
        {
            // Insert answers with a message, and an empty one means success, so with throwEx false
            // a failed insert shows up only as text.
            var result = UseSource(source => source.Insert(record, null));
            if (throwEx && result.NotEmpty())
            {
                throw new Exception(result);
            }
            return result;
        }

        /// <summary>
        /// 插入指定多个记录.
        /// </summary>
        /// <param name="records">要插入的记录.</param>
        /// <param name="throwEx">指示操作出错时引发异常.</param>
        public string MultiInsertToMesMain<T>(T[] records, bool throwEx = ThrowEx) where T : class, new()
        {
            // Null or empty input returns a message instead of doing nothing silently, and throws
            // it when throwEx is set.
            if (records == null || records.Length < 1)
            {
                const long Code130292 = 130292L;
                const string Message130292 = "没有指定记录";
                var message130292 = Lang.KH2(Code130292, Message130292);
                if (throwEx) throw new Exception(message130292);
                return message130292;
            }
            // A single record skips bulk copy and goes through Insert.
            if (records.Length < 2)
            {
                return Insert(records[0], throwEx);
            }
            // The table name for bulk copy comes from the Apewer TableAttribute of T.
            var ta = TableAttribute.Parse<T>();
            if (!(bool)ta)
            {
                var message = "无法解析 " + typeof(T).Name + " 的表名。";
                if (throwEx) throw new Exception(message);
                return message;
            }
            // Bulk copy is tried first; the delegate returns true only when BulkCopy completes.
            var hasMultiInsert = UseSource(source =>
            {
                if (source != null)
                {
                    try
                    {
                        // The records are converted into a DataTable named after the table, and
                        // bulk copy then loads it in one operation.
                        var table = records.DataTable(ta.Name);
                        source.BulkCopy(table, ta.Name);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // The failure is logged, and with throwEx false the delegate falls through
                        // to return false so the row-by-row path runs.
                        Logger.Write(this.GetType().Name, "尝试批量插入失败。", ex.Message);
                        if (throwEx) throw ex;
                    }
                }
                return false;
            });
            if (hasMultiInsert)
            {
                // Null means every record was inserted by bulk copy.
                return null;
            }
            // Fallback: for three records whose bulk copy failed, each is inserted in turn, and
            // the first non-empty message stops the loop and is returned, leaving earlier rows
            // inserted.
            foreach (var record in records)
            {
                var insert = Insert(record, throwEx);
                if (insert.NotEmpty())
                {
                    return insert;
                }
            }
            return null;
        }

        /// <summary>
        /// 修正并返回被修改的记录的编号.
        /// </summary>
        /// <param name="record">要更新的记录，要求为类.</param>
        /// <param name="throwEx">指示操作出错时引发异常.</param>
        public string Update(IRecord record, bool throwEx = ThrowEx)
        {
            // Update answers with a message, and an empty one means success; it is thrown only
            // when throwEx is set.
            var result = UseSource(source => source.Update(record));
            if (throwEx && result.NotEmpty())
            {
                throw new Exception(result);
            }
            return result;
        }

        /// <summary>
        /// 获取一个记录.
        /// </summary>
        /// <param name="key">记录编号.</param>
        /// <param name="flag">记录标记.</param>
        /// <param name="throwEx">指示操作出错时引发异常.</param>
        public TRecord Get<TRecord>(string key, long flag = 0, bool throwEx = ThrowEx) where TRecord : class, IRecord, new()
        {
            // The record's database is selected first, because UseSource looks only at the result
            // type.
            UseStore<TRecord>();
            // Fetches the record with the given key; flag 0 is passed through to Record as the
            // default.
            var result = UseSource(source => source.Record<TRecord>(key, flag));
            // On failure without throwEx the result's Value is returned unchanged.
            if (throwEx && !result)
            {
                throw new Exception(result.Message);
            }
            return result.Value;
        }

        /// <summary>
        /// 查询 SQL 并返回第一列的值.
        /// </summary>
        /// <param name="sql">要执行的 SQL.</param>
        public string[] Column(string sql)
        {
            // The list lives outside the delegate and is filled inside it, then returned as an
            // array.
            var text = new List<string>();
            var result = UseSource(source =>
            {
                using (var query = source.Query(sql, null))
                {
                    // Only the first column of each row is read; zero rows give an empty array.
                    var rows = query.Rows;
                    if (rows > 0)
                    {
                        text.Capacity = rows;
                        for (int i = 0; i < rows; i++)
                        {
                            // Cells that are empty after TextUtility.Trim are dropped, so
                            // first-column cells "a", blank and "b" give two entries.
                            var current = TextUtility.Trim(query.Text(i, 0), false);
                            if (!string.IsNullOrEmpty(current))
                            {
                                text.Add(current);
                            }
                        }
                    }
                }
                return text.ToArray();
            });
            return result;
        }

        /// <summary>
        /// 查询 SQL 并返回第 1 个单元格的值.
        /// </summary>
        /// <param name="sql">要执行的 SQL.</param>
        public string Cell(string sql)
        {
            var result = UseSource(source =>
            {
                using (var query = source.Query(sql, null))
                {
                    // The query is disposed after the first cell is read, and its status is not
                    // checked before Text is called.
                    return query.Text(0, 0);
                }
            });
            return result;
        }

        /// <summary>
        /// 快速创建指定类型的记录，并添加入当前源.
        /// </summary>
        /// <typeparam name="TRecord">记录类型.</typeparam>
        /// <param name="record">创建完成后要设置字段值的记录.</param>
        /// <param name="resetKey">控制是否重置 <see cref="IRecord.Key"/>.</param>
        /// <param name="flag">要设置的初始记录标记.</param>
        /// <exception cref="Exception">添加方法引发的异常.</exception>
        public string Add<TRecord>(TRecord record = null, bool resetKey = true, long flag = 1L) where TRecord : class, new()
        {
            // A null record is replaced by a new TRecord, so Add() with no argument inserts a
            // default row.
            if (record == null)
            {
                record = new TRecord();
            }
            // Key reset and flag apply only to records that implement IRecord; other classes are
            // inserted as given.
            var notStruct = record as IRecord;
            if (notStruct != null)
            {
                if (resetKey)
                {
                    notStruct.ResetKey();
                }
                // The default flag of 1 matches the default flag that List reads back.
                notStruct.Flag = flag;
            }
            // Always non-throwing: the caller receives Insert's message, and an empty message
            // means success.
            return Insert(record, ThrowEx);
        }

        /// <summary>
        /// 获得记录列表.
        /// </summary>
        /// <typeparam name="TRecord">记录的类型.</typeparam>
        /// <param name="flag">限定的记录标记.</param>
        public TRecord[] List<TRecord>(long flag = 1L) where TRecord : class, IRecord, new()
        {
            // The record's database is selected first, because UseSource looks only at the result
            // type.
            UseStore<TRecord>();
            var result = UseSource(source => source.Records<TRecord>(flag));
            // Unlike most methods here there is no throwEx switch, so a failed listing always
            // throws SqlException.
            if (!result)
            {
                throw new SqlException(result.Message);
            }
            return result.Value;
        }

        /// <summary>
        /// 修改第一个匹配到的记录的标记.
        /// </summary>
        /// <typeparam name="TRecord">记录的类型.</typeparam>
        /// <param name="key">记录的编号.</param>
        /// <param name="flag">要修改为的记录标记.</param>
        /// <returns>通常情况下一定为 <c>null</c>.</returns>
        public string SetFlag<TRecord>(string key, long flag) where TRecord : class, IRecord, new()
        {
            // The key passes through SafeKey, and a key left empty by it returns a message without
            // touching the database.
            var value = key.SafeKey();
            if (value.IsEmpty())
            {
                const string Message132672 = "未指定有效的记录";
                return Lang.KH2(132672, Message132672);
            }
            var type = typeof(TRecord);
            // The type's table, key and flag fields all come from the parsed structure, and each
            // missing part returns a message instead of SQL.
            var structure = TableStructure.Parse(type, true, false);
            if (structure == null)
            {
                const long Code132673L = 132673L;
                const string Message132673 = "类型【{0}】不是有效的数据模型。";
                return Lang.KH2(Code132673L, Message132673, type.Name);
            }
            if (structure.Table.Name.IsEmpty())
            {
                const long Code130290L = 130290L;
                const string Message130290 = "类型<【{0}】>不是有效的数据模型";
                return Lang.KH2(Code130290L, Message130290, typeof(TRecord).ToString());
            }
            if (structure.Key == null || structure.Key.Field.IsEmpty())
            {
                const long Code132675L = 132675L;
                const string Message132675 = "类型【{0}】不是有效的数据模型。";
                return Lang.KH2(Code132675L, Message132675, type.Name);
            }
            if (structure.Flag == null || structure.Flag.Field.IsEmpty())
            {
                const long Code132675L = 132675L;
                const string Message132675 = "类型【{0}】不是有效的数据模型。";
                return Lang.KH2(Code132675L, Message132675, type.Name);
            }
            var table = structure.Table.Name;
            var keyField = structure.Key.Field;
            var flagField = structure.Flag.Field;
            // Every part is pasted into the text, and the key is quoted; for example key "k1" with
            // flag 2 gives "update t set flag = 2 where key = 'k1'" when the fields are named that
            // way.
            var sql = string.Format("update {0} set {1} = {2} where {3} = '{4}'", table, flagField, flag, keyField, value);
            // Execute runs with throwEx false, so a failing statement is reported through its
            // Message rather than thrown.
            var execute = Execute(sql);
            // A successful statement that matched no row is reported as a message, so callers can
            // tell "not found" apart from success.
            if (execute.Success && execute.Rows < 1)
            {
                const long Code132671L = 132671L;
                const string Message132671 = "未修改任何记录";
                return Lang.KH2(Code132671L, Message132671);
            }
            return execute.Message;
        }

        /// <summary>
        /// 查询匹配的记录的动态数据集.
        /// </summary>
        /// <param name="sql">要查询的 SQL.</param>
        /// <returns>返回 <see cref="ObjectSet"/> 的数组.</returns>
        public object[] Dynamic(string sql)
        {
            // A failed query throws here even though the surrounding class defaults to
            // non-throwing.
            return UseSource(source =>
            {
                object[] result = null;
                using (var query = source.Query(sql))
                {
                    if (!query.Success)
                    {
                        throw new Exception(query.Message);
                    }
                    // Each row becomes one ObjectSet, and the array is copied into a plain
                    // object[] of the same length.
                    var sets = query.ObjectSet();
                    var rows = sets.Length;
                    result = new object[rows];
                    for (int i = 0; i < rows; i++)
                    {
                        result[i] = sets[i];
                    }
                }
                return result;
            });
        }

        #endregion
        public IUnitOfWork UnitOfWork
        {
            get
            {
                return _UnitOfWork;
            }
        }
        /// <summary>
        /// Set once in the constructor and shared by both data paths.
        /// </summary>
        private IUnitOfWork _UnitOfWork;

        /// <summary>
        /// The raw client is returned without any database switch; Repository&lt;T&gt;.Db adds the
        /// switch.
        /// </summary>
        protected SqlSugarClient SqlSugarClient
        {
            get
            {
                return _UnitOfWork.SqlSugarClient;
            }
        }

        public Repository(IUnitOfWork unitOfWork)
        {
            _UnitOfWork = unitOfWork;
        }

        public int ExecuteSql(string sql)
        {
            // Runs on the client's current database without switching, so the target is whichever
            // database the last Db access or switch selected.
            return SqlSugarClient.Ado.ExecuteCommand(sql);
        }
    }
    /// <summary>
    /// SqlSugar-based repository for one entity type, adding a Table name and expression helpers on
    /// top of the Apewer path.
    /// </summary>
    public class Repository<T> : Repository, IRepository<T>
        where T : class, new()
    {
        public Repository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
            // The first SugarTable attribute gives Table its initial value.
            foreach (var attribute in typeof(T).GetCustomAttributes(false))
            {
                var tableAttr = attribute as SqlSugar.SugarTable;
                if (tableAttr != null)
                {
                    Table = tableAttr.TableName;
                    break;
                }
            }
            // When an Apewer TableAttribute is present its Name replaces the SugarTable name, so
            // that attribute wins if both exist.
            var ta = TableAttribute.Parse<T>();
            if (ta != null)
            {
                Table = ta.Name;
            }
        }
        public ISqlSugarClient Db
        {
            get
            {
                // Every read of Db switches the shared client's database when T's SugarTable has a
                // description, and that switch stays in place for later calls on the same unit of
                // work.
                var storeName = GetStoreName<T>();
                if (storeName.NotEmpty())
                {
                    SqlSugarClient.ChangeDatabase(storeName);
                }
                // Without a description the client is returned on whatever database it was left
                // on.
                return SqlSugarClient;
            }
        }

        public string Table { get; private set; }

        /// <summary>
        /// 根据表达式 单个查询
        /// </summary>
        /// <param name="whereExpression"></param>
        /// <returns></returns>
        public T QuerySingle(Expression<Func<T, bool>> whereExpression)
        {
            // A null expression skips the filter, so the first row of the whole table is returned.
            var result = Db.Queryable<T>().WhereIF(whereExpression != null, whereExpression).First();
            return result;
        }

        public QrCodeInsert QueryqrSingle(Expression<Func<QrCodeInsert, bool>> whereExpression)
        {
            // The query runs on T's store, because Db switches by T and not by QrCodeInsert.
            var result = Db.Queryable<QrCodeInsert>().WhereIF(whereExpression != null, whereExpression).First();
            return result;
        }
        /// <summary>
        /// 根据表达式 查询列表
        /// </summary>
        /// <param name="whereExpression"></param>
        /// <returns></returns>
        public List<T> QueryList(Expression<Func<T, bool>> whereExpression)
        {
            // A null expression skips the filter and returns all rows.
            var result = Db.Queryable<T>().WhereIF(whereExpression != null, whereExpression).ToList();
            return result;
        }
        public int SaveSeparatorLog(separator_request_log model)
        {
            // Runs on T's store, because Db switches by T and not by the log type.
            var result = Db.Insertable<separator_request_log>(model).ExecuteCommand();
            return result;
        }

        public int AddSingle(T single)
        {
            // Returns the identity value generated for the new row rather than a row count.
            return Db.Insertable(single).ExecuteReturnIdentity();
        }

        public bool AddSingleBool(T single)
        {
            // True when at least one row was inserted.
            return Db.Insertable(single).ExecuteCommand() > 0;
        }

        public int AddqrCode(List<QrCodeInsert> model)
        {
            // Returns the number of rows inserted, into whatever database T's store selected.
            return Db.Insertable<QrCodeInsert>(model).ExecuteCommand();
        }

        public int Insertable(List<defects> model)
        {
            return  Db.Insertable<defects>(model).ExecuteCommand();
        }
        public int Inserlogtable(delete_Rule_log model)
        {
            return Db.Insertable<delete_Rule_log>(model).ExecuteCommand();
        }

        public int Inserpallettrans(List<pallet_transwo_log> model)
        {
            return Db.Insertable<pallet_transwo_log>(model).ExecuteCommand();
        }

        public int Inserpalletdellog(List<pallets_del_his> model)
        {
            return Db.Insertable<pallets_del_his>(model).ExecuteCommand();
        }

        public bool AddList(List<T> list)
        {
            // True when any row was inserted, even if fewer than list.Count.
            return Db.Insertable(list).ExecuteCommand() > 0;
        }

        public bool ListAdd(List<T> list)
        {
            // True only when the insert count equals the list size; an empty list gives 0 == 0,
            // which is true.
            var result = Db.Insertable(list).ExecuteCommand();
            return result == list.Count;
        }

        public bool Delete(Expression<Func<T, bool>> whereExpression)
        {
            // True whenever the command completes, including when nothing matched, because a count
            // of zero passes >= 0.
            return Db.Deleteable<T>(whereExpression).ExecuteCommand() >= 0;
        }

        public bool DeleteExact(Expression<Func<T, bool>> whereExpression)
        {
            // True only when at least one row was deleted.
            return Db.Deleteable<T>(whereExpression).ExecuteCommand() > 0;
        }

        public bool UpdateSingle(T model)
        {
            // True when at least one row was updated.
            return Db.Updateable(model).ExecuteCommand() > 0;
        }

        public bool UpdateList(List<T> list)
        {
            // True when any row in the list was updated.
            return Db.Updateable(list).ExecuteCommand() > 0;
        }

        public bool Saveable(T model)
        {
            // Saveable inserts or updates the model; true when at least one row was affected.
            return Db.Saveable(model).ExecuteCommand() > 0;
        }
        public List<object> GetBySQL(string sql)
        {
            // The SQL runs as given, and rows come back as objects.
            return Db.SqlQueryable<object>(sql).ToList();
        }
        public List<T> GetDataBySQL(string sql)
        {
            // The SQL runs as given, and columns are mapped onto T.
            return Db.SqlQueryable<T>(sql).ToList();
        }
        public List<T> GetAllList()
        {
            // Reads the whole table with no filter.
            return Db.Queryable<T>().ToList();
        }

        public bool IsAny(Expression<Func<T, bool>> whereExpression)
        {
            // Unlike QuerySingle there is no null check, so the expression is always applied.
            return Db.Queryable<T>().Where(whereExpression).Any();
        }

        public List<wks_SerialSecurityCode_Log> GetBySQLwks_SerialSecurityCode_Log(string sql)
        {
            // Runs the given SQL on T's store and maps the rows onto the log type.
            return Db.SqlQueryable<wks_SerialSecurityCode_Log>(sql).ToList(); 
        }

        public List<PVM_Data> GetPvmData(string sql)
        {
            // Same pattern: the given SQL runs on T's store and rows map onto PVM_Data.
            return Db.SqlQueryable<PVM_Data>(sql).ToList();
        }

        public List<YD9860_Data> GetYDData(string sql)
        {
            // Same pattern: the given SQL runs on T's store and rows map onto YD9860_Data.
            return Db.SqlQueryable<YD9860_Data>(sql).ToList();
        }
    }
}
