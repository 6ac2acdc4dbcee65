/*
 * Adds AuthMiddleware or PerfWatcher to the request pipeline and returns the builder for chaining.
 * Middleware runs in the order these calls are made at startup.
 */
using System;
using Microsoft.AspNetCore.Builder;

namespace WebMes_L8.Configurations
{
    /// <summary>
    /// 中间件拓展
    /// </summary>
    public static class MiddlewareExtension
    {
        /// <summary>
        /// 使用身份认证中间件
        /// </summary>
        /// <param name="app"></param>
        public static IApplicationBuilder UseAuthMiddle(this IApplicationBuilder app)
        {
            // A null builder throws before any middleware is added.
            if (app == null)
            {
                throw new ArgumentException(nameof(app));
            }
            return app.UseMiddleware<AuthMiddleware>();
        }
        
        /// <summary>
        /// 使用日志中间件
        /// </summary>
        /// <param name="appBuilder"></param>
        public static IApplicationBuilder UsePerfWatcher(this IApplicationBuilder appBuilder)
        {
            if (appBuilder == null)
            {
                throw new ArgumentNullException(nameof(appBuilder));
            }
            return appBuilder.UseMiddleware<PerfWatcher>();
        }
    }
}
