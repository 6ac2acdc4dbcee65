/*
 * Runs work inside a unit-of-work transaction. Each InTran overload validates its arguments,
 * begins a transaction, runs the delegate, then commits or rolls back; the Action form wraps its
 * delegate and reuses the generic form. Begin, Commit and Rollback turn exceptions from the unit
 * of work into return values, so the overloads decide what to throw. The random hash only labels
 * error messages.
 */
using System;
using Apewer;
using Microsoft.AspNetCore.Http;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8
{
    /// <summary>
    /// 扩展功能。
    /// </summary>
    public static partial class Extensions
    {

        private const string InTranSender = "InTran";

        /// <summary>
        /// 使用事务。
        /// </summary>
        /// <param name="unitOfWork">事务管理器对象。</param>
        /// <param name="action">需要执行的工作。</param>
        public static void InTran(this IUnitOfWork unitOfWork, Action action)
        {
            if (unitOfWork == null)
            {
                throw new ArgumentNullException(nameof(unitOfWork));
            }

            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            // The lambda returns object, so this resolves to the generic overload rather than the
            // Func<bool> one, and a completed action commits.
            InTran(unitOfWork, () =>
            {
                action();
                return (object)null;
            });
        }

        /// <summary>
        /// 使用事务。
        /// </summary>
        /// <param name="unitOfWork">事务管理器对象。</param>
        /// <param name="func">需要执行的工作。</param>
        public static bool InTran(this IUnitOfWork unitOfWork, Func<bool> func)
        {
            if (unitOfWork == null)
            {
                throw new ArgumentNullException(nameof(unitOfWork));
            }

            if (func == null)
            {
                throw new ArgumentNullException(nameof(func));
            }

            // This random number only labels the commit failure message; Begin, Commit and
            // Rollback do not use it.
            int hash = Guid.NewGuid().GetHashCode();
            Exception begin = Begin(unitOfWork, hash);
            if (begin is object)
            {
                throw begin;
            }

            bool succeed = false;
            try
            {
                succeed = func();
            }
            catch (Exception ex)
            {
                // Rollback errors are returned and discarded, so the delegate's own exception is
                // what propagates.
                Rollback(unitOfWork, hash);
                throw ex;
            }

            // A false result means undo: the transaction is rolled back and false is returned
            // without an exception.
            if (succeed == false)
            {
                Rollback(unitOfWork, hash);
                return false;
            }
            else
            {
                Exception commitException = Commit(unitOfWork, hash);
                if (commitException is object)
                {
                    // A commit failure is reported as a new exception carrying the hash and the
                    // commit error's message.
                    throw new Exception($"事务 {hash} 提交失败：" + global::Extensions.Message(commitException));
                }
            }
            return true;
        }

        /// <summary>
        /// 使用事务。
        /// </summary>
        /// <param name="unitOfWork">事务管理器对象。</param>
        /// <param name="func">需要执行的工作。。</param>
        public static TResult InTran<TResult>(this IUnitOfWork unitOfWork, Func<TResult> func)
        {
            if (unitOfWork == null)
            {
                throw new ArgumentNullException(nameof(unitOfWork));
            }

            if (func == null)
            {
                throw new ArgumentNullException(nameof(func));
            }

            int hash = Guid.NewGuid().GetHashCode();
            Exception begin = Begin(unitOfWork, hash);
            if (begin is object)
            {
                throw begin;
            }

            try
            {
                TResult result = func();

                // Commit sits inside the try, so a commit failure is caught below and triggers a
                // rollback before being rethrown.
                Exception commitException = Commit(unitOfWork, hash);
                if (commitException is object)
                {
                    throw new Exception($"事务 {hash} 提交失败：{(global::Extensions.Message(commitException))}");
                }

                return result;
            }
            catch (Exception ex)
            {
                Rollback(unitOfWork, hash);
                throw ex;
            }
        }

        /// <summary>
        /// These three helpers return the caught exception, or null on success, instead of
        /// throwing.
        /// </summary>
        private static Exception Begin(IUnitOfWork unitOfWork, int hash)
        {
            try
            {
                unitOfWork.BeginTran();
            }
            catch (Exception exBegin)
            {
                return exBegin;
            }
            return null;
        }

        private static Exception Commit(IUnitOfWork unitOfWork, int hash)
        {
            try
            {
                unitOfWork.CommitTran();
            }
            catch (Exception exCommit)
            {
                return exCommit;
            }

            return null;
        }

        private static Exception Rollback(IUnitOfWork unitOfWork, int hash)
        {
            try
            {
                unitOfWork.RollBackTran();
            }
            catch (Exception exRollback)
            {
                return exRollback;
            }

            return null;
        }

        private const bool InTranUseLog = false;

    }
}
