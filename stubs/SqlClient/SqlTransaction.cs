// Stand-in for System.Data.SqlClient (SQL Server) on SQLite: a transaction, handing on to SqliteTransaction.
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{

    /// <summary>
    /// Unlike the SqlTransaction of System.Data.SqlClient, this one has no Save(name) or
    /// Rollback(name), so savepoints cannot be set or rolled back to through it.
    /// </summary>
    public sealed class SqlTransaction : DbTransaction
    {

        readonly SqlConnection _connection;
        readonly IsolationLevel _level;
        SqliteTransaction _sqlite;
        IDisposable _gate;

        internal SqlTransaction(SqlConnection connection, SqliteTransaction sqlite, IsolationLevel level, IDisposable gate)
        {
            _connection = connection;
            _sqlite = sqlite;
            _gate = gate;
            _level = level == IsolationLevel.Unspecified ? IsolationLevel.ReadCommitted : level;
        }

        internal SqliteTransaction SqliteTransaction => _sqlite;

        /// <summary>The catalogs that the transaction has written to (SqlCommand).</summary>
        internal readonly System.Collections.Generic.HashSet<string> Written = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);

        internal bool Completed => _sqlite == null;

        public new SqlConnection Connection => _sqlite == null ? null : _connection;

        protected override DbConnection DbConnection => Connection;

        public override IsolationLevel IsolationLevel => _level;

        public override void Commit()
        {
            if (_sqlite == null) throw new InvalidOperationException("This SqlTransaction has completed; it is no longer usable.");
            try
            {
                _sqlite.Commit();
            }
            finally
            {
                _sqlite.Dispose();
                _sqlite = null;
                Release();
            }
        }

        public override void Rollback()
        {
            if (_sqlite == null) throw new InvalidOperationException("This SqlTransaction has completed; it is no longer usable.");
            try
            {
                _sqlite.Rollback();
            }
            finally
            {
                _sqlite.Dispose();
                _sqlite = null;
                Release();
            }
        }

        void Release()
        {
            _connection.TransactionEnded();
            _gate?.Dispose();
            _gate = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _sqlite != null)
            {
                // An open transaction is rolled back when it is disposed.
                try { _sqlite.Dispose(); } catch { }
                _sqlite = null;
                Release();
            }
            base.Dispose(disposing);
        }

    }

}
