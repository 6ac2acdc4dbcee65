// Stand-in for the overlay composer: the service of the layup machines that knows which virtual id each module
// (barcode) was laid up under. The machines report their composes (POST /compose {barcode, wks, virtual_id});
// the program asks for a barcode's virtual id through LaminationService.FetchIcbData, either as
// GET <url>?barcode=..&wks=.. (a template with {barcode} and {wks}) or as POST <url> {barcode, wks, user}.
// Both are answered from the composes held: {"succeeded":true,"data":{"success":"true","result":<virtual id>}},
// or success "false" with msg when the barcode has no compose (at that station, when one is named).
// Start: dotnet run --project stubs/Systems/OverlayComposer -- --urls http://127.0.0.1:53304
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class OverlayComposerStub
{
    class Compose
    {
        public string Barcode;
        public string Wks;
        public string VirtualId;
        public DateTime Time;
    }

    static readonly List<Compose> Composes = new List<Compose>();

    /// <summary>Requests for virtual ids that the program made (barcode, wks, user), in order.</summary>
    public static readonly List<JObject> Asked = new List<JObject>();

    static object Answer(string barcode, string wks)
    {
        Compose found;
        lock (Composes)
        {
            found = Composes.Where(c => c.Barcode == barcode && (string.IsNullOrEmpty(wks) || string.IsNullOrEmpty(c.Wks) || c.Wks == wks))
                .OrderByDescending(c => c.Time).FirstOrDefault();
        }
        if (found == null) return new { succeeded = true, data = new { success = "false", msg = "条码【" + barcode + "】没有叠片记录" } };
        return new { succeeded = true, data = new { success = "true", result = found.VirtualId } };
    }

    public static WebApplication Start(string url)
    {
        var app = WebApplication.CreateBuilder().Build();
        app.Urls.Add(url);
        app.Run(async context =>
        {
            object answer;
            JObject body = null;
            if (HttpMethods.IsPost(context.Request.Method))
            {
                var text = await new StreamReader(context.Request.Body).ReadToEndAsync();
                try { body = JObject.Parse(string.IsNullOrEmpty(text) ? "{}" : text); } catch (JsonException) { }
            }
            if (context.Request.Path.Value.TrimEnd('/').EndsWith("/compose", StringComparison.OrdinalIgnoreCase))
            {
                var barcode = (string)body?["barcode"];
                var virtualId = (string)body?["virtual_id"];
                if (string.IsNullOrEmpty(barcode) || string.IsNullOrEmpty(virtualId))
                {
                    context.Response.StatusCode = StatusCodes.Status400BadRequest;
                    answer = new { succeeded = false, message = "barcode 与 virtual_id 不能为空" };
                }
                else
                {
                    lock (Composes) Composes.Add(new Compose { Barcode = barcode, Wks = (string)body["wks"], VirtualId = virtualId, Time = DateTime.Now });
                    answer = new { succeeded = true };
                }
            }
            else
            {
                var barcode = body != null ? (string)body["barcode"] : (string)context.Request.Query["barcode"];
                var wks = body != null ? (string)body["wks"] : (string)context.Request.Query["wks"];
                lock (Asked) Asked.Add(new JObject { ["barcode"] = barcode, ["wks"] = wks, ["user"] = body?["user"] });
                if (string.IsNullOrEmpty(barcode))
                {
                    context.Response.StatusCode = StatusCodes.Status400BadRequest;
                    answer = new { succeeded = false, message = "未提供条码" };
                }
                else answer = Answer(barcode, wks);
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(answer));
        });
        app.Start();
        return app;
    }

    public static void Main(string[] args)
    {
        var url = "http://127.0.0.1:53304";
        for (var i = 0; i + 1 < args.Length; i++) if (args[i] == "--urls") url = args[i + 1];
        Start(url).WaitForShutdown();
    }
}
