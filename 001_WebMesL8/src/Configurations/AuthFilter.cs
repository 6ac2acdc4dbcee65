/*
 * Checks every request that passes through this middleware. Paths on an ignore list go straight to
 * the next component. All other paths need an Authorization header holding a JWT that JwtHelper
 * can decode. The decoded Name is added to the request as a name header, which
 * ParamHelper.GetUserName later reads. Any failure ends the pipeline with a 401 JSON body from
 * RetJson, and the next delegate is not called.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using WebMes_L8.Core;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Utils;

namespace WebMes_L8.Configurations
{
    public class AuthFilter : IAuthorizationFilter
    {
        public void OnAuthorization(AuthorizationFilterContext context)
        {
 
        }
    }

    /// <summary>
    /// 自定义认证中间件
    /// </summary>
    public class AuthMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly IHttpContextAccessor _accessor;
        private ILogger<AuthMiddleware> _logger;
        private readonly IConfiguration _configuration;

        public AuthMiddleware(RequestDelegate next, IHttpContextAccessor accessor, ILogger<AuthMiddleware> logger, IConfiguration configuration)
        {
            _next = next;
            _accessor = accessor;
            _logger = logger;
            _configuration = configuration;
        }
        /// <summary>
        /// This list is shared by all instances and built once by NoAuth on the first request.
        /// Later changes to its sources are not picked up.
        /// </summary>
        private static string[] NoAuthPaths;


        private bool NoAuth(string urlPath)
        {
            if (NoAuthPaths == null)
            {
                // The two sources are merged, duplicates are dropped and each entry is passed
                // through Lower, so the Contains check below compares normalized text.
                NoAuthPaths = Config.IgnoreUrls.Concat(OpenAttribute.Enumerate()).Distinct().Select(x => x.Lower()).ToArray();
            }

            var checkUrl = urlPath.Lower();

            // This is whole-path equality, not a prefix test: /api/a/ does not match an entry
            // /api/a. Query strings never reach this check, because Path excludes them.
            return NoAuthPaths.Contains(checkUrl);
        }

        public async Task Invoke(HttpContext context)
        {

            if (!context.Request.Path.HasValue)
            {
                await RetJson(context, HttpStatusCode.Unauthorized, "invalid url");
                return;
            }

            string url = context.Request.Path.Value;
            if (NoAuth(url))
            {
                await _next(context);
                return;//不需要验证路径直接返回
            }


            // need token secret
            if (context.Request.Headers.TryGetValue("Authorization", out var auth))
            {
                var token = auth.FirstOrDefault();

                // Every occurrence of "Bearer " is removed, so both "Bearer abc" and a bare "abc"
                // yield abc. A header of only "Bearer " becomes empty and is rejected below.
                token = token?.Replace("Bearer ", "");//添加Bearer验证类型以后影响jwt解密
                if (string.IsNullOrEmpty(token))
                {
                    await RetJson(context, HttpStatusCode.Unauthorized, "noAuth");
                    return;
                }

                if (!JwtHelper.GetJwtDecode(token, out JwtModel jwtModel))
                {
                    await RetJson(context, HttpStatusCode.Unauthorized, "noAuth");
                    return;
                }

                //解码token异常
                if (jwtModel == null)
                {
                    await RetJson(context, HttpStatusCode.Unauthorized, "noAuth");
                    return;
                }
                //写入操作人到header中
                context.Request.Headers.Add("name", jwtModel.Name);
                await _next(context);
            }
            else
            {
                await RetJson(context, HttpStatusCode.Unauthorized, "noAuth");
            }
        }

        /// <summary>
        /// 获取客户端IP地址（拿你的发送方机器访问验证服务器）
        /// </summary>
        /// <returns></returns>
        public string GetHostAddress()
        {
            var ip = _accessor.HttpContext.Connection.RemoteIpAddress ?? _accessor.HttpContext.Connection.RemoteIpAddress;
         
            return ip?.ToString();
        }

        public async Task RetJson(HttpContext context, HttpStatusCode code, string message)
        {
            var model = new { status = code, message = message };
            // The HTTP status is 401 on every call. The code argument appears only as status in
            // the body, which Newtonsoft writes as a number, e.g.
            // {"status":401,"message":"noAuth"}.
            context.Response.StatusCode = 401;
            context.Response.ContentType = "application/json";

            await context.Response.WriteAsync(JsonConvert.SerializeObject(model));
        }

    }
}
