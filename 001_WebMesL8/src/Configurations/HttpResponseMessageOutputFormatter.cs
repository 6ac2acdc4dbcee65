using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Formatters;

namespace WebMes_L8.Configurations
{
    /// <summary>
    /// Writes an HttpResponseMessage that an action returns (the file downloads of BomController and
    /// QualityController) as the reply itself: its status, headers and content, instead of serialising the
    /// message object as JSON.
    /// </summary>
    public class HttpResponseMessageOutputFormatter : IOutputFormatter
    {
        public bool CanWriteResult(OutputFormatterCanWriteContext context) => context.Object is HttpResponseMessage;

        public async Task WriteAsync(OutputFormatterWriteContext context)
        {
            var message = (HttpResponseMessage)context.Object;
            var response = context.HttpContext.Response;
            response.StatusCode = (int)message.StatusCode;
            foreach (var header in message.Headers)
                response.Headers[header.Key] = header.Value.ToArray();
            if (message.Content == null) return;
            foreach (var header in message.Content.Headers)
                response.Headers[header.Key] = header.Value.ToArray();
            await message.Content.CopyToAsync(response.Body);
        }
    }
}
