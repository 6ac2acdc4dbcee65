// Stand-in for the licence portal (another system, reached by One.MesPortal.License.LicenseUtility):
// it always refuses. Every request gets HTTP 403 with {"status":"refused","message":...}, the answer
// form that One.ApiClient reads. Start: dotnet run --project stubs/Systems/LicensePortal -- --urls http://127.0.0.1:<port>
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;

public static class LicensePortalStub
{
    public static WebApplication Start(string url)
    {
        var app = WebApplication.CreateBuilder().Build();
        app.Urls.Add(url);
        app.Run(async context =>
        {
            context.Response.StatusCode = StatusCodes.Status403Forbidden;
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync("{\"status\":\"refused\",\"message\":\"The licence portal refuses this request.\"}");
        });
        app.Start();
        return app;
    }

    public static void Main(string[] args)
    {
        var url = "http://127.0.0.1:53301";
        for (var i = 0; i + 1 < args.Length; i++) if (args[i] == "--urls") url = args[i + 1];
        Start(url).WaitForShutdown();
    }
}
