using System;
using System.Collections.Generic;
using Apewer;
using Apewer.Source;
using One.DataDictionary;
using WebMes_L8.Configurations;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Extensions = global::Extensions;

namespace WebMes_L8.Controllers
{
    /// <summary>
    ///   状态查询与控制器。
    /// </summary>
    [ApiController]
    public class ProgramController : BaseController
    {
        [HttpGet]
        [Route("api/program")]
        public IActionResult Program()
        {
            var result = Apewer.Json.NewObject();
            result.SetProperty("clock", Extensions.Lucid(DateTime.Now, true, true, true, true));
            result.SetProperty("sysvars", Config.SysVarsJson());
            return TextResult(result.ToString(true), "text/json");
        }

        /// <summary>
        ///   获取数据字典。
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/program/data-dict")]
        public IActionResult DataDict(string format)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            var namespaces = new[] { "mes_auth", "mes_level2_iface", "mes_level4_iface", "mes_main" };
            Dictionary dictionary = One.DataDictionary.Service.Generate(assemblies, namespaces);
            switch (format.Lower())
            {
                case "md":
                case "markdown":
                    var md = dictionary.ToMarkdown("\r\n");
                    return TextResult(md, "text/plain; charset=utf-8");
                case "html":
                    var html = dictionary.ToHtml(true);
                    return TextResult(html, "text/html; charset=utf-8");
                default:
                    return new Microsoft.AspNetCore.Mvc.JsonResult(dictionary);
            }
        }

        // GET: api/program/cpu

        /// <summary>
        ///   获取执行中的语句。
        /// </summary>
        /// <returns> SqlWatcher.ExecutingStatement[]。 </returns>
        [Open]
        [HttpGet]
        [Route("api/program/cpu")]
        public IActionResult Cpu()
        {
            using (var mes = Config.MesMain())
            {
                var array = SqlWatcher.QueryExecutingStatement(mes);
                return Success(new { array });
            }
        }

        // GET: api/program/kill

        /// <summary>
        ///   结束 SQL 语句的执行。
        /// </summary>
        /// <param name="sid"> 对应 SQL Server 的 session_id。 </param>
        /// <returns></returns>
        [Open]
        [HttpGet]
        [Route("api/program/kill")]
        public IActionResult Kill(long sid)
        {
            if (sid > 0)
            {
                using (var mes = Config.MesMain())
                {
                    SqlWatcher.KillSession(mes, sid);
                    return Success();
                }
            }

            return Failure();
        }
    }
}
