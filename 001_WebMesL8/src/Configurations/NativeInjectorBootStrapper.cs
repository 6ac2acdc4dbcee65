/*
 * Registers the unit of work, then uses reflection over this assembly to register each concrete,
 * top-level, non-generic class in the repository and service namespaces as a scoped service. Each
 * such class is bound to each of its interfaces declared in this assembly, and also to its own
 * type when some constructor in the assembly takes it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Configurations
{
    /// <summary>
    /// 注册工作单元、仓储与服务。
    /// </summary>
    public static class NativeInjectorBootStrapper
    {
        private static readonly string[] Namespaces = { "WebMes_L8.Infrastructure.Repositories", "WebMes_L8.Application.Services.Service" };

        public static void RegisterServices(IServiceCollection services)
        {
            services.AddScoped<IUnitOfWork, UnitOfWork>();

            // 每个仓储、服务类按其实现的本程序接口注册（Scoped）；构造函数直接要求该类时，也注册类本身。
            var assembly = typeof(NativeInjectorBootStrapper).Assembly;
            var types = assembly.GetTypes();
            // Holds every constructor parameter type in the assembly, so a class is registered
            // under its own type only when something asks for that class.
            var taken = new HashSet<Type>(types.SelectMany(t => t.GetConstructors()).SelectMany(c => c.GetParameters()).Select(p => p.ParameterType));
            foreach (var type in types)
            {
                if (!type.IsClass || type.IsAbstract || type.IsNested || type.IsGenericTypeDefinition || type.Namespace == null) continue;
                // StartsWith also admits sub-namespaces of the two roots.
                if (!Namespaces.Any(n => type.Namespace.StartsWith(n))) continue;

                foreach (var contract in type.GetInterfaces().Where(i => i.Assembly == assembly))
                {
                    services.AddScoped(contract, type);
                }
                if (taken.Contains(type))
                {
                    services.AddScoped(type);
                }
            }
        }
    }
}
