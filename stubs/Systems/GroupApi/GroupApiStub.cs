// Stand-in for the group API that One.ApiClient calls (POST <api>/<application>/<function> with a JSON body
// {application, function, ticket, data}; answers {status, message, data}). Account: the group sign-on gives a user a
// ticket (IssueTicket), the MES trades it for a proof key (ParseTicket) and the key for the MES user name (GetMesProof).
using System;
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using System.Text.Json.Nodes;

public static class GroupApiStub
{
    static object Ok(object data) => new { status = "ok", message = "", data };
    static object Error(string message) => new { status = "error", message };
    static string Text(JsonNode node) => node is JsonValue value && value.TryGetValue(out string text) ? text : "";

    public static WebApplication Start(string url)
    {
        var tickets = new ConcurrentDictionary<string, string>();
        var proofs = new ConcurrentDictionary<string, string>();
        var app = WebApplication.CreateBuilder().Build();
        app.Urls.Add(url);

        // The path is read segment by segment.
        app.Run(async context =>
        {
            var result = await Answer(context.Request);
            await result.ExecuteAsync(context);
        });

        async System.Threading.Tasks.Task<IResult> Answer(HttpRequest req)
        {
            var path = req.Path.Value.Split('/', StringSplitOptions.RemoveEmptyEntries);
            var application = path.Length > 0 ? path[0] : "";
            var function = path.Length > 1 ? path[1] : "";
            var text = await new System.IO.StreamReader(req.Body).ReadToEndAsync();
            var body = (text.Length > 0 ? JsonNode.Parse(text) : null) as JsonObject ?? new JsonObject();
            var ticket = Text(body["ticket"]);
            var data = body["data"] as JsonObject ?? new JsonObject();
            switch (application + "/" + function)
            {
                case "Account/IssueTicket":
                    var username = Text(data["username"]);
                    if (string.IsNullOrEmpty(username)) return Results.Json(Error("username is empty."));
                    var issued = Guid.NewGuid().ToString("N");
                    tickets[issued] = username;
                    return Results.Json(Ok(new { ticket = issued }));
                case "Account/ParseTicket":
                    if (!tickets.TryGetValue(ticket, out var owner)) return Results.Json(Error("ticket is invalid."));
                    var proofKey = Guid.NewGuid().ToString("N");
                    proofs[proofKey] = owner;
                    return Results.Json(Ok(new { proofKey }));
                case "Account/GetMesProof":
                    if (!tickets.ContainsKey(ticket)) return Results.Json(Error("ticket is invalid."));
                    if (!proofs.TryRemove(Text(data["proofKey"]), out var user)) return Results.Json(Error("proof key is invalid."));
                    return Results.Json(Ok(new { username = user }));
                default:
                    return Results.Json(Error("unknown function " + application + "/" + function + "."), statusCode: 404);
            }
        }

        app.Start();
        return app;
    }

    public static void Main(string[] args)
    {
        var url = "http://127.0.0.1:53303";
        for (var i = 0; i + 1 < args.Length; i++) if (args[i] == "--urls") url = args[i + 1];
        Start(url).WaitForShutdown();
    }
}
