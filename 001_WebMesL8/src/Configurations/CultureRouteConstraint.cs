using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace WebMes_L8.Configurations
{
    public class CultureRouteConstraint : IRouteConstraint, IParameterPolicy
    {
        /// <summary>
        /// 自定义语言路由限制
        /// 把语言放在路由规则中。
        /// 优点：管理起来很方便，可以兼容各种客户端，包括搜索引擎
        /// 规定格式：
        /// 第一级是域名
        /// 第二级是 语言，反斜杠结尾的
        /// 第三级是客户端路径。
        /// </summary>
        /// <param name="httpContext"></param>
        /// <param name="route"></param>
        /// <param name="routeKey"></param>
        /// <param name="values"></param>
        /// <param name="routeDirection"></param>
        /// <returns></returns>
        public bool Match(HttpContext httpContext, IRouter route, string routeKey, RouteValueDictionary values,
            RouteDirection routeDirection)
        {
            // Every value matches, so this constraint never rejects a route, whatever the culture
            // segment holds.
            return true;
        }
    }
}
