/*
 * Exposes two GET endpoints for the main MES database: one lists the statements now running and
 * one ends a session by id. Each request opens its own disposable handle from Config.MesMain and
 * releases it once the reply is built.
 */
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
    public partial class ProgramController : BaseController
    {
        // GET: api/program/cpu

        /// <summary>
        ///   获取执行中的语句。
        /// </summary>
        /// <returns> SqlWatcher.ExecutingStatement[]。 </returns>
        [HttpGet]
        [Route("api/program/cpu")]
        public IActionResult Cpu()
        {
            using (var mes = Config.MesMain())
            {
                var array = SqlWatcher.QueryExecutingStatement(mes);
                // Wrapping the result in an anonymous object puts the statements under the
                // property name array in the payload.
                return Success(new { array });
            }
        }

        // GET: api/program/kill

        /// <summary>
        ///   结束 SQL 语句的执行。
        /// </summary>
        /// <param name="sid"> 对应 SQL Server 的 session_id。 </param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/program/kill")]
        public IActionResult Kill(long sid)
        {
            // A sid of zero or below opens no connection and falls through to Failure.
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
