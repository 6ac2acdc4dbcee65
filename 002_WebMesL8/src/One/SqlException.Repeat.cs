/*
 * Exception carrying a database error message and, optionally, the SQL statement involved. Each
 * constructor routes its message through SetMessage, which substitutes fixed fallback text for a
 * null or empty message. A null query or execute result gets its own fixed text instead. The
 * statement is stored unchanged, even when null.
 */
using System;
using Apewer.Source;

namespace One
{
    public sealed class SqlException : Exception
    {
        private string _msg;
        private string _sql;

        /// <summary>
        /// Overrides the base message, so Message returns only what a constructor stored here.
        /// </summary>
        public override string Message => this._msg;

        public string Statement => this._sql;

        public SqlException(string message, string statement = null)
        {
            this.SetMessage(message);
            this._sql = statement;
        }

        public SqlException(IQuery query, string statement = null)
        {
            // A null query yields fixed text instead of a NullReferenceException, and the
            // statement is still kept.
            if (query is null)
            {
                this._msg = "Query 实例无效。";
                this._sql = statement;
                return;
            }
            this.SetMessage(query.Message);
            this._sql = statement;
        }

        public SqlException(IExecute execute, string statement = null)
        {
            if (execute is null)
            {
                this._msg = "Execute 实例无效。";
                this._sql = statement;
                return;
            }
            this.SetMessage(execute.Message);
            this._sql = statement;
        }

        private void SetMessage(string msg)
        {
            if (String.IsNullOrEmpty(msg))
            {
                this._msg = "发生了异常，但没有消息。";
                return;
            }
            this._msg = msg;
        }
    }
}
