/*
 * An MVC exception filter that logs an action's exception and replaces the response with a JSON
 * body. It reads the request path and uses the exception type name when the message is empty. It
 * splits the stack trace into non-empty lines and writes the entry through Logger.Write, not the
 * injected logger. It then sets context.Result to a JSON text result holding BizCode 0, the
 * message, and the type name with the trimmed stack lines.
 */
using Apewer;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using WebMes_L8.Controllers;
using WebMes_L8.Infrastructure.Enums;
using WebMes_L8.Infrastructure.SystemVariables;

namespace WebMes_L8.Configurations
{
    public class GlobalExceptionFilter : IExceptionFilter
    {
        private readonly ILogger<GlobalExceptionFilter> _logger;
        public GlobalExceptionFilter(ILogger<GlobalExceptionFilter> logger)
        {
            _logger = logger;
        }
        public void OnException(ExceptionContext context)
        {
            var exception = context.Exception;
            string path = "";
            // The path lookup is wrapped so that a failure there still lets the error response be
            // built.
            try { path = context?.HttpContext?.Request?.Path.Value; } catch { }

            var name = exception.GetType().Name;

            var message = exception.Message.ToTrim();
            if (message.IsEmpty()) message = exception.GetType().Name;

            var stack = exception.StackTrace?.Split('\r', '\n').Where(x => x.NotEmpty()).ToArray();
            var items = stack.Select(x => x.ToTrim()).Where(x => x.NotEmpty()).ToArray();
            // The log gets the untrimmed lines joined with CRLF, while items keeps the trimmed
            // lines for the client.
            var st = stack.Join("\r\n");
            Logger.Write("GlobalEx", path, exception.GetType().Name, message, $"StackTrace\r\n{st}");

            var error = new { BizCode = 0, Message = message, Error = new { name, items } };
            var content = Json.SerializeObject(error);

            context.Result = RawResult.Text(content, "application/json");

        }
    }
}
