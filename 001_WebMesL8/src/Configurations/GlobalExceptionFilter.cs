/*
 * Catches exceptions thrown from MVC actions and replies with JSON carrying status 0, the trimmed
 * message and the exception type name, set as the action result. It then writes the message and
 * stack trace through Logger.
 */
using System;
using System.Linq;
using Apewer;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;
using WebMes_L8.Controllers;

namespace WebMes_L8.Configurations
{
    /// <summary>
    /// 全局异常处理
    /// </summary>
    public class GlobalExceptionFilter:IExceptionFilter
    {
        private readonly ILogger<GlobalExceptionFilter> _logger;

        public GlobalExceptionFilter(ILogger<GlobalExceptionFilter> logger)
        {
            _logger = logger;
        }

        public void OnException(ExceptionContext context)
        {
            Exception exception = context.Exception;
            string typeName = exception.GetType().Name;
            string errorMessange = exception.Message.ToTrim();

            // A blank message falls back to the type name, so msg always has text.
            if (errorMessange.IsEmpty())
            {
                errorMessange = exception.GetType().Name;
            }

            // Splitting on both CR and LF leaves empty entries between CRLF pairs, which the
            // filter drops before the lines are rejoined.
            string[] stackString = exception.StackTrace?.Split('\r','\n').Where(x=>x.NotEmpty()).ToArray();
            
            var reply = new
            {
                status = 0,
                msg = errorMessange,
                ex = new { type = typeName }
            };
        
            string json = Json.SerializeObject(reply, null, false, null);
            context.Result = RawResult.Text(json, "application/json");
            
            Logger.Write("GlobalEx", exception.GetType().Name, errorMessange, "StackTrace\r\n" + stackString.Join("\r\n"));
        }
    }
}
