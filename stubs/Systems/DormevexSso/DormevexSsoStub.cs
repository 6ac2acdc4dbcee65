// Stand-in for the group's single sign-on server (OAuth2 authorisation code flow) used by
// DormevexSsoService: a user signs in (authorize) and gets a one-time code, the code is traded
// for an access token, the token reads the user's claims (sub, employee_id).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;

public static class DormevexSsoStub
{
    public static WebApplication Start(string url)
    {
        var codes = new ConcurrentDictionary<string, Dictionary<string, string>>();
        var tokens = new ConcurrentDictionary<string, Dictionary<string, string>>();
        var app = WebApplication.CreateBuilder().Build();
        app.Urls.Add(url);

        // Signs a user in: form fields username and employee_id; answers a one-time code.
        app.MapPost("/oauth2/authorize", (HttpRequest req) =>
        {
            var form = req.ReadFormAsync().Result;
            string username = form["username"], employee = form["employee_id"];
            if (string.IsNullOrEmpty(username) && string.IsNullOrEmpty(employee))
                return Results.BadRequest(new { error = "invalid_request" });
            var code = Guid.NewGuid().ToString("N");
            codes[code] = new Dictionary<string, string> { ["sub"] = username ?? "", ["employee_id"] = employee ?? "" };
            return Results.Json(new { code });
        });

        app.MapPost("/oauth2/token", (HttpRequest req) =>
        {
            var form = req.ReadFormAsync().Result;
            if (form["grant_type"] != "authorization_code" || !codes.TryRemove(form["code"].ToString(), out var claims))
                return Results.BadRequest(new { error = "invalid_grant" });
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = claims;
            return Results.Json(new { access_token = token, token_type = "Bearer" });
        });

        app.MapGet("/oauth2/userinfo", (HttpRequest req) =>
        {
            var auth = req.Headers.Authorization.ToString();
            var token = auth.StartsWith("Bearer ") ? auth.Substring(7) : "";
            return tokens.TryGetValue(token, out var claims) ? Results.Json(claims) : Results.Unauthorized();
        });

        app.Start();
        return app;
    }

    public static void Main(string[] args)
    {
        var url = "http://127.0.0.1:53306";
        for (var i = 0; i + 1 < args.Length; i++) if (args[i] == "--urls") url = args[i + 1];
        Start(url).WaitForShutdown();
    }
}
