// Stand-in for System.Data.SqlClient (SQL Server) on SQLite: SQL Server's sessions and requests, as this process has them.
// Each open SqlConnection is a session (numbered from 51; @@SPID), and each command that runs is its session's request
// until it ends (a reader: until it closes). sys.dm_exec_requests and sys.dm_exec_sql_text are served from here as
// temporary tables, filled just before a statement that names them; db_name(id) names a catalog by its number; KILL n
// interrupts the request that runs on session n (sqlite3_interrupt on its SQLite connection).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{

    internal static class SqlSessions
    {

        /// <summary>A command that runs: its session, handle (sql_handle), start, kind, catalog and text.</summary>
        internal sealed class Request : IDisposable
        {
            public int Session;
            public long Handle;
            public DateTime Start;
            public string Command;
            public string Database;
            public string Text;
            /// <summary>The SQLite connection that runs it.</summary>
            public SqliteConnection Sqlite;

            public void Dispose() => _requests.TryRemove(new KeyValuePair<int, Request>(Session, this));
        }

        static readonly ConcurrentDictionary<int, bool> _sessions = new ConcurrentDictionary<int, bool>();
        static readonly ConcurrentDictionary<int, Request> _requests = new ConcurrentDictionary<int, Request>();
        static readonly object _lock = new object();
        static int _lastSession = 50;
        static long _lastHandle;

        /// <summary>The catalogs by number (database_id): SQL Server's system catalogs first.</summary>
        static readonly List<string> _databases = new List<string>(new[] { "master", "tempdb", "model", "msdb" }.Concat(SqlConnection.Catalogs));

        /// <summary>A new session for a connection that opens.</summary>
        public static int Open()
        {
            var session = Interlocked.Increment(ref _lastSession);
            _sessions[session] = true;
            return session;
        }

        /// <summary>Ends a session (before its SQLite connection closes, so that KILL never reaches a closed one).</summary>
        public static void Close(int session)
        {
            lock (_lock)
            {
                _sessions.TryRemove(session, out _);
                _requests.TryRemove(session, out _);
            }
        }

        /// <summary>Registers a command of a session as running; null where the session runs one already (a procedure's body).</summary>
        public static Request Begin(SqlConnection connection, SqliteConnection sqlite, string text)
        {
            var word = new string((text ?? "").TrimStart().TakeWhile(char.IsLetter).ToArray()).ToUpperInvariant();
            var request = new Request
            {
                Session = connection.SessionId,
                Handle = Interlocked.Increment(ref _lastHandle),
                Start = DateTime.Now,
                Command = word == "EXEC" ? "EXECUTE" : word == "WITH" ? "SELECT" : word,
                Database = connection.Database,
                Text = text,
                Sqlite = sqlite,
            };
            return _requests.TryAdd(request.Session, request) ? request : null;
        }

        /// <summary>Both of two (each may be null) in one.</summary>
        public static IDisposable Both(IDisposable a, IDisposable b) => a == null ? b : b == null ? a : new Pair(a, b);

        sealed class Pair : IDisposable
        {
            readonly IDisposable _a, _b;
            public Pair(IDisposable a, IDisposable b) { _a = a; _b = b; }
            public void Dispose()
            {
                try { _a.Dispose(); }
                finally { _b.Dispose(); }
            }
        }

        /// <summary>KILL session: interrupts the command that runs on it.</summary>
        public static void Kill(SqlConnection by, long session)
        {
            if (session == by.SessionId) throw new SqliteException("Cannot use KILL to kill your own process.", 1);
            lock (_lock)
            {
                if (session > int.MaxValue || session < 1 || !_sessions.ContainsKey((int)session))
                    throw new SqliteException("Process ID " + session + " is not an active process ID.", 1);
                if (_requests.TryGetValue((int)session, out Request request) && request.Sqlite.State == ConnectionState.Open)
                    SQLitePCL.raw.sqlite3_interrupt(request.Sqlite.Handle);
            }
        }

        /// <summary>The number of a catalog (database_id).</summary>
        public static int DatabaseId(string name)
        {
            lock (_databases)
            {
                var index = _databases.FindIndex(x => x.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                {
                    _databases.Add(name.ToLowerInvariant());
                    index = _databases.Count - 1;
                }
                return index + 1;
            }
        }

        /// <summary>The catalog of a number (db_name(id)); null where there is none.</summary>
        public static string DatabaseName(long id)
        {
            lock (_databases) return id >= 1 && id <= _databases.Count ? _databases[(int)id - 1] : null;
        }

        /// <summary>
        /// Fills the temporary tables dm_exec_requests and dm_exec_sql_text of a connection with the requests that run now.
        /// A statement of this stand-in works on one thread from its start to its end: its CPU time is its elapsed time.
        /// </summary>
        public static void Fill(SqliteConnection sqlite, SqliteTransaction transaction)
        {
            using (var command = sqlite.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText =
                    "create temp table if not exists dm_exec_requests (session_id int, request_id int, start_time datetime, status nvarchar(30), " +
                    "command nvarchar(32), sql_handle bigint, database_id int, blocking_session_id int, wait_type nvarchar(60), wait_time int, " +
                    "cpu_time int, total_elapsed_time int);" +
                    "create temp table if not exists dm_exec_sql_text (sql_handle bigint, dbid int, objectid int, number int, encrypted bit, text nvarchar);" +
                    "delete from temp.dm_exec_requests; delete from temp.dm_exec_sql_text;";
                command.ExecuteNonQuery();
                command.CommandText =
                    "insert into temp.dm_exec_requests values (@session, 0, @start, 'running', @command, @handle, @database, 0, null, 0, @elapsed, @elapsed);" +
                    "insert into temp.dm_exec_sql_text values (@handle, @database, null, null, 0, @text);";
                var now = DateTime.Now;
                foreach (var request in _requests.Values.ToArray())
                {
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@session", request.Session);
                    command.Parameters.AddWithValue("@start", TSqlFunctions.FormatDate(request.Start));
                    command.Parameters.AddWithValue("@command", request.Command);
                    command.Parameters.AddWithValue("@handle", request.Handle);
                    command.Parameters.AddWithValue("@database", DatabaseId(request.Database));
                    command.Parameters.AddWithValue("@elapsed", (long)(now - request.Start).TotalMilliseconds);
                    command.Parameters.AddWithValue("@text", request.Text ?? "");
                    command.ExecuteNonQuery();
                }
            }
        }

    }

}
