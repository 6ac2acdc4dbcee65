// Stand-in for System.Data.SqlClient (SQL Server) on SQLite: the connection.
// "Data Source=<host>; Initial Catalog=<db>; ..." opens <db>.db in the folder named by MES_DB_DIR
// (default: data/ beside the program); the host is ignored. The other catalogs are attached under
// their own names, so mes_auth.dbo.t reaches mes_auth.db; the connection's own catalog is "main".
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{

    public sealed class SqlConnection : DbConnection
    {

        /// <summary>Catalogs attached to every connection besides its own.</summary>
        internal static readonly string[] Catalogs = new string[]
        {
            "mes_main", "mes_auth", "mes_level2_iface", "mes_level4_iface", "mes_report", "dravafen", "wh", "eapinformation"
        };

        static readonly HashSet<string> _walFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        string _connectionString = "";
        string _dataSource = "";
        string _catalog = "master";

        /// <summary>The catalog whose file is open as SQLite's main schema (ChangeDatabase keeps it).</summary>
        internal string FileCatalog { get; private set; } = "master";
        SqliteConnection _sqlite;
        SqlTransaction _transaction;
        readonly HashSet<string> _attached = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public SqlConnection() { }

        public SqlConnection(string connectionString) { ConnectionString = connectionString; }

        /// <summary>The folder that holds the catalog files.</summary>
        public static string Folder
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("MES_DB_DIR");
                if (string.IsNullOrWhiteSpace(dir)) dir = Path.Combine(AppContext.BaseDirectory, "data");
                return Path.GetFullPath(dir);
            }
        }

        /// <summary>The file of a catalog.</summary>
        public static string CatalogFile(string catalog) => Path.Combine(Folder, catalog.Trim().ToLowerInvariant() + ".db");

        public override string ConnectionString
        {
            get => _connectionString;
            set
            {
                _connectionString = value ?? "";
                var builder = new DbConnectionStringBuilder();
                builder.ConnectionString = _connectionString;
                _dataSource = Pick(builder, "Data Source", "Server", "Address", "Addr", "Network Address") ?? "";
                var catalog = Pick(builder, "Initial Catalog", "Database");
                _catalog = string.IsNullOrWhiteSpace(catalog) ? "master" : catalog.Trim().ToLowerInvariant();
            }
        }

        static string Pick(DbConnectionStringBuilder builder, params string[] keys)
        {
            foreach (var key in keys)
            {
                if (builder.TryGetValue(key, out object value) && value != null) return value.ToString();
            }
            return null;
        }

        public override string Database => _catalog;

        public override string DataSource => _dataSource;

        public override string ServerVersion => "15.00.2000";

        public override ConnectionState State => _sqlite == null ? ConnectionState.Closed : _sqlite.State;

        public override int ConnectionTimeout => 30;

        /// <summary>The SQLite connection underneath.</summary>
        public SqliteConnection SqliteConnection => _sqlite;

        /// <summary>The session number of the open connection (@@SPID; see SqlSessions).</summary>
        internal int SessionId { get; private set; }

        static readonly System.Collections.Concurrent.ConcurrentDictionary<int, SqlConnection> _threadTransactions = new System.Collections.Concurrent.ConcurrentDictionary<int, SqlConnection>();

        /// <summary>
        /// Another connection on which this thread has a transaction open. SQLite lets one connection write a file
        /// at a time, so a statement that the code sends on a second connection while its own transaction holds the
        /// file (SQL Server would lock only rows) runs on the transaction's connection, inside that transaction
        /// (SqlCommand: every statement where both have the same main catalog, else the writing ones and the reads of a
        /// catalog that the transaction has written to), and commits or rolls back with it. Waiting for the file
        /// instead would wait for this very thread.
        /// </summary>
        internal SqlConnection ThreadTransactionOwner
        {
            get
            {
                if (!_threadTransactions.TryGetValue(Environment.CurrentManagedThreadId, out SqlConnection owner)) return null;
                if (owner == this || owner._sqlite == null || owner.ActiveTransaction == null) return null;
                return owner;
            }
        }

        /// <summary>Forgets this connection as its thread's transaction connection.</summary>
        internal void TransactionEnded()
        {
            foreach (var entry in _threadTransactions)
            {
                if (entry.Value == this) _threadTransactions.TryRemove(entry);
            }
        }

        internal SqlTransaction ActiveTransaction
        {
            get
            {
                if (_transaction != null && _transaction.Completed) _transaction = null;
                return _transaction;
            }
        }

        public override void Open()
        {
            if (_sqlite != null && _sqlite.State == ConnectionState.Open) throw new InvalidOperationException("The connection is already open.");
            var folder = Folder;
            Directory.CreateDirectory(folder);
            FileCatalog = _catalog;
            var file = CatalogFile(_catalog);
            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = file,
                Mode = SqliteOpenMode.ReadWriteCreate,
                Pooling = false,
                DefaultTimeout = 60,
            };
            var sqlite = new SqliteConnection(builder.ToString());
            TSqlFunctions.Register(sqlite);
            sqlite.CreateFunction("tsql_spid", (object[] a) => (object)(long)SessionId, false);
            sqlite.CreateFunction("db_name", (object[] a) => a.Length == 0 || a[0] == null || a[0] is DBNull
                ? _catalog : (object)SqlSessions.DatabaseName(Convert.ToInt64(a[0])) ?? DBNull.Value, false);
            sqlite.Open();
            try
            {
                Pragma(sqlite, "PRAGMA busy_timeout = 10000;");
                Wal(sqlite, "main", file);
                _attached.Clear();
                foreach (var catalog in Catalogs) Attach(sqlite, catalog);
            }
            catch
            {
                sqlite.Dispose();
                throw;
            }
            _sqlite = sqlite;
            SessionId = SqlSessions.Open();
            OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
        }

        static void Pragma(SqliteConnection sqlite, string text)
        {
            using (var command = sqlite.CreateCommand())
            {
                command.CommandText = text;
                command.ExecuteNonQuery();
            }
        }

        static void Wal(SqliteConnection sqlite, string schema, string file)
        {
            lock (_walFiles)
            {
                if (_walFiles.Contains(file)) return;
            }
            Pragma(sqlite, $"PRAGMA \"{schema}\".journal_mode = WAL;");
            lock (_walFiles) _walFiles.Add(file);
        }

        void Attach(SqliteConnection sqlite, string catalog)
        {
            catalog = catalog.ToLowerInvariant();
            if (catalog == FileCatalog || catalog == "main" || catalog == "temp" || _attached.Contains(catalog)) return;
            var file = CatalogFile(catalog);
            using (var command = sqlite.CreateCommand())
            {
                command.CommandText = $"ATTACH DATABASE @file AS \"{catalog}\";";
                command.Parameters.AddWithValue("@file", file);
                command.ExecuteNonQuery();
            }
            _attached.Add(catalog);
            Wal(sqlite, catalog, file);
        }

        /// <summary>Attaches a catalog that the SQL names and that is not attached yet (outside of a transaction only).</summary>
        internal void EnsureCatalog(string catalog)
        {
            if (_sqlite == null || string.IsNullOrEmpty(catalog)) return;
            catalog = catalog.ToLowerInvariant();
            if (catalog == FileCatalog || _attached.Contains(catalog) || catalog == "main" || catalog == "temp") return;
            if (ActiveTransaction != null) return;
            Attach(_sqlite, catalog);
        }

        bool _systemViews;

        /// <summary>
        /// SQL Server's sysobjects and syscolumns as temporary views over this connection's own catalog
        /// (xtype and length as SQL Server gives them for the declared column types).
        /// </summary>
        internal void EnsureSystemViews()
        {
            if (_systemViews || _sqlite == null) return;
            using (var command = _sqlite.CreateCommand())
            {
                command.CommandText =
                    "create temp view if not exists sysobjects as " +
                    "select m.rowid as id, m.name as name, (case m.type when 'view' then 'V' else 'U' end) collate nocase as type, " +
                    "(case m.type when 'view' then 'V' else 'U' end) collate nocase as xtype " +
                    "from main.sqlite_master m where m.type in ('table', 'view') and m.name not like 'sqlite%';" +
                    "create temp view if not exists syscolumns as " +
                    "select m.rowid as id, p.name as name, p.cid + 1 as colid, tsql_xtype(p.type) as xtype, tsql_length(p.type) as length, " +
                    "(case when p.[notnull] then 0 else 1 end) as isnullable " +
                    "from main.sqlite_master m join pragma_table_info(m.name, 'main') p where m.type in ('table', 'view') and m.name not like 'sqlite%';";
                var transaction = ActiveTransaction;
                if (transaction != null) command.Transaction = transaction.SqliteTransaction;
                command.ExecuteNonQuery();
            }
            _systemViews = true;
        }

        public override void Close()
        {
            if (_sqlite == null) return;
            var transaction = ActiveTransaction;
            if (transaction != null)
            {
                try { transaction.Rollback(); } catch { }
            }
            _transaction = null;
            SqlSessions.Close(SessionId);
            _sqlite.Dispose();
            _sqlite = null;
            _attached.Clear();
            _systemViews = false;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
        }

        public override void ChangeDatabase(string databaseName)
        {
            if (string.IsNullOrWhiteSpace(databaseName)) throw new ArgumentException("The database name is empty.", nameof(databaseName));
            // As "USE db" on SQL Server, also inside a transaction: every catalog is attached to this connection, so
            // the open file stays SQLite's main schema and unqualified names find their table in whichever catalog holds it.
            _catalog = databaseName.Trim().ToLowerInvariant();
            EnsureCatalog(_catalog);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (_sqlite == null || _sqlite.State != ConnectionState.Open) throw new InvalidOperationException("BeginTransaction requires an open connection.");
            if (ActiveTransaction != null) throw new InvalidOperationException("SqlConnection does not support parallel transactions.");
            // SQLite knows serializable (and read uncommitted). Writers of this process take turns through the
            // WriteGate, so a deferred transaction locks only the catalog files that it touches.
            var level = isolationLevel == IsolationLevel.ReadUncommitted ? IsolationLevel.ReadUncommitted : IsolationLevel.Serializable;
            var gate = WriteGate.Enter();
            try
            {
                _transaction = new SqlTransaction(this, _sqlite.BeginTransaction(level, true), isolationLevel, gate);
                _threadTransactions[Environment.CurrentManagedThreadId] = this;
            }
            catch
            {
                gate?.Dispose();
                throw;
            }
            return _transaction;
        }

        public new SqlTransaction BeginTransaction() => (SqlTransaction)BeginDbTransaction(IsolationLevel.Unspecified);

        public new SqlTransaction BeginTransaction(IsolationLevel iso) => (SqlTransaction)BeginDbTransaction(iso);

        public new SqlCommand CreateCommand() => new SqlCommand(null, this);

        protected override DbCommand CreateDbCommand() => CreateCommand();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }

    }

    /// <summary>
    /// One writer of this process at a time (a transaction from begin to end, or one writing statement outside of a
    /// transaction), so that connections with different main catalogs never wait on each other's file locks.
    /// A thread that holds the gate through a transaction passes it again (its other connections go straight to
    /// SQLite); a writer that waits too long goes on and lets SQLite's busy timeout decide.
    /// </summary>
    internal static class WriteGate
    {

        static readonly SemaphoreSlim _gate = new SemaphoreSlim(1, 1);
        static readonly System.Collections.Concurrent.ConcurrentDictionary<int, int> _holders = new System.Collections.Concurrent.ConcurrentDictionary<int, int>();
        static readonly TimeSpan _wait = TimeSpan.FromSeconds(60);

        sealed class Pass : IDisposable
        {
            readonly int _thread;
            readonly bool _entered;
            int _done;
            public Pass(int thread, bool entered) { _thread = thread; _entered = entered; }
            public void Dispose()
            {
                if (Interlocked.Exchange(ref _done, 1) != 0) return;
                _holders.AddOrUpdate(_thread, 0, (k, v) => Math.Max(0, v - 1));
                if (_entered) _gate.Release();
            }
        }

        /// <summary>Enters the gate; returns null where this thread holds it already.</summary>
        public static IDisposable Enter()
        {
            var thread = Environment.CurrentManagedThreadId;
            if (_holders.TryGetValue(thread, out int count) && count > 0) return null;
            var entered = _gate.Wait(_wait);
            _holders.AddOrUpdate(thread, 1, (k, v) => v + 1);
            return new Pass(thread, entered);
        }

    }

}
