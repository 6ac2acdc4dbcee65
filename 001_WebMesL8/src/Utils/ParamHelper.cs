/*
 * Reads per-request values from request headers and returns 0 or an empty string when a header is
 * absent. The name header is the one AuthMiddleware adds from the decoded token. The uid,
 * factoryId and dbName headers are read as they arrive in the request.
 */
using Microsoft.AspNetCore.Http;
using System;
using WebMes_L8.Domain.Enum;
namespace WebMes_L8.Utils
{
    public class ParamHelper
    {
        /// <summary>
        /// 获取登录用户id
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static int GetUserId(HttpContext context)
        {
            var found = context.Request.Headers.TryGetValue("uid", out var value);
            if (found)
            {
                // Only an absent header gives 0. Non-numeric text throws FormatException, and so
                // does a repeated header, which joins as "5,6" and fails to parse.
                return Convert.ToInt32(value.ToString());
            }
            return 0;
        }

        /// <summary>
        /// 获取登录工厂id
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static int GetFactoryId(HttpContext context)
        {
            var found = context.Request.Headers.TryGetValue("factoryId", out var value);
            if (found)
            {
                return Convert.ToInt32(value.ToString());
            }
            return 0;

        }

        /// <summary>
        /// 获取数据库名称
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static string GetDbName(HttpContext context)
        {
            var found = context.Request.Headers.TryGetValue("dbName", out var value);
            if (found)
            {
                // Several values of the same header come back joined by commas in one string.
                return value.ToString();
            }
            return "";

        }

        /// <summary>
        /// 获取用户名称
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static string GetUserName(HttpContext context)
        {
            var found = context.Request.Headers.TryGetValue("name", out var value);
            if (found)
            {
                return value.ToString();
            }
            return "";

        }
    }
}
