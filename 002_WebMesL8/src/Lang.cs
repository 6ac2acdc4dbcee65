/*
 * Front end for translated text through OneLanguage. InitLang must run once at startup to capture
 * the IHttpContextAccessor. After that, every lookup builds a service from the language-codes
 * header of the current request and forwards to First, Line, Br or KH. Overloads taking only an id
 * pass null as the fallback text, and those taking Chinese text pass it as the fallback. The
 * one-argument Chinese forms are interchangeable aliases.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using One;
using System;
using System.Collections.Generic;

namespace WebMes_L8
{
    /// <summary>
    /// 多语言操作。
    /// </summary>
    public static class Lang
    {

        private static IHttpContextAccessor _accessor = null;

        /// <summary>
        /// The service is built anew on each access, so every call follows the headers of the
        /// request in progress. With no accessor or no current request, the code list is empty.
        /// </summary>
        private static OneLanguage Svc
        {
            get
            {
                List<string> codes = new List<string>();
                IHeaderDictionary headers = _accessor?.HttpContext?.Request?.Headers;
                if (headers is object)
                {
                    foreach (string key in headers.Keys)
                    {
                        // Header names are matched case-insensitively, and all values of the
                        // matching header are collected.
                        if (key.Lower() == "language-codes")
                        {
                            codes.AddRange(headers[key]);
                        }
                    }
                }

                return new OneLanguage(OneLanguage.SplitCodes(codes.ToArray()));
            }
        }

        public static void InitLang(this IServiceCollection services)
        {
            if (services == null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            // Only the first call sets the accessor; later calls do nothing. The provider is built
            // from the collection as it stands at this point, so GetRequiredService throws unless
            // IHttpContextAccessor was registered beforehand.
            if (_accessor is null)
            {
                ServiceProvider provider = services.BuildServiceProvider();
                if (provider is object)
                {
                    _accessor = provider.GetRequiredService<IHttpContextAccessor>();
                }
            }
        }

        public static string First(long id, params string[] variables)
        {
            return Svc.First(id, null, variables);
        }

        public static string Line(long id, params string[] variables)
        {
            return Svc.Line(id, null, variables);
        }

        /// <summary>
        /// String ids go to the service's Line2 and KH2 forms through the wrappers named Line3 and
        /// KH3.
        /// </summary>
        public static string Line3(string id, params string[] variables)
        {
            return Svc.Line2(id, null, variables);
        }

        public static string Br(long id, params string[] variables)
        {
            return Svc.Br(id, null, variables);
        }

        public static string KH(long id, params string[] variables)
        {
            return Svc.KH(id, null, variables);
        }

        public static string KH3(string id, params string[] variables)
        {
            return Svc.KH2(id, null, variables);
        }

        /// <summary>
        /// The forms that take only the chinese text: it is both the key (matched against zh) and
        /// the text given back when no entry matches.
        /// </summary>
        private static string Text(string chinese, string[] variables)
        {
            return Svc.KH2(chinese, chinese, variables);
        }

        public static string _(string chinese, params string[] variables) => Text(chinese, variables);

        public static string ZW(string chinese, params string[] variables) => Text(chinese, variables);

        public static string Str(string chinese, params string[] variables) => Text(chinese, variables);

        public static string Get(string chinese, params string[] variables) => Text(chinese, variables);

        public static string 标(string chinese, params string[] variables) => Text(chinese, variables);

        public static string Tran(string chinese, params string[] variables) => Text(chinese, variables);

        public static string KH1(string chinese, params string[] variables) => Text(chinese, variables);

        public static string KH(string chinese, params string[] variables) => Text(chinese, variables);

        /// <summary>
        /// Behaves like KH2 below: the id selects the entry and chinese is the fallback text.
        /// </summary>
        public static string Get(long id, string chinese, params string[] variables) => Svc.KH(id, chinese, variables);

        public static string First2(long id, string chinese, params string[] variables)
        {
            return Svc.First(id, chinese, variables);
        }

        public static string Line2(long id, string chinese, params string[] variables)
        {
            return Svc.Line(id, chinese, variables);
        }

        public static string Br2(long id, string chinese, params string[] variables)
        {
            return Svc.Br(id, chinese, variables);
        }

        public static string KH2(long id, string chinese, params string[] variables)
        {
            return Svc.KH(id, chinese, variables);
        }

    }
}
