/*
 * Exception for failed database work, carrying the data layer's message and, optionally, the SQL
 * text. Message is overridden to return the stored text. An empty message, or a null query or
 * execute result, is replaced with a localized default through Lang.KH2, which follows the current
 * request's language.
 */
using Apewer.Source;
using System;

namespace WebMes_L8
{
    /// <summary>
    /// 数据库操作错误。
    /// </summary>
    public sealed class SqlException : Exception
    {

        private string _msg = null;
        private string _sql = null;

        /// <summary>
        /// 获取错误消息。
        /// </summary>
        public override string Message => _msg;

        /// <summary>
        /// SQL 语句。
        /// </summary>
        public string Statement => _sql;

        /// <summary>
        /// 通过错误消息初始化 <see cref="SqlException"/> 类的新实例。
        /// </summary>
        public SqlException(string message, string statement = null)
        {
            // Null or empty input is replaced with the localized default text.
            SetMessage(message);
            _sql = statement;
        }

        /// <summary>
        /// 通过 <see cref="IQuery"/> 实例初始化 <see cref="SqlException"/> 类的新实例。
        /// </summary>
        public SqlException(IQuery query, string statement = null)
        {
            if (query is null)
            {
                _msg = Lang.KH2(20517, "Query 实例无效");
            }
            else
            {
                // The query's own message is used, with the same empty-message replacement as the
                // message constructor.
                SetMessage(query.Message);
            }
            _sql = statement;
        }

        /// <summary>
        /// 通过 <see cref="IExecute"/> 实例初始化 <see cref="SqlException"/> 类的新实例。
        /// </summary>
        public SqlException(IExecute execute, string statement = null)
        {
            if (execute is null)
            {
                _msg = Lang.KH2(20518, "Execute 实例无效");
            }
            else
            {
                SetMessage(execute.Message);
                _sql = statement;
            }
        }

        private void SetMessage(string msg)
        {
            if (string.IsNullOrEmpty(msg) == true)
            {
                _msg = Lang.KH2(20519, "发生了异常，但没有消息");
            }
            else
            {
                _msg = msg;
            }
        }

    }
}
