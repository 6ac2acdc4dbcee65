// Stand-in for the licence portal (another system, reached by One.MesPortal.License.LicenseUtility):
// it always refuses. Every request gets HTTP 403 with {"status":"refused","message":...}, the answer
// form that One.ApiClient reads. Start: dotnet run --project stubs/Systems/LicensePortal -- --urls http://127.0.0.1:<port>
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.CreateBuilder(args).Build();
app.Run(async context =>
{
    context.Response.StatusCode = StatusCodes.Status403Forbidden;
    context.Response.ContentType = "application/json";
    await context.Response.WriteAsync("{\"status\":\"refused\",\"message\":\"The licence portal refuses this request.\"}");
});
app.Run();
