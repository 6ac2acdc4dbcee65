/*
 * Bundles a SqlSugarClient, an IDbTransaction and a SQL source for one session, with explicit
 * begin, commit and rollback, plus InTran overloads that run a callback inside a transaction.
 */
using SqlSugar;
using System;
using System.Data;

namespace WebMes_L8.Infrastructure.unitOfWork
{
    public interface IUnitOfWork
    {
        SqlSugarClient SqlSugarClient { get; }

        IDbTransaction Transaction { get; }

        Apewer.Source.SqlClient GetSource();

        void BeginTran();

        void CommitTran();

        void RollBackTran();

        /// <summary>
        /// 在事务内执行操作
        /// </summary>
        void InTran(Action callback);

        bool InTran(Func<bool> callback);

        TResult InTran<TResult>(Func<TResult> callback);
    }
}
