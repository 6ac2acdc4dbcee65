/*
 * Defines the data-access contract the repositories here share. The non-generic IRepository
 * exposes a unit of work plus raw SQL: values built with Parameter are passed to the Query or
 * Execute overloads, typed Query overloads map rows onto record classes, and Get, Add, List and
 * SetFlag work on Apewer records with a long flag. The generic IRepository<T> layers
 * expression-based reads, inserts, updates and deletes for one entity type on top, and also
 * carries methods bound to several specific log and data tables regardless of T.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using Apewer.Source;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Entity.L8;


namespace WebMes_L8.Infrastructure.Interfaces
{
    public interface IRepository
    {
        IUnitOfWork UnitOfWork { get; }

        /// <summary>
        /// Builds a named parameter for the overloads of Query and Execute that take a parameter
        /// list, so values travel beside the SQL text instead of inside it.
        /// </summary>
        IDataParameter Parameter(string name, object value);
        IQuery Query(string sql);
        IQuery Query(string sql, IEnumerable<IDataParameter> parameters);
        TRecord[] Query<TRecord>(string sql) where TRecord : class, new();
        TRecord[] Query<TRecord>(string sql, IEnumerable<IDataParameter> parameters) where TRecord : class, new();
        TRecord[] Query<TRecord>(string sql, bool throwEx) where TRecord : class, new();
        IExecute Execute(string sql);
        IExecute Execute(string sql, IEnumerable<IDataParameter> parameters);
        IExecute Execute(string sql, bool throwEx);
        /// <summary>
        /// Insert, Update, Add and SetFlag return a string rather than a count or a bool; what that
        /// string holds is left to the implementation.
        /// </summary>
        string Insert<TRecord>(TRecord record);
        string Insert<TRecord>(TRecord record, bool throwEx);
        string MultiInsertToMesMain<T>(T[] records) where T : class, new();
        string Update<TRecord>(TRecord record) where TRecord : Apewer.Source.IRecord;
        string Update<TRecord>(TRecord record, bool throwEx) where TRecord : Apewer.Source.IRecord;
        /// <summary>
        /// Flag defaults differ: Get uses 0 while Add and List use 1, so leaving the argument out
        /// does not pass the same flag across these calls.
        /// </summary>
        TRecord Get<TRecord>(string key, long flag = 0L) where TRecord : class, Apewer.Source.IRecord, new();
        /// <summary>
        /// record defaults to null because TRecord is constrained to a class, so calling Add with
        /// no arguments hands null to the implementation, with resetKey true.
        /// </summary>
        string Add<TRecord>(TRecord record = default(TRecord), bool resetKey = true, long flag = 1L) where TRecord : class, new();
        TRecord[] List<TRecord>(long flag = 1L) where TRecord : class, Apewer.Source.IRecord, new();
        string SetFlag<TRecord>(string key, long flag) where TRecord : class, Apewer.Source.IRecord, new();
        object[] Dynamic(string sql);
        int ExecuteSql(string sql);
    }

    /// <summary>
    /// 仓储基类
    /// </summary>
    public interface IRepository<T> : IRepository where T : class, new()
    {
        /// <summary>
        /// 查询单条数据
        /// </summary>
        /// <param name="whereExpression">查询条件</param>
        /// <returns>查询到的单条数据</returns>
        T QuerySingle(Expression<Func<T, bool>> whereExpression);

        /// <summary>
        /// Despite sitting on the generic interface, this query is fixed to QrCodeInsert whatever T
        /// is.
        /// </summary>
        QrCodeInsert QueryqrSingle(Expression<Func<QrCodeInsert, bool>> whereExpression);

        /// <summary>
        /// 查询列表数据
        /// </summary>
        /// <param name="whereExpression">查询条件</param>
        /// <returns>查询到的列表数据</returns>
        List<T> QueryList(Expression<Func<T, bool>> whereExpression);

        /// <summary>
        /// 新增单条数据
        /// </summary>
        /// <param name="single">需要新增的数据</param>
        /// <returns>返回新增后的行数（>0代表成功）</returns>
        int AddSingle(T single);

        /// <summary>
        /// Also fixed to QrCodeInsert rather than T, taking a whole list and returning an int.
        /// </summary>
        int AddqrCode(List<QrCodeInsert> model);

        /// <summary>
        /// 新增单条数据
        /// </summary>
        /// <param name="single">需要新增的数据</param>
        /// <returns>布尔值（true=新增成功，false=新增失败）</returns>
        bool AddSingleBool(T single);

        /// <summary>
        /// 新增多条数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        bool AddList(List<T> list);

        bool ListAdd(List<T> list);

        /// <summary>
        /// 按条件删除
        /// </summary>
        /// <param name="whereExpression">删除条件</param>
        /// <returns>布尔值（true=删除成功，false=删除失败）</returns>
        bool Delete(Expression<Func<T, bool>> whereExpression);

        /// <summary>
        /// 条件删除
        /// </summary>
        /// <param name="whereExpression">删除条件</param>
        /// <returns>布尔值（true=删除成功，false=删除失败）</returns>
        bool DeleteExact(Expression<Func<T, bool>> whereExpression);

        /// <summary>
        /// 修改数据
        /// </summary>
        /// <param name="model">实体类数据集</param>
        /// <returns>布尔值（true=修改成功，false=修改失败）</returns>
        bool UpdateSingle(T model);

        /// <summary>
        /// 批量修改数据
        /// </summary>
        /// <param name="list">实体类数据集</param>
        /// <returns>布尔值（true=修改成功，false=修改失败）</returns>
        bool UpdateList(List<T> list);

        /// <summary>
        /// 保存实体数据（主键有值进行修改，无值进行新增）
        /// </summary>
        /// <param name="model">实体数据</param>
        /// <returns>布尔值（true=保存成功，false=保存失败）</returns>
        bool Saveable(T model);

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <returns>返回列表</returns>
        List<object> GetBySQL(string sql);

        int SaveSeparatorLog(separator_request_log model);

        /// <summary>
        /// Maps the rows of raw SQL onto T, whereas GetBySQL above returns them as untyped objects.
        /// </summary>
        List<T> GetDataBySQL(string sql);
        List<T> GetAllList();
        string Table { get; }
        /// <summary>
        /// 是否存在
        /// </summary>
        bool IsAny(Expression<Func<T, bool>> whereExpression);

        /// <summary>
        /// This member and those through Inserpalletdellog each take one fixed entity type, not T,
        /// so every IRepository&lt;T&gt; implementation must handle these tables as well.
        /// </summary>
        int Insertable(List<defects> model);
        int Inserlogtable(delete_Rule_log model);
        List<wks_SerialSecurityCode_Log> GetBySQLwks_SerialSecurityCode_Log(string sql);
        List<PVM_Data> GetPvmData(string sql);
        List<YD9860_Data> GetYDData(string sql);
        /// <summary>
        /// 更换工单日志插入
        /// </summary>
        /// <returns></returns>
        int Inserpallettrans(List<pallet_transwo_log> model);

        /// <summary>
        /// 删除日志
        /// </summary>
        /// <returns></returns>
        int Inserpalletdellog(List<pallets_del_his> model);
    }
}
