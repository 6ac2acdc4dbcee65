/*
 * Extension methods that add AuthMiddleware and PerfWatcher to the request pipeline. Each returns
 * the builder so calls can be chained, and where each call sits among the other Use calls decides
 * when that middleware runs.
 */
using Microsoft.AspNetCore.Builder;
using System;
using WebMes_L8.Application.Middleware;

namespace WebMes_L8.Configurations
{
    public static class MiddlewareExtension
    {
        public static IApplicationBuilder UseAuthMiddle(this IApplicationBuilder app)
        {
            if (app == null)
            {
                throw new ArgumentException(nameof(app));
            }
            return app.UseMiddleware<AuthMiddleware>();
        }
        public static IApplicationBuilder UsePerfWatcher(this IApplicationBuilder appBuilder)
        {
            if (appBuilder == null) throw new ArgumentNullException(nameof(appBuilder));
            return appBuilder.UseMiddleware<PerfWatcher>();
        }
    }
}
