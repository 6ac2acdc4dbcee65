/*
 * Lets any code holding an HttpContext hand it to PerfWatcher.Catch as an extension call.
 */
using Microsoft.AspNetCore.Http;
using WebMes_L8.Configurations;

namespace WebMes_L8 {
    public static partial class Extensions {
        public static void CatchPerfWatcher(this HttpContext context) {
            PerfWatcher.Catch(context);
        }
    }
}
