/*
 * Middleware that times each request with a Stopwatch kept in HttpContext.Items. Catch, called
 * later in the same request, reads that watch to note when the controller produced its reply. When
 * the whole request takes longer than SlowMilliseconds, both the total time and that catch time
 * are logged.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using Apewer;
using Microsoft.AspNetCore.Http;

namespace WebMes_L8.Configurations
{
    /// <summary>
    /// 性能监视中间件：为每个请求计时，超过 SlowMilliseconds 的请求写入日志。
    /// </summary>
    public class PerfWatcher
    {
        /// <summary>
        /// 慢请求的界限（毫秒）。
        /// </summary>
        public const long SlowMilliseconds = 1000;

        private const string WatchKey = "PerfWatcher.Watch";
        private const string CatchKey = "PerfWatcher.Catch";

        private readonly RequestDelegate _next;

        public PerfWatcher(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            var watch = Stopwatch.StartNew();
            // Stored before the rest of the pipeline runs, so Catch can find the watch under
            // WatchKey.
            context.Items[WatchKey] = watch;
            try
            {
                await _next(context);
            }
            finally
            {
                // Runs in finally, so a slow request that throws is still timed and logged.
                watch.Stop();
                var total = watch.ElapsedMilliseconds;
                // The test is strictly greater: a request of exactly 1000 ms is not logged.
                if (total > SlowMilliseconds)
                {
                    // Catch 记录的是控制器给出回复的时刻；其余时间用于写出回复。
                    var caught = context.Items.TryGetValue(CatchKey, out var value) ? $"Action = {value} ms" : "Action = -";
                    Logger.Write(nameof(PerfWatcher), context.Request.Method, context.Request.Path.Value, $"Total = {total} ms", caught);
                }
            }
        }

        /// <summary>
        /// 记录控制器给出回复时已用的时间。
        /// </summary>
        public static void Catch(HttpContext context)
        {
            if (context == null) return;
            // Nothing is recorded when the request did not pass through Invoke, because no watch
            // is stored.
            if (context.Items.TryGetValue(WatchKey, out var value) && value is Stopwatch watch)
            {
                context.Items[CatchKey] = watch.ElapsedMilliseconds;
            }
        }
    }
}
