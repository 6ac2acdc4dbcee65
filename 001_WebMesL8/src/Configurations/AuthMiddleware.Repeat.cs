/*
 * Guards each HTTP request: a request with no path gets a 401 JSON reply, and paths accepted by
 * NoAuth pass straight on. Every other path needs an Authorization header whose bearer token
 * JwtHelper.GetJwtDecode can decode. On success the decoded Name is added as a request header
 * called name, and the next delegate runs. Every refusal goes through RetJson and ends the
 * pipeline there.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Threading.Tasks;
using WebMes_L8.Core;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Dto;

namespace WebMes_L8.Configurations
{
    public partial class AuthMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly IHttpContextAccessor _accessor;
        private ILogger<AuthMiddleware> _logger;
        private readonly IConfiguration _configuration;

        /// <summary>
        /// Static, so one array is shared by every instance of the middleware.
        /// </summary>
        private static string[] NoAuthPaths;

        public AuthMiddleware(RequestDelegate next, IHttpContextAccessor accessor, ILogger<AuthMiddleware> logger, IConfiguration configuration)
        {
            _next = next;
            _accessor = accessor;
            _logger = logger;
            _configuration = configuration;
        }

        public async Task Invoke(HttpContext context)
        {
            if (!context.Request.Path.HasValue)
            {
                await RetJson(context, HttpStatusCode.Unauthorized, "invalid url");
                return;
            }

            string path = context.Request.Path.Value;
            if (NoAuth(path))
            {
                await _next.Invoke(context);
                return;
            }

            // A missing header falls to the else branch and gets the same noAuth 401 as a bad
            // token.
            if (context.Request.Headers.TryGetValue("Authorization", out var access_token))
            {
                var token = access_token.FirstOrDefault();
                // Replace removes every case-sensitive occurrence of "Bearer ", so "Bearer abc"
                // becomes "abc". A value of just "Bearer " becomes empty and is refused below.
                token = token?.Replace("Bearer ", "");
                if (string.IsNullOrEmpty(token))
                {
                    await RetJson(context, HttpStatusCode.Unauthorized, "noAuth");
                    return;
                }
                //解析jwt
                
                if (!JwtHelper.GetJwtDecode(token,out var jwtModel))
                {
                    await RetJson(context, HttpStatusCode.Unauthorized, "noAuth");
                      return ;
                }
                if (jwtModel==null)
                {
                    await RetJson(context, HttpStatusCode.Unauthorized, "noAuth");
                    return;
                }
                // Makes the decoded name available to later handlers as the name header, which
                // ParamHelper.GetUserName reads.
                context.Request.Headers.Add("name", jwtModel.Name);
                await _next.Invoke(context);
            }
            else
            {
                await RetJson(context, HttpStatusCode.Unauthorized, "noAuth");
            }
        }

        public string GetHostAddress()
        {
            // Reads the caller's address through the accessor's current context. The result is
            // null when the connection has no remote address.
            var remoteIp = _accessor.HttpContext.Connection.RemoteIpAddress ??
                          _accessor.HttpContext.Connection.RemoteIpAddress;

            return remoteIp?.ToString();
        }

        public async Task RetJson(HttpContext context, HttpStatusCode code, string message)
        {
            var startResult = new
            {
                code,
                message
            };
            // The HTTP status is always 401, whatever code is passed. The code only appears in the
            // body, serialized as its number, e.g. {"code":401,"message":"noAuth"}.
            context.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(startResult));
        }
    }

}
