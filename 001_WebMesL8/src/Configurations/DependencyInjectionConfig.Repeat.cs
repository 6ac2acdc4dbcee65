/*
 * An extension that rejects a null service collection with ArgumentNullException. It then hands
 * the collection to NativeInjectorBootStrapper.RegisterServices, which does the actual
 * registration.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace WebMes_L8.Configurations
{
    public static class DependencyInjectionConfig
    {
        public static void AddDependencyInjectionConfiguration(this IServiceCollection services)
        {
            if (services == null)
            {
                throw new ArgumentNullException(nameof(services));
            }
            NativeInjectorBootStrapper.RegisterServices(services);
        }
    }
}
