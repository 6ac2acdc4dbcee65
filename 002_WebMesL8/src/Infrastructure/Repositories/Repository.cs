/*
 * Gives repositories two data paths over one unit of work. The first is an Apewer SqlClient
 * fetched from UnitOfWork.GetSource on each call, used for raw SQL, record insert, update and get,
 * bulk insert and flag changes. The second is the SqlSugar client, used by the generic
 * Repository<T> for expression queries and writes. Before running, each path switches to a store
 * name read from the type's SugarTable description or Apewer TableAttribute store, and falls back
 * to mes_main. Overloads without throwEx throw on failure; the throwEx overloads return the
 * failure when it is false.
 */
using Apewer;
using Apewer.Source;
using System;

using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories
{
    /// <summary>
    ///  仓储实现
    /// </summary>
    public class Repository : IRepository
    {
        /// <summary>
        /// Set once by the constructor; every source and the SqlSugar client come from it.
        /// </summary>
        private IUnitOfWork _UnitOfWork;
        /// <summary>
        /// 通用仓储实现
        /// </summary>
        /// <param name="unitOfWork"></param>
        public Repository(IUnitOfWork unitOfWork)
        {
            _UnitOfWork = unitOfWork;
        }

        /// <summary>
        /// Evaluated on each read, so it always reflects the current time.
        /// </summary>
        public static long NowStamp => DateTime.Now.Stamp();

        public IDbClient NewSource()
        {
            // The client is built from the connection string, so it is separate from the sources
            // GetSource hands out.
            return new SqlClient(UnitOfWork.SqlSugarClient.CurrentConnectionConfig.ConnectionString);
        }

        protected static string GetStoreName<TRecord>()
        {
            var source_type = typeof(TRecord);
            // For an array type the element type is inspected, so UseSource with a TRecord[]
            // result picks up TRecord's store.
            if (typeof(Array).IsAssignableFrom(source_type))
                source_type = RuntimeUtility.GetTypeOfArrayItem(source_type);
            var sugar_table_attr = source_type.GetTypeInfo().GetCustomAttributes(typeof(SqlSugar.SugarTable), true).FirstOrDefault() as SqlSugar.SugarTable;
            // A SugarTable description comes first; for example a description "MES_AUTH" gives
            // "mes_auth".
            if (sugar_table_attr != null && sugar_table_attr.TableDescription.NotEmpty())
                return sugar_table_attr.TableDescription.ToLower();
            var table_attr = TableAttribute.Parse(source_type);
            // Next comes the store of an Apewer TableAttribute, lower-cased.
            if ((bool)table_attr && table_attr.Store.NotEmpty())
                return table_attr.Store.Lower();
            // Without either attribute the store is mes_main, so every call switches to a named
            // database and none stays on a previous one.
            return "mes_main";
        }

        private T UseSource<T>(Func<SqlClient, T> func)
        {
            // The store is looked up from the delegate's result type; with the mes_main fallback,
            // calls whose result type has no attribute run on mes_main.
            var storeName = GetStoreName<T>();
            // GetSource wraps the shared connection and attaches any open transaction, so this
            // call joins it.
            var source = UnitOfWork.GetSource();
            if (storeName.NotEmpty())
            {
                // Change answers with an error message, and an empty message means success, so a
                // failed switch throws before any SQL runs.
                var message = source.Change(storeName);
                if (message.NotEmpty())
                    throw new SqlException($"Change database [{storeName}] failed: {message}");
            }
            return func.Invoke(source);
        }

        public IDataParameter Parameter(string name, object value)
        {
            return UseSource(source => source.Parameter(name, value));
        }

        public IQuery Query(string sql)
        {
            // Fails loudly: an unsuccessful query throws with its message.
            var query = UseSource(source => source.Query(sql));
            if (!query.Success)
                throw new Exception(query.Message);
            return query;
        }

        public IQuery Query(string sql, IEnumerable<IDataParameter> parameters)
        {
            // Same as above, with the given parameters bound.
            var query = UseSource(source => source.Query(sql, parameters));
            if (!query.Success)
                throw new Exception(query.Message);
            return query;
        }

        private T[] Query<T>(IQuery query)
        where T : class, new()
        {
            // Both a null result and a failed query throw, so callers never receive an empty array
            // for an error.
            if (query == null)
                throw new Exception("查询结果集无效。");
            if (!query.Success)
                throw new Exception(query.Message);
            return SourceUtility.Fill<T>(query);
        }

        public TRecord[] Query<TRecord>(string sql)
        where TRecord : class, new()
        {
            // Returns TRecord[], so the switch uses TRecord's store through the array-element
            // lookup.
            return UseSource(source => source.Query<TRecord>(sql));
        }

        /// <summary>
        /// With throwEx false a failed query gives an empty array instead of an exception.
        /// </summary>
        public TRecord[] Query<TRecord>(string sql, bool throwEx)
        where TRecord : class, new()
        {
            return UseSource(source =>
            {
                // The query is disposed after filling, whichever branch returns.
                using (var query = source.Query(sql))
                {
                    if (query.Success)
                        return SourceUtility.Fill<TRecord>(query);
                    if (throwEx)
                        throw new Exception(query.Message);
                    // With throwEx false an error and zero rows both give an empty array.
                    return new TRecord[0];
                }
            });
        }

        public TRecord[] Query<TRecord>(string sql, IEnumerable<IDataParameter> parameters)
        where TRecord : class, new()
        {
            // The outer UseSource switches by TRecord[], and the inner helper throws on a null or
            // failed query.
            return UseSource(source => Query<TRecord>(source.Query(sql, parameters)));
        }

        public TRecord[] Query<TRecord>(string sql, IEnumerable<KeyValuePair<string, object>> parameters)
        where TRecord : class, new()
        {
            // Name-value pairs are turned into parameters by SourceUtility.Query before the shared
            // fill.
            return UseSource(source => Query<TRecord>(SourceUtility.Query(source, sql, parameters)));
        }

        public IExecute Execute(string sql)
        {
            // Runs the statement and throws if it fails.
            var execute = UseSource(source => source.Execute(sql));
            if (!execute.Success)
                throw new Exception(execute.Message);
            return execute;
        }

        /// <summary>
        /// With throwEx false a failed statement is returned with its message instead of thrown.
        /// </summary>
        public IExecute Execute(string sql, bool throwEx)
        {
            var execute = UseSource(source => source.Execute(sql));
            if (throwEx && !execute.Success)
                throw new Exception(execute.Message);
            return execute;
        }

        /// <summary>
        /// Runs the statement with the given parameters bound, and throws if it fails.
        /// </summary>
        public IExecute Execute(string sql, IEnumerable<IDataParameter> parameters)
        {
            var execute = UseSource(source => source.Execute(sql, parameters));
            if (!execute.Success)
                throw new Exception(execute.Message);
            return execute;
        }

        public string Insert<TRecord>(TRecord record)
        {
            // The message is captured by the delegate, because UseSource is called only for its
            // database switch and its return value is ignored.
            string message = null;
            UseSource(source => {
                message = source.Insert(record);
                // Any non-empty message from Insert is turned into an exception, so a returned
                // value is always empty.
                if (message.NotEmpty())
                    throw new SqlException(message);
                // The return value only makes UseSource's result type TRecord, so the switch
                // follows the record's store.
                return default(TRecord);
            });
            return message;
        }

        /// <summary>
        /// With throwEx false the error message is returned instead of thrown; empty means success.
        /// </summary>
        public string Insert<TRecord>(TRecord record, bool throwEx)
        {
            string message = null;
            UseSource(source =>
            {
                message = source.Insert(record);
                return default(TRecord);
            });
            // With throwEx false a failure returns its message, and an empty value means success.
            if (throwEx && message.NotEmpty())
                throw new SqlException(message);
            return message;
        }

        public string MultiInsertToMesMain<T>(T[] records) where T : class, new()
        {
            // Null or empty input returns a message instead of throwing.
            if (records == null || records.Length < 1)
                return Lang.KH2(130292L, "没有指定记录");
            if (records.Length < 2)
                return Insert(records[0]);

            var ta = TableAttribute.Parse<T>();
            // TableAttribute converts to bool, and false means no table name could be read from T.
            if (!ta)
                return "无法解析 " + typeof(T).Name + " 的表名。";

            // Bulk copy is tried first; its bool result also keys the store lookup on bool, which
            // has no attributes, so this switch goes to mes_main.
            if (UseSource(source =>
            {
                if (source != null)
                {
                    try
                    {
                        // The records become a DataTable named after the table, which BulkCopy
                        // then loads in one operation.
                        var td = SourceUtility.DataTable(records, ta.Name);
                        source.BulkCopy(td, ta.Name);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(GetType().Name, "尝试批量插入失败。", ex.Message);
                        // The failure is logged and rethrown, so no row-by-row fallback follows a
                        // failed bulk copy.
                        throw;
                    }
                }
                return false;
            }))
                return null;
            // Reached only when the delegate returns false, which here happens when the source is
            // null; records are then inserted one by one.
            foreach (var record in records)
            {
                var message = Insert(record);
                if (message.NotEmpty())
                    return message;
            }
            return null;
        }

        public string Update<TRecord>(TRecord record)
        where TRecord : IRecord
        {
            // A non-empty message is thrown, so the value returned after this is always empty.
            var message = UseSource(source => source.Update(record));
            if (message.NotEmpty())
                throw new Exception(message);
            return message;
        }

        /// <summary>
        /// With throwEx false the error message is returned instead of thrown; empty means success.
        /// </summary>
        public string Update<TRecord>(TRecord record, bool throwEx)
        where TRecord : IRecord
        {
            var message = UseSource(source => source.Update(record));
            // With throwEx false a failure returns its message, and an empty value means success.
            if (throwEx && message.NotEmpty())
                throw new Exception(message);
            return message;
        }

        public TRecord Get<TRecord>(string key, long flag = 0)
        where TRecord : class, IRecord, new()
        {
            // Returns TRecord directly, so the switch follows TRecord's store.
            return UseSource(source => source.Record<TRecord>(key, flag));
        }

        public string[] Column(string sql)
        {
            // The store is keyed on string[], so the lookup uses string and normally ends at
            // mes_main.
            return UseSource(source => source.Column(sql));
        }

        public string Cell(string sql)
        {
            // The store is keyed on string, so the query normally runs on mes_main.
            return UseSource(source => source.Cell(sql));
        }

        public string Add<TRecord>(TRecord record = null, bool resetKey = true, long flag = 1)
        where TRecord : class, new()
        {
            // A null record is replaced by a new TRecord, so Add() with no argument inserts a
            // default row.
            if (record == null)
                record = new TRecord();
            // Key reset and flag apply only to IRecord implementations; other classes are inserted
            // as given.
            var ir = record as IRecord;
            if (ir != null)
            {
                if (resetKey)
                    ir.ResetKey();
                ir.Flag = flag;
            }
            // Uses the throwing Insert, so a failed add raises SqlException.
            return Insert(record);
        }

        public TRecord[] List<TRecord>(long flag = 1)
        where TRecord : class, IRecord, new()
        {
            // Returns TRecord[], so the switch follows TRecord's store through the array lookup.
            return UseSource(source => source.List<TRecord>(flag));
        }

        public string SetFlag<TRecord>(string key, long flag)
        where TRecord : class, IRecord, new()
        {
            // The key passes through SafeKey with a limit of 255, and one left empty returns a
            // message without touching the database.
            var safeKey = key.SafeKey(255);
            if (safeKey.IsEmpty())
                return Lang.KH2(132672L, "未指定有效的记录");
            var type = typeof(TRecord);
            // Table, key and flag field names come from the parsed structure, and each missing
            // part returns a message instead of SQL.
            var structure = TableStructure.Parse(type);
            if (structure == null)
                return Lang.KH2(132673L, "类型【{0}】不是有效的数据模型。", type.Name);
            if (structure.Table.Name.IsEmpty())
                return Lang.KH2(130290L, "类型<【{0}】>不是有效的数据模型", typeof(TRecord).ToString()); ;
            if (structure.Key == null || structure.Key.Field.IsEmpty())
                return Lang.KH2(132675L, "类型【{0}】不是有效的数据模型。", type.Name);
            if (structure.Flag == null || structure.Flag.Field.IsEmpty())
                return Lang.KH2(132675L, "类型【{0}】不是有效的数据模型。", type.Name);
            if (structure.Flag == null || structure.Flag.Field.IsEmpty())
                return Lang.KH2(132675L, "类型【{0}】不是有效的数据模型。", type.Name);
            var table = structure.Table.Name;
            var keyField = structure.Key.Field;
            var flagField = structure.Flag.Field;
            // Every part is pasted into the text with the key quoted; for example key "k1" and
            // flag 2 give "... set flag = 2 where key = 'k1'" when the fields carry those names.
            var sql = $"update {table} set {flagField} = {flag} where {keyField} = '{safeKey}'";
            // The throwing Execute is used, so a failing statement raises instead of returning its
            // message.
            var execute = Execute(sql);
            // A statement that matched no row returns a message, so "not found" is distinguishable
            // from success.
            if (execute.Success && execute.Rows < 1)
                return Lang.KH2(132671L, "未修改任何记录");
            return execute.Message;
        }

        public object[] Dynamic(string sql)
        {
            return UseSource(source =>
            {
                object[] result = null;
                // A failed query throws, and each successful row becomes one ObjectSet copied into
                // the returned object[].
                using (var query = source.Query(sql))
                {
                    if (!query.Success)
                        throw new Exception(query.Message);

                    var vec = query.ObjectSet();
                    var count = vec.Length;
                    result = new object[count];
                    for (int i = 0; i < count; i++)
                        result[i] = vec[i];
                }

                return result;
            });
        }

        public IUnitOfWork UnitOfWork { get => _UnitOfWork; }

        /// <summary>
        /// The raw client is returned without any database switch; Repository&lt;T&gt;.Db adds the
        /// switch.
        /// </summary>
        protected SqlSugar.SqlSugarClient SqlSugarClient => _UnitOfWork.SqlSugarClient;
        public int ExecuteSql(string sql)
        {
            // Runs on the client's current database without switching, with an empty parameter
            // array.
            return SqlSugarClient.Ado.ExecuteCommand(sql, Array.Empty<SqlSugar.SugarParameter>());
        }
    }

    /// <summary>
    /// 实体
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Repository<T> : Repository, IRepository<T> where T : class, new()
    {
        #region 构造
        /// <summary>
        /// 实体
        /// </summary>
        /// <param name="unitOfWork"></param>
        public Repository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
            // The first SugarTable attribute gives Table its initial value.
            foreach (var attr in typeof(T).GetCustomAttributes(false))
            {
                if (!(attr is SqlSugar.SugarTable sa)) continue;
                Table = sa.TableName;//获取表名

                break;
            }

            // When an Apewer TableAttribute is present its Name replaces the SugarTable name.
            var ta = TableAttribute.Parse<T>();
            if (ta != null)
                Table = ta.Name;
        }
        #endregion

        #region 属性
        public SqlSugar.ISqlSugarClient Db
        {
            get
            {
                // GetStoreName always yields a name, mes_main at worst, so each Db access switches
                // the shared client.
                var storeName = GetStoreName<T>();
                if (storeName.NotEmpty())
                    SqlSugarClient.ChangeDatabase(storeName);
                return SqlSugarClient;   //用来处理事务多表查询和复杂的操作
            }
        }

        /// <summary>
        /// 表名
        /// </summary>
        public string Table { get; private set; }
        #endregion

        #region 查询
        /// <summary>
        /// 根据 规则 查询单个
        /// </summary>
        /// <returns></returns>     
        public T QuerySingle(Expression<Func<T, bool>> whereExpression)
        {
            // A null expression skips the filter, so the first row of the table is returned.
            return Db.Queryable<T>().WhereIF(whereExpression != null, whereExpression).First();
        }

        public QrCodeInsert QueryqrSingle(Expression<Func<QrCodeInsert, bool>> whereExpression)
        {
            // The query runs on T's store, because Db switches by T and not by QrCodeInsert.
            return Db.Queryable<QrCodeInsert>().WhereIF(whereExpression != null, whereExpression).First();
        }

        /// <summary>
        /// 根据 规则 查询列表
        /// </summary>
        /// <returns></returns>     
        public List<T> QueryList(Expression<Func<T, bool>> whereExpression)
        {
            // A null expression skips the filter and returns all rows.
            return Db.Queryable<T>().WhereIF(whereExpression != null, whereExpression).ToList();
        }

        public int SaveSeparatorLog(separator_request_log model)
        {
            // Runs on T's store, because Db switches by T and not by the log type.
            return Db.Insertable(model).ExecuteCommand();
        }
        #endregion

        #region 新增
        public int AddSingle(T single)
        {
            // Returns the generated identity value of the new row rather than a row count.
            return Db.Insertable(single).ExecuteReturnIdentity();
        }

        public bool AddSingleBool(T single)
        {
            return Db.Insertable(single).ExecuteCommand() > 0;
        }


        public int AddqrCode(List<QrCodeInsert> model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        public int Insertable(List<defects> model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        public int Inserlogtable(delete_Rule_log model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }
        public int Inserpallettrans(List<pallet_transwo_log> model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }
        public int Inserpalletdellog(List<pallets_del_his> model)
        {
            return Db.Insertable(model).ExecuteCommand();
        }

        public bool AddList(List<T> list)
        {
            // True when any row was inserted, even if fewer than list.Count.
            return Db.Insertable(list).ExecuteCommand() > 0;
        }

        public bool ListAdd(List<T> list)
        {
            // True only when every item was inserted; an empty list gives 0 == 0, which is true.
            return Db.Insertable(list).ExecuteCommand() == list.Count;
        }
        #endregion

        #region 删除
        public bool Delete(Expression<Func<T, bool>> whereExpression)
        {
            // True whenever the command completes, even when nothing matched, because zero passes
            // >= 0.
            return Db.Deleteable(whereExpression).ExecuteCommand() >= 0;
        }

        public bool DeleteExact(Expression<Func<T, bool>> whereExpression)
        {
            // True only when at least one row was deleted.
            return Db.Deleteable(whereExpression).ExecuteCommand() > 0;
        }
        #endregion

        #region 修改
        public bool UpdateSingle(T model)
        {
            // True when at least one row was updated.
            return Db.Updateable(model).ExecuteCommand() > 0;
        }

        public bool UpdateList(List<T> list)
        {
            return Db.Updateable(list).ExecuteCommand() > 0;
        }

        public bool Saveable(T model)
        {
            // Saveable inserts or updates the model; true when at least one row was affected.
            return Db.Saveable(model).ExecuteCommand() > 0;
        }
        #endregion

        #region 查询SQL

        public List<object> GetBySQL(string sql)
        {
            return Db.SqlQueryable<object>(sql).ToList();
        }

        public List<T> GetDataBySQL(string sql)
        {
            return Db.SqlQueryable<T>(sql).ToList();
        }
        #endregion

        /// <summary>
        /// 获取所有数据
        /// </summary>
        /// <returns></returns>
        public List<T> GetAllList()
        {
            return Db.Queryable<T>().ToList();
        }

        /// <summary>
        /// 根据 规则 判断是否存在
        /// </summary>
        /// <returns></returns>     
        public bool IsAny(Expression<Func<T, bool>> whereExpression)
        {
            // Unlike QuerySingle there is no null check, so the expression is always applied.
            return Db.Queryable<T>().Where(whereExpression).Any();
        }
        #region Mes共用
        public List<wks_SerialSecurityCode_Log> GetBySQLwks_SerialSecurityCode_Log(string sql)
        {
            // Runs the given SQL on T's store and maps the rows onto the log type.
            return Db.SqlQueryable<wks_SerialSecurityCode_Log>(sql).ToList();
        }

        public List<PVM_Data> GetPvmData(string sql)
        {
            return Db.SqlQueryable<PVM_Data>(sql).ToList();
        }

        public List<YD9860_Data> GetYDData(string sql)
        {
            return Db.SqlQueryable<YD9860_Data>(sql).ToList();
        }

        #endregion
    }
}
