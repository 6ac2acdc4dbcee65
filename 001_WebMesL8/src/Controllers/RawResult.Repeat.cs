/*
 * Builds an MVC action result that writes a raw byte array straight to the HTTP response, with
 * Content-Type, an optional attachment Content-Disposition and Content-Length headers. The static
 * Bytes and Text helpers create instances, and Text encodes the string as UTF-8 first; the
 * framework then calls ExecuteResultAsync to send the headers and body.
 */
using System.Text;
using System.Threading.Tasks;
using Apewer;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Microsoft.AspNetCore.Mvc;

namespace WebMes_L8.Controllers
{
    /// <summary>
    ///   快速生成 HTTP 应答。
    /// </summary>
    public class RawResult : IActionResult
    {
        private byte[] _bytes;
        private string _type;
        private string _attach;

        /// <summary>
        ///    实例化 Raw 对象。
        /// </summary>
        /// <param name="bytes"> 二进制内容。 </param>
        /// <param name="contentType"> MIME 类型。 </param>
        /// <param name="attachment"> 附件的文件名。 </param>
        public RawResult(byte[] bytes, string contentType, string attachment = null)
        {
            _bytes = bytes;
            // A null or empty type falls back to octet-stream, so the header check in
            // ExecuteResultAsync always passes.
            _type = string.IsNullOrEmpty(contentType) ? "application/octet-stream" : contentType;
            _attach = attachment;
        }

        public  Task ExecuteResultAsync(ActionContext context)
        {
            var response = context.HttpContext.Response;
            if (!string.IsNullOrEmpty(_type))
            {
                response.Headers.Add("Content-Type", _type);
            }

            if (!string.IsNullOrEmpty(_attach))
            {
                // The file name goes through EncodeUrl before it is placed in the header value.
                response.Headers.Add("Content-Disposition", $"attachment; filename={_attach.EncodeUrl()}");
            }

            // A null or empty body sends Content-Length 0 and writes nothing.
            if (_bytes == null || _bytes.Length < 1)
            {
                response.ContentLength = 0;
                return Task.CompletedTask;
            }

            // The length is set before writing so that it matches the body.
            response.ContentLength = _bytes.Length;
            return response.Body.WriteAsync(_bytes, 0, _bytes.Length);
        }

        /// <summary>
        ///    生成字节数组应答。
        /// </summary>
        public static IActionResult Bytes(byte[] bytes, string contentType = "application/octet-stream",
            string attachment = null)
        {
            return new RawResult(bytes, contentType, attachment);
        }

        /// <summary>
        ///    生成文本应答。
        /// </summary>
        public static IActionResult Text(string text, string contentType = "text/plain; charset=utf-8")
        {
            // A null text makes GetBytes throw.
            var bytes = Encoding.UTF8.GetBytes(text);
            return new RawResult(bytes, contentType, null);
        }
    }
}
