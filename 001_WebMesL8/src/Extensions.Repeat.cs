/*
 * Adds an HttpContext extension that passes the request to Configurations.PerfWatcher.Catch.
 */
using Apewer;

namespace WebMes_L8
{
    internal static class Extensions
    {
        public static void CatchPerfWatcher(this Microsoft.AspNetCore.Http.HttpContext context) => Configurations.PerfWatcher.Catch(context);
    }
}
