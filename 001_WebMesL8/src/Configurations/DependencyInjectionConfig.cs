/*
 * Extends IServiceCollection, throwing ArgumentNullException on a null collection and otherwise
 * handing it to NativeInjectorBootStrapper.RegisterServices for registration.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace WebMes_L8.Configurations
{
    /// <summary>
    /// 依赖注入配置
    /// </summary>
    public static class DependencyInjectionConfig
    {
        public static void AddDependencyInjectionConfiguration(
            this IServiceCollection services)
        {
            if (services == null)
            {
                throw new ArgumentNullException(nameof(services));
            }
        
            NativeInjectorBootStrapper.RegisterServices(services);
        }
    }
}
