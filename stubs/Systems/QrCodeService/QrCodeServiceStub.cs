// Stand-in for the customers' anti-counterfeit QR code service that ELTestDataService.GetPrintInfo
// calls (SOAP 1.1, GetQCCodeByLotId with lotId and fab). The customer's side hands the QR codes
// in (POST /codes {fab, lotId, code}); the SOAP call answers the code held for that fab and lot,
// or an empty result when none is held.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Security;
using System.Xml;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;

public static class QrCodeServiceStub
{
    public class Code
    {
        public string fab { get; set; }
        public string lotId { get; set; }
        public string code { get; set; }
    }

    public static WebApplication Start(string url)
    {
        var codes = new ConcurrentDictionary<string, string>();
        var app = WebApplication.CreateBuilder().Build();
        app.Urls.Add(url);

        app.MapPost("/codes", (Code c) =>
        {
            if (string.IsNullOrEmpty(c?.lotId) || string.IsNullOrEmpty(c.code)) return Results.BadRequest();
            codes[(c.fab ?? "") + "|" + c.lotId] = c.code;
            return Results.Ok();
        });

        app.MapPost("/PrintService/DataService.asmx", (HttpRequest req) =>
        {
            var body = new StreamReader(req.Body).ReadToEndAsync().Result;
            var xml = new XmlDocument();
            try { xml.LoadXml(body); } catch (XmlException) { return Results.BadRequest(); }
            string lotId = xml.GetElementsByTagName("lotId")[0]?.InnerText, fab = xml.GetElementsByTagName("fab")[0]?.InnerText;
            codes.TryGetValue((fab ?? "") + "|" + lotId, out var code);
            var answer = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<GetQCCodeByLotIdResponse xmlns=\"http://www.fa-software.com\"><GetQCCodeByLotIdResult>" + SecurityElement.Escape(code ?? "")
                + "</GetQCCodeByLotIdResult></GetQCCodeByLotIdResponse></soap:Body></soap:Envelope>";
            return Results.Text(answer, "text/xml");
        });

        app.Start();
        return app;
    }

    public static void Main(string[] args)
    {
        var url = "http://127.0.0.1:53308";
        for (var i = 0; i + 1 < args.Length; i++) if (args[i] == "--urls") url = args[i + 1];
        Start(url).WaitForShutdown();
    }
}
