/*
 * A route constraint that accepts every value. Match returns true for any key, value and
 * direction, so this constraint never rejects a route.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace WebMes_L8.Configurations
{
    public class CultureRouteConstraint : IRouteConstraint, IParameterPolicy
    {
        public bool Match(HttpContext httpContext, IRouter route, string routeKey, RouteValueDictionary values, RouteDirection routeDirection)
        {
            return true;
        }
    }
}
