/*
 * Unit of work that owns one SqlSugar client over every configured database and tracks the
 * transaction that is currently open. GetSource wraps the client's connection in a new Apewer
 * SqlClient and attaches that transaction, so raw SQL joins it. InTran runs a callback inside a
 * transaction, or inside the one already open; a new transaction is committed on success and
 * rolled back otherwise. BeginTran allows one open transaction at a time, and Commit and RollBack
 * always clear it. CheckHell logs the call stack when InTran calls are nested.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Reflection;

namespace WebMes_L8.Infrastructure.unitOfWork
{
    /// <summary>
    ///  unit of work  实现
    /// </summary>
    public class UnitOfWork : IUnitOfWork, IDisposable
    {
        private SqlSugarClient _sqlSugarClient;
        /// <summary>
        /// Non-null exactly while a transaction begun through BeginTran is open; InTran and
        /// GetSource read it.
        /// </summary>
        private IDbTransaction _transaction;
        public SqlSugarClient SqlSugarClient => _sqlSugarClient;
        public IDbTransaction Transaction => _transaction;

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Disposing with an open transaction rolls it back, so unfinished work is discarded.
            if (_transaction != null)
                RollBackTran();
            _sqlSugarClient.Dispose();
        }

        /// <summary>
        /// SqlSugarClient 类型
        /// </summary>
        private Type ISqlSugarClientType = typeof(ISqlSugarClient);

        public UnitOfWork()
        {
            var keyValuePairs = new Dictionary<string, string>()
            {
                {"mes_main",Config.MesMainConnStr},
                {"mes_auth",Config.MesAuthConnStr},
                {"mes_level2_iface",Config.MesLevel2ConnStr},
                {"mes_level4_iface",Config.MesLevel4ConnStr}
            };
            var connectionConfigList = new List<ConnectionConfig>();
            foreach (var keyValuePair in keyValuePairs)
            {
                // A database with an empty connection string is left out of the client.
                if (keyValuePair.Value.IsEmpty())
                    continue;
                connectionConfigList.Add(new ConnectionConfig
                {
                    ConfigId = keyValuePair.Key,//数据库标记
                    ConnectionString = keyValuePair.Value,//连接字符串
                    DbType = SqlSugar.DbType.SqlServer,//数据库类型
                    IsAutoCloseConnection = true,//自动释放数据库，如果有事务，在事务结束之后自动释放，不需要手动调用conn.close()，如果出现异常也会关闭
                    InitKeyType = InitKeyType.Attribute,//从实体特性中读取主键和自增列信息
                    AopEvents = new AopEvents
                    {
                        OnLogExecuting = SqlLog
                    }
                });
            }
            _sqlSugarClient = new SqlSugarClient(connectionConfigList);
            _sqlSugarClient.Ado.Open();
        }

        private static void SqlLog(string sql, SugarParameter[] parameters)
        {
        }

        public Apewer.Source.SqlClient GetSource()
        {
            var connection = _sqlSugarClient.Ado.Connection;
            // Each call creates a new wrapper over the same connection.
            var source = new Apewer.Source.SqlClient(connection);
            // Attaching the open transaction lets Apewer commands take part in it.
            if (_transaction != null)
                source.SetTransaction(_transaction);
            return source;
        }

        /// <summary>
        /// 开启事务
        /// </summary>
        public void BeginTran()
        {
            // Only one transaction is allowed at a time; use InTran to join one that is already
            // open.
            if (_transaction != null)
                throw new InvalidOperationException("当前数据库连接已存在事务，无法再次启动事务。");
            // Transactions run at ReadUncommitted isolation.
            _sqlSugarClient.Ado.BeginTran(IsolationLevel.ReadUncommitted);
            _transaction = _sqlSugarClient.Ado.Transaction;
        }

        /// <summary>
        /// 回滚事务
        /// </summary>
        public void RollBackTran()
        {
            try
            {
                _sqlSugarClient.Ado.RollbackTran();
                Apewer.RuntimeUtility.Dispose(_transaction);
            }
            finally { _transaction = null; }
        }

        /// <summary>
        /// 提交事务
        /// </summary>
        public void CommitTran()
        {
            try
            {
                _sqlSugarClient.Ado.CommitTran();
                Apewer.RuntimeUtility.Dispose(_transaction);
            }
            catch (Exception ex)
            {
                // A failed commit is rolled back and the error rethrown, and the finally block
                // still clears the transaction.
                _sqlSugarClient.Ado.RollbackTran();
                Apewer.RuntimeUtility.Dispose(_transaction);
                throw ex;
            }
            finally { _transaction = null; }
        }

        private static void CheckHell()
        {
            var trace = new StackTrace(false);
            var frames = trace.GetFrames();
            var methodNames = new List<string>();
            var countInTran = 0;
            foreach (var frame in frames)
            {
                var method = frame.GetMethod();
                methodNames.Add($"{method.DeclaringType?.FullName} -> {method.Name}");
                // The walk stops at the first MVC Core MoveNext frame, so only frames above the
                // controller action are counted.
                if (method.Name == "MoveNext" && method.Module.Name.StartsWith("Microsoft.AspNetCore.Mvc.Core"))
                    break;
                if (method.Name == "InTran")
                    countInTran++;
            }
            // More than one InTran frame means nested calls; the stack of method names is logged
            // as JSON without stopping the call.
            if (countInTran > 1)
            {
                Apewer.Logger.Write(
                    nameof(UnitOfWork),
                    nameof(CheckHell), $"CountInTran = {countInTran}",
                    Apewer.Json.From(methodNames));
            }
        }

        /// <summary>
        /// 事务方式执行
        /// </summary>
        /// <param name="callback"></param>
        public void InTran(Action callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));
            CheckHell();
            // Inside an open transaction the callback simply runs, and the outer owner decides
            // whether to commit.
            if (_transaction is object)
            {
                callback.Invoke();
                return;
            }
            var commit = false;
            BeginTran();
            try
            {
                callback.Invoke();
                // commit is set only after the callback returns, so an exception leads to rollback
                // in the finally block.
                commit = true;
            }
            finally
            {
                if (commit)
                    CommitTran();
                else
                    RollBackTran();
            }
        }

        public bool InTran(Func<bool> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));
            CheckHell();
            // Inside an open transaction the callback's value is returned and nothing is committed
            // here.
            if (_transaction is object)
            {
                return callback.Invoke();
            }
            var result = false;
            BeginTran();
            try
            {
                result = callback.Invoke();
                return result;
            }
            finally
            {
                // Commits only when the callback returns true; a false result or an exception
                // rolls the work back.
                if (result)
                    CommitTran();
                else
                    RollBackTran();
            }
        }

        public TResult InTran<TResult>(Func<TResult> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));
            CheckHell();
            // Inside an open transaction the callback's value is returned and nothing is committed
            // here.
            if (_transaction is object)
            {
                return callback.Invoke();
            }
            var commit = false;
            BeginTran();
            try
            {
                var result = callback.Invoke();
                // Any normal return commits, whatever the value, and an exception leaves commit
                // false so the work is rolled back.
                commit = true;
                return result;
            }
            finally
            {
                if (commit)
                    CommitTran();
                else
                    RollBackTran();
            }
        }
    }
}
