using One;
using Apewer;
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;

namespace WebMes_L8
{
    /// <summary>
    /// 本地语言。
    /// </summary>
    public static class Lang
    {

        #region Request-based.

        /// <summary>
        /// Set once by InitLang and shared by every request; until then no headers are read and the
        /// default language is used.
        /// </summary>
        static IHttpContextAccessor _accessor;

        /// <summary>
        /// 服务类型。
        /// </summary>
        static OneLanguage Svc
        {
            // A fresh language service is built on every access from the current request, so
            // lookups follow each request's own header.
            get
            {
                var codes = new List<string>();
                var headers = _accessor?.HttpContext?.Request?.Headers;
                if (headers != null)
                    foreach (var key in headers.Keys)
                        if (key.Lower() == "language-codes")
                            codes.AddRange(headers[key]);

                return new OneLanguage(OneLanguage.SplitCodes(codes.ToArray()));
            }
        }

        /// <summary>
        /// 使用该框架时，需要提前调用该方法初始化语言支持。
        /// </summary>
        public static void InitLang(this IServiceCollection services)
        {
            if (services == null)
                throw new ArgumentNullException(nameof(services));

            // Only the first call resolves the accessor; later calls leave the cached instance
            // untouched.
            if (_accessor == null)
            {
                // This builds a separate provider from the collection, so IHttpContextAccessor
                // must already be registered or GetRequiredService throws.
                var provider = services.BuildServiceProvider();
                if (provider != null)
                    _accessor = provider.GetRequiredService<IHttpContextAccessor>();
            }
        }

        #endregion


        #region One

        /// <summary>
        /// 获取指定的语言内容。
        /// </summary>
        /// <param name="id">指定的条目ID。</param>
        /// <param name="variables">要填充的变量内容。</param>
        public static string First(long id, params string[] variables) => Svc.First(id, null, variables);

        /// <summary>
        /// 获取指定的语言内容。
        /// </summary>
        /// <param name="id">指定的条目ID。</param>
        /// <param name="variables">要填充的变量内容。</param>
        public static string Line(long id, params string[] variables) => Svc.Line(id, null, variables);

        /// <summary>
        /// 获取指定的语言内容。
        /// </summary>
        /// <param name="id">指定的条目ID。</param>
        /// <param name="variables">要填充的变量内容。</param>
        public static string Line3(string id, params string[] variables) => Svc.Line2(id, null, variables);

        /// <summary>
        /// 获取指定的语言内容。
        /// </summary>
        /// <param name="id">指定的条目ID。</param>
        /// <param name="variables">要填充的变量内容。</param>
        public static string Br(long id, params string[] variables) => Svc.Br(id, null, variables);


        /// <summary>
        /// 获取指定的警告语言。
        /// </summary>
        /// <param name="id">指定的条目ID。</param>
        /// <param name="variables">要填充的变量内容。</param>
        public static string KH(long id, params string[] variables) => Svc.KH(id, (string)null, variables);

        /// <summary>
        /// 获取指定的警告语言。
        /// </summary>
        /// <param name="id">指定的条目ID。</param>
        /// <param name="variables">要填充的变量内容。</param>
        public static string KH3(string id, params string[] variables) => Svc.KH2(id, null, variables);


        /// <summary>
        /// 获取指定的语言内容，并指定“默认英文文本”（当语言字库获取失败时返回该值）。
        /// </summary>
        /// <param name="id">指定的条目ID。</param>
        /// <param name="chinese">指定的“默认英文文本”值。</param>
        /// <param name="variables">要填充的变量内容。</param>
        public static string First2(long id, string chinese, params string[] variables) => Svc.First(id, chinese, variables);

        /// <summary>
        /// 获取指定的语言内容，并指定“默认英文文本”（当语言字库获取失败时返回该值）。
        /// </summary>
        /// <param name="id">指定的条目ID。</param>
        /// <param name="chinese">指定的“默认英文文本”值。</param>
        /// <param name="variables">要填充的变量内容。</param>
        public static string Line2(long id, string chinese, params string[] variables) => Svc.Line(id, chinese, variables);

        /// <summary>
        /// 获取指定的语言内容，并指定“默认英文文本”（当语言字库获取失败时返回该值）。
        /// </summary>
        /// <param name="id">指定的条目ID。</param>
        /// <param name="chinese">指定的“默认英文文本”值。</param>
        /// <param name="variables">要填充的变量内容。</param>
        public static string Br2(long id, string chinese, params string[] variables) => Svc.Br(id, chinese, variables);

        /// <summary>
        /// 使用指定的默认“中文文本”，获取指定的警告语言。
        /// </summary>
        /// <param name="id">指定的条目ID。</param>
        /// <param name="chinese">指定的“默认中文文本”值。</param>
        /// <param name="variables">要填充的变量内容。</param>
        public static string KH2(long id, string chinese, params string[] variables) => Svc.KH(id, chinese, variables);


        #endregion

    }
}
