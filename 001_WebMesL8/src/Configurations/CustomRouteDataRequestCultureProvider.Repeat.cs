/*
 * Takes the request culture from a "culture" header, lower-cased, and falls back to zh-cn. The UI
 * culture is always the same as the culture, and because a result is always returned, this
 * provider never declines.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Localization;
using System;
using System.Threading.Tasks;

namespace WebMes_L8.Configurations
{
    public class CustomRouteDataRequestCultureProvider : RequestCultureProvider
    {
        public override Task<ProviderCultureResult> DetermineProviderCultureResult(HttpContext httpContext)
        {
            if (httpContext == null)
            {
                throw new ArgumentNullException(nameof(httpContext));
            }
            string culture = httpContext.Request.Headers["culture"].ToString().ToLower();
            // A missing header gives an empty StringValues whose ToString is empty, so this
            // fallback covers both an absent header and a blank one.
            if (string.IsNullOrEmpty(culture)) culture = "zh-cn";
            string uiculture = culture;

            return Task.FromResult(new ProviderCultureResult(culture, uiculture));

        }
    }
}
