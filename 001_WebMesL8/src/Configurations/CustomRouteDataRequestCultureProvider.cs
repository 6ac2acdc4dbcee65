using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Localization;
using Microsoft.Extensions.Primitives;

namespace WebMes_L8.Configurations
{
    /// <summary>
    /// 为什么使用url传参？
    /// 因为可能把一个url共享到很多其他语言国家的人使用，如果使用cookie的模式，他们将无法设置自己的语言，
    /// 通过url的传参后端解析，然后重定向页面，那么就可以做到共享url
    /// </summary>
    public class CustomRouteDataRequestCultureProvider : RequestCultureProvider
    {
        /// <summary>
        /// 重写自定义解析语言方式
        /// </summary>
        /// <param name="httpContext"></param>
        /// <returns></returns>
        public override Task<ProviderCultureResult> DetermineProviderCultureResult(HttpContext httpContext)
        {
            if (httpContext == null)
            {
                throw new ArgumentNullException(nameof(httpContext));
            }
        
            // The culture comes only from the "culture" request header and is lowercased, not
            // taken from the route or a cookie.
            string requestCulture = httpContext.Request.Headers["culture"].ToString().ToLower() ?? "zh-cn";
        
            string culturestr = requestCulture;
            // The same value serves as both culture and UI culture.
            ProviderCultureResult result = new ProviderCultureResult(requestCulture, culturestr);
            return Task.FromResult(result);
        }
    }
}
