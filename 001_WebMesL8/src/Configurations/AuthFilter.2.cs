using Microsoft.AspNetCore.Mvc.Filters;
using WebMes_L8.Core;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Configurations
{
    public class AuthFilter : IAuthorizationFilter
    {
        

        public void OnAuthorization(AuthorizationFilterContext context)
        {
            
        }
    }
}
