/*
 * Serves system endpoints: a snapshot of the server clock and system variables as JSON text, and a
 * data dictionary built by reflection over the loaded assemblies, rendered as Markdown, HTML or
 * JSON depending on the requested format.
 */
using Apewer;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Web;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Controllers
{
    [ApiController]
    public partial class ProgramController : BaseController // 系统程序
    {
        // Route: API
        [HttpGet, Route("api/program")]
        public IActionResult Program()
        {

            Json json = Json.NewObject();
            // The clock is formatted with Lucid, and the system variables come pre-serialized from
            // Config.SysVarsJson.
            json.SetProperty("clock", DateTime.Now.Lucid());
            json.SetProperty("sysvars", Config.SysVarsJson());

            return TextResult(json.ToString(true), "text/json");

        }
        [HttpGet, Route("api/program/data-dict")]
        public IActionResult DataDict(string format)
        {
            // Only types under these four namespaces go into the dictionary, whichever assemblies
            // are loaded.
            string[] namespaces = new string[] { "mes_auth", "mes_level2_iface", "mes_level4_iface", "mes_main" };
            var dict = One.DataDictionary.Service.Generate(AppDomain.CurrentDomain.GetAssemblies(), namespaces);

            // "md" and "markdown" both give Markdown with CRLF line breaks, "html" gives HTML, and
            // any other value falls back to the dictionary serialized as JSON.
            switch (format.Lower())
            {
                case "md":
                case "markdown":
                    string md = dict.ToMarkdown("\r\n");
                    return this.TextResult(md, "text/plain; charset=utf-8");
                case "html":
                    string html = dict.ToHtml();
                    return TextResult(html, "text/html; charset=utf-8");
                default:
                    return new JsonResult(dict);
            }
   
        }
    }

}
