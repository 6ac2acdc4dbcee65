/*
 * Marks controller classes or actions whose route templates are collected, through reflection,
 * into one cached list of URL paths that start with "/". The parameterless Enumerate scans only
 * the executing assembly, and the overload scans the assemblies it is given. Once the static cache
 * is filled, every later call returns it and ignores its argument.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Apewer;
using Microsoft.AspNetCore.Mvc;

namespace WebMes_L8
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class OpenAttribute : Attribute
    {
        /// <summary>
        /// Filled by the first Enumerate call and never reset. It is an empty array when that call
        /// gets null or finds nothing.
        /// </summary>
        private static string[] _urls;

        public static string[] Enumerate()
        {
            // 返回缓存。
            if (_urls != null) return _urls;
            var assemblies = new[] { Assembly.GetExecutingAssembly(), };
            return Enumerate(assemblies);
        }

        public static string[] Enumerate(IEnumerable<Assembly> assemblies)
        {
            if (_urls == null)
            {
                var urls = new List<string>();
                if (assemblies != null)
                {
                    foreach (var assembly in assemblies)
                    {
                        foreach (var type in assembly.GetTypes())
                        {
                            var controllerAttribute = type.GetCustomAttribute<OpenAttribute>();
                            foreach (var method in type.GetMethods(BindingFlags.Public |
                                                                   BindingFlags.Instance |
                                                                   BindingFlags.DeclaredOnly))
                            {
                                // A method counts if it or its declaring type carries the
                                // attribute. Only public instance methods declared on the type
                                // itself are scanned.
                                if (controllerAttribute == null && method.GetCustomAttribute<OpenAttribute>() == null)
                                {
                                    continue;
                                }

                                // Only route attributes on the method are read, and a class-level
                                // route prefix is not combined with them. For example, a class
                                // with [Route("api")] and a method with [Route("x")] yields "/x".
                                foreach (var route in method.GetCustomAttributes<RouteAttribute>())
                                {
                                    var template = route.Template;
                                    if (!global::Extensions.IsEmpty(template))
                                    {
                                        // Adds a leading slash, so "login/check" becomes
                                        // "/login/check". Duplicate templates are kept.
                                        if (!template.StartsWith("/")) template = "/" + template;
                                        urls.Add(template);
                                    }
                                }
                            }
                        }
                    }
                }

                _urls = urls.ToArray();
            }

            return _urls;
        }
    }
}
