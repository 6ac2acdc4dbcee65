/*
 * Builds an exception that carries an optional SQL statement and a message taken from a plain
 * string or from the Message of an IQuery or IExecute result. A null result or an empty message is
 * replaced with localized fallback text from Lang.KH2.
 */
using Apewer.Source;

namespace WebMes_L8
{

    public sealed class SqlException : System.Exception
    {

        private string _msg;
        private string _sql;

        /// <summary>
        /// Overridden so that Message reads _msg and ignores the base constructor's message, which
        /// is never set here.
        /// </summary>
        public override string Message { get => _msg; }

        public string Statement { get => _sql; }

        /// <summary>
        /// 新建 SQL 指令异常。
        /// </summary>
        /// <param name="message">异常消息。</param>
        public SqlException(string message, string statement = null)
        {
            SetMessage(message);
            _sql = statement;
        }

        /// <summary>
        /// 新建 SQL 指令异常。
        /// </summary>
        public SqlException(IQuery query, string statement = null)
        {
            // A null query has no message to copy, so a fixed warning entry is used and SetMessage
            // is skipped.
            if (query == null)
            {
                _msg = Lang.KH2(20517, "Query 实例无效");
                _sql = statement;
                return;
            }
            SetMessage(query.Message);
            _sql = statement;
        }

        /// <summary>
        /// 新建 SQL 指令异常。
        /// </summary>
        public SqlException(IExecute execute, string statement = null)
        {
            if (execute == null)
            {
                _msg = Lang.KH2(20518, "Execute 实例无效");
                _sql = statement;
                return;
            }
            SetMessage(execute.Message);
            _sql = statement;
        }

        private void SetMessage(string msg)
        {
            // Null or empty text is replaced with a localized notice, so callers get a message
            // instead of an empty one.
            if (string.IsNullOrEmpty(msg))
            {
                _msg = Lang.KH2(20519, "发生了异常，但没有消息");
                return;
            }
            _msg = msg;
        }

    }
}
