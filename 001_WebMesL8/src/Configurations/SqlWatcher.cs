/*
 * Watches SQL Server requests through sys.dm_exec_requests. QueryExecutingStatement reads the
 * running requests of other sessions into ExecutingStatement objects, and KillSession ends a
 * session by its id. Run polls in the background and logs statements that run too long. Each poll
 * opens a fresh connection from Config.MesMain. Between polls, Run keeps only the set of keys it
 * has already logged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Apewer;
using Apewer.Source;

namespace WebMes_L8.Configurations
{
    /// <summary>
    /// SQL 监控：查询数据库中执行中的语句，记录执行过久的语句，结束指定会话。
    /// </summary>
    public static class SqlWatcher
    {
        /// <summary>
        /// 执行中的语句。
        /// </summary>
        public class ExecutingStatement
        {
            public long SessionId { get; set; }
            public string Status { get; set; }
            public string Command { get; set; }
            public DateTime StartTime { get; set; }
            /// <summary>已执行的毫秒数。</summary>
            public long Elapsed { get; set; }
            /// <summary>CPU 毫秒数。</summary>
            public long Cpu { get; set; }
            public string WaitType { get; set; }
            public long BlockingSessionId { get; set; }
            public string Database { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// 查询执行中的语句（不含当前会话），按已执行时间倒序。
        /// </summary>
        public static ExecutingStatement[] QueryExecutingStatement(SqlClient db)
        {
            // @@SPID excludes the session running this query. The cross apply drops any request
            // whose sql_handle yields no text row.
            var sql = @"select r.session_id, r.status, r.command, r.start_time, r.total_elapsed_time, r.cpu_time, r.wait_type,
                r.blocking_session_id, db_name(r.database_id) database_name, t.text
                from sys.dm_exec_requests r cross apply sys.dm_exec_sql_text(r.sql_handle) t
                where r.session_id <> @@SPID order by r.total_elapsed_time desc";
            using (var query = db.Query(sql))
            {
                // A failed query becomes an exception. Run treats that exception as its signal to
                // stop.
                if (!query.Success) throw new Exception(query.Message);
                var list = new List<ExecutingStatement>();
                for (var i = 0; i < query.Rows; i++)
                {
                    // Numeric columns go through Text and then Int64, while start_time is read
                    // with Value and converted to DateTime.
                    list.Add(new ExecutingStatement
                    {
                        SessionId = query.Text(i, "session_id").Int64(),
                        Status = query.Text(i, "status"),
                        Command = query.Text(i, "command"),
                        StartTime = Convert.ToDateTime(query.Value(i, "start_time")),
                        Elapsed = query.Text(i, "total_elapsed_time").Int64(),
                        Cpu = query.Text(i, "cpu_time").Int64(),
                        WaitType = query.Text(i, "wait_type"),
                        BlockingSessionId = query.Text(i, "blocking_session_id").Int64(),
                        Database = query.Text(i, "database_name"),
                        Text = query.Text(i, "text"),
                    });
                }
                return list.ToArray();
            }
        }

        /// <summary>
        /// 结束会话 sid 的执行。
        /// </summary>
        public static void KillSession(SqlClient db, long sid)
        {
            // The id is bound as a parameter and turned into text inside SQL, because kill takes a
            // literal id; the command is then run with exec.
            var sql = "declare @kill nvarchar(50) = 'kill ' + cast(@sid as nvarchar(20)); exec(@kill)";
            var result = db.Execute(sql, new IDataParameter[] { new SqlParameter("@sid", sid) });
            if (!result.Success) throw new Exception(result.Message);
            Logger.Write(nameof(SqlWatcher), nameof(KillSession), $"SessionId = {sid}");
        }

        /// <summary>
        /// 在后台每隔 seconds 秒查询一次执行中的语句，执行超过 seconds 秒的语句各记录一次。
        /// 数据库不提供执行中的语句时，记录原因后停止。
        /// </summary>
        public static void Run(int seconds = 2)
        {
            // Values below 1 become 1, so the poll interval and the threshold are both at least
            // one second.
            if (seconds < 1) seconds = 1;
            RuntimeUtility.InBackground(() =>
            {
                // Keys logged on the previous poll. The set is replaced every round, so a
                // statement is logged once for as long as it stays over the limit.
                var logged = new HashSet<string>();
                while (true)
                {
                    ExecutingStatement[] statements;
                    try
                    {
                        using (var db = Config.MesMain())
                        {
                            statements = QueryExecutingStatement(db);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(nameof(SqlWatcher), "无法查询执行中的语句，SQL 监控已停止。", ex.Message);
                        // Any failure, including a failed connection, ends the background loop.
                        // Nothing here starts it again.
                        return;
                    }

                    var current = new HashSet<string>();
                    foreach (var statement in statements)
                    {
                        // With seconds = 2 the threshold is 2000 ms. A statement at 1500 ms is
                        // skipped now and may be picked up on a later poll.
                        if (statement.Elapsed < seconds * 1000L) continue;
                        // The session id plus the start time marks one execution, so a later
                        // statement on the same session gets a new key and is logged again.
                        var key = statement.SessionId.ToString() + "@" + statement.StartTime.Ticks.ToString();
                        current.Add(key);
                        if (logged.Contains(key)) continue;
                        Logger.Write(nameof(SqlWatcher), $"SessionId = {statement.SessionId}", $"Elapsed = {statement.Elapsed} ms",
                            $"Blocking = {statement.BlockingSessionId}", statement.Database, statement.Text);
                    }
                    // Only keys still over the limit carry over. A finished statement drops out,
                    // so the set stays small.
                    logged = current;
                    // The same seconds value sets both the sleep and the threshold. For example, a
                    // 2-second setting polls about every 2 seconds.
                    RuntimeUtility.Sleep(seconds * 1000);
                }
            });
        }
    }
}
