/*
 * Gives API controllers a shared set of reply helpers. Every Success, Failure and raw-byte helper
 * first hands HttpContext to Extensions.CatchPerfWatcher. The JSON helpers then build an object
 * with status 1 for success or 0 for failure, plus msg and optional data. Failure(string,
 * Exception) and the exception-only overloads also log the request path, message, exception type
 * and stack trace, ignoring any logging error. Call and Call<T> run a business delegate and turn
 * its result or exception into one of these replies. The client IP and the decoded bearer token
 * are each worked out once and cached in fields on the controller instance.
 */
using Apewer;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using WebMes_L8.Core;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// API 控制器基类。
    /// </summary>
    public abstract class BaseController : ControllerBase
    {
        /// <summary>
        /// 读取请求正文。
        /// </summary>
        /// <remarks>类型为 byte[]。如果存在请求正文，则返回正文二进制数据；否则返回空字节。</remarks>
        protected byte[] ReadPost()
        {
            // Content-Length is null when the client sent no such header; the loop then ends only
            // when the stream returns 0.
            long? length = Request.ContentLength;
            Stream stream = Request.Body;

            using (MemoryStream output = new MemoryStream())
            {
                long total = 0;
                int read = 0;    // Read bytes.
                byte[] buffer = new byte[1024];

                do
                {
                    // Blocks on the async read and copies at most 1024 bytes per pass. For
                    // example, with Content-Length 2500 and full reads, the passes return 1024,
                    // 1024 and 452 bytes, and the length check ends the loop without a fourth
                    // read.
                    read = stream.ReadAsync(buffer, 0, 1024).Result;
                    if (read < 1)
                        break;  // All data readed.

                    // Write buffer.
                    output.Write(buffer, 0, read);
                    total = total + read;

                    // Read over request length.
                    // 消除因 Kestrel 偶尔发生部分传输，却也无法探测中断而导致无限等待的情况。
                    if (length > 0 && length != null && total >= length)
                        break;
                }
                while (true);

                // An empty or absent body gives an empty array, not null.
                return output.ToArray();
            }
        }

        /// <summary>
        /// Cached result of GetIP; null means not yet computed, so the headers are examined at most
        /// once per controller instance.
        /// </summary>
        private string _ip;
        /// <summary>
        /// 获取客户端 IP 地址。
        /// </summary>
        protected string IP => _ip == null ? _ip = GetIP() : _ip;
        /// <summary>
        /// Picks the client address in order: ali-cdn-real-ip, then real-ip, then the first
        /// non-blank entry of x-forwarded-for, and finally the connection's remote address. Header
        /// values are returned as sent, without checking their form.
        /// </summary>
        private string GetIP()
        {
            string ip = HttpContext.Request.Headers["ali-cdn-real-ip"].FirstOrDefault().ToTrim();
            if (ip.NotEmpty())
                return ip;

            string address = HttpContext.Request.Headers["real-ip"].FirstOrDefault().ToTrim();
            if (address.NotEmpty())
                return address;

            string ips = HttpContext.Request.Headers["x-forwarded-for"].FirstOrDefault().ToTrim();
            if (ips.NotEmpty())
            {
                // Splitting on both commas and spaces turns "A, B" into A, an empty entry and B.
                // The blank is dropped and A, the entry nearest the client, is returned.
                string[] arr = ips.Split(',', ' ');
                string[] lst = arr.Select(x => x.ToTrim()).Where(x => x.NotEmpty()).ToArray();
                if (lst.NotEmpty())
                    return lst[0];
            }

            return HttpContext.Connection.RemoteIpAddress.ToString();
        }

        /// <summary>
        /// 返回表示请求已成功处理的结果。
        /// </summary>
        protected IActionResult Success()
        {
            Extensions.CatchPerfWatcher(HttpContext);
            return new JsonResult(new
            {
                status = 1,
                msg = "",
            });
        }
        /// <summary>
        /// 返回表示请求已成功处理的结果。
        /// </summary>
        protected IActionResult Success(object data)
        {
            Extensions.CatchPerfWatcher(HttpContext);
            return new JsonResult(new
            {
                status = 1,
                msg = "",
                data
            });
        }

        /// <summary>
        /// 返回表示请求已失败的结果。
        /// </summary>
        protected IActionResult Failure(PackDetailResult data)
        {
            // msg carries data.err, while the whole PackDetailResult is still returned under data.
            Extensions.CatchPerfWatcher(HttpContext);
            return new JsonResult(new
            {
                status = 0,
                msg = data.err,
                data
            });
        }

        /// <summary>
        /// msg is always empty here, so any explanation travels only in data.
        /// </summary>
        protected IActionResult Failure(object data)
        {
            Extensions.CatchPerfWatcher(HttpContext);
            return new JsonResult(new
            {
                status = 0,
                msg = "",
                data
            });
        }

        /// <summary>
        /// options is passed to JsonResult as its serializer settings, so this one reply can be
        /// formatted differently from the default.
        /// </summary>
        protected internal IActionResult Success(object data, object options)
        {
            Extensions.CatchPerfWatcher(HttpContext);
            return new JsonResult(new
            {
                status = 1,
                msg = "",
                data
            }, options);
        }

        /// <summary>
        /// Like Success(object), but with a caller-supplied msg next to status 1.
        /// </summary>
        protected internal IActionResult Success(object data, string msg)
        {
            Extensions.CatchPerfWatcher(HttpContext);
            return new JsonResult(new
            {
                status = 1,
                msg = msg,
                data
            });
        }

        /// <summary>
        /// 返回失败的结果。
        /// </summary>
        protected JsonResult Failure(string msg, Exception ex = null)
        {
            Extensions.CatchPerfWatcher(HttpContext);
            // A null or empty msg falls back to the Lang.KH2 text; otherwise msg is trimmed.
            string text = string.IsNullOrEmpty(msg) ? Lang.KH2(20506, "系统错误") : msg.Trim();
            if (ex != null)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    // Adds a full-width colon unless text already ends in one of the listed marks.
                    // So msg "保存失败" with exception message "超时" gives "保存失败：超时", while "保存失败。"
                    // gives "保存失败。超时".
                    if (!"，。！：,.!:".Contains(text[text.Length - 1]))
                        text = text + "：";
                }

                // An exception with an empty Message contributes its full type name instead.
                if (string.IsNullOrEmpty(ex.Message))
                    text += ex.GetType().FullName;
                else
                    text += ex.Message;
            }
            // Any error while logging is swallowed so the reply is still returned. The log records
            // the original msg argument, not the composed text.
            try
            {
                string url = Request.Path.Value;
                string exception = ex == null ? "" : ex.GetType().Name;
                string stackTrace = ex == null ? "" : ex.StackTrace;
                Logger.Write("Failure", url, msg, exception, stackTrace);
            }
            catch { }

            return new JsonResult(new
            {
                status = 0,
                msg = text,
            });
        }

        /// <summary>
        /// Returns msg with an empty data string and writes no log entry.
        /// </summary>
        protected IActionResult Failure(string msg, string msg2)
        {
            Extensions.CatchPerfWatcher(HttpContext);
            return new JsonResult(new
            {
                status = 0,
                msg = msg,
                data = ""
            });
        }

        /// <summary>
        /// 返回失败的结果。
        /// </summary>
        protected JsonResult Failure(Exception ex)
        {
            Extensions.CatchPerfWatcher(HttpContext);
            // A null exception, or one whose trimmed message is empty, falls back to Failure(),
            // which returns generic text and logs nothing.
            if (ex == null)
                return Failure();

            string message = ex.Message.ToTrim();
            if (message.IsEmpty())
                return Failure();

            try
            {
                string url = Request.Path.Value;
                string exception = ex == null ? "" : ex.GetType().Name;
                string stackTrace = ex == null ? "" : ex.StackTrace;
                Logger.Write("Failure", url, message, exception, stackTrace);
            }
            catch { }

            // Unlike the overload below, this reply has no data field.
            return new JsonResult(new
            {
                status = 0,
                msg = message,
            });
        }
        /// <summary>
        /// 返回失败的结果。
        /// </summary>
        protected JsonResult Failure(Exception ex, string msg2)
        {
            // Same as Failure(Exception), except the reply also carries an empty data string.
            Extensions.CatchPerfWatcher(HttpContext);
            if (ex == null)
                return Failure();

            string message = ex.Message.ToTrim();
            if (message.IsEmpty())
                return Failure();

            try
            {
                string url = Request.Path.Value;
                string exception = ex == null ? "" : ex.GetType().Name;
                string stackTrace = ex == null ? "" : ex.StackTrace;
                Logger.Write("Failure", url, message, exception, stackTrace);
            }
            catch { }

            return new JsonResult(new
            {
                status = 0,
                msg = message,
                data = ""
            });
        }

        /// <summary>
        /// 返回失败的结果。
        /// </summary>
        protected JsonResult Failure()
        {
            // Generic failure with fixed Lang.KH2 text; it is the fallback when an exception has
            // nothing to show.
            Extensions.CatchPerfWatcher(HttpContext);
            return new JsonResult(new
            {
                status = 0,
                msg = Lang.KH2(130662, "后台异常"),
            });
        }

        /// <summary>
        /// 获取表示原始数据的操作结果（200）。
        /// </summary>
        protected IActionResult BytesResult(byte[] bytes, string contentType = "application/octet-stream", string attachment = null)
        {
            // The status stays at its default 200, since RawResult never sets one. A non-empty
            // attachment adds a Content-Disposition header so the bytes are offered as a download.
            Extensions.CatchPerfWatcher(HttpContext);
            return new RawResult(bytes, contentType, attachment);
        }

        protected IActionResult TextResult(string text, string contentType = "text/plain; charset=utf-8")
        {
            Extensions.CatchPerfWatcher(HttpContext);
            // Encodes text as UTF-8 and sends it as a raw result with no attachment name.
            return new RawResult(Encoding.UTF8.GetBytes(text), contentType, null);
        }
        /// <summary>
        /// Writes a byte array straight to the response body, bypassing the output formatters that
        /// JsonResult uses.
        /// </summary>
        class RawResult : IActionResult
        {
            byte[] _bytes;
            string _type;
            string _attach;

            public RawResult(byte[] bytes, string contentType, string attachment = null)
            {
                _bytes = bytes;
                // A null or empty content type becomes application/octet-stream, so _type is never
                // empty and the check in ExecuteResultAsync always passes.
                _type = string.IsNullOrEmpty(contentType) ? "application/octet-stream" : contentType;
                _attach = attachment;
            }

            public Task ExecuteResultAsync(ActionContext context)
            {
                HttpResponse response = context.HttpContext.Response;
                if (!string.IsNullOrEmpty(_type))
                    response.Headers.Add("Content-Type", _type);
                if (!string.IsNullOrEmpty(_attach))
                    response.Headers.Add("Content-Disposition", "attachment; filename=" + _attach.EncodeUrl());

                // Null or empty content still sends the headers, with Content-Length 0 and no
                // body.
                if (_bytes == null || _bytes.Length < 1)
                {
                    response.ContentLength = 0;
                    return Task.CompletedTask;
                }

                // Content-Length is set before the body is written, so it matches the exact byte
                // count.
                response.ContentLength = _bytes.Length;
                return response.Body.WriteAsync(_bytes, 0, _bytes.Length);
            }
        }

        /// <summary>
        /// Decoded token, cached for the rest of the instance's lifetime once GetJwt succeeds.
        /// </summary>
        private JwtModel _jwt;
        private JwtModel GetJwt()
        {
            if (_jwt == null)
            {
                // Strips the "Bearer " prefix from the Authorization header. The model is stored
                // only when the token is non-empty and JwtHelper.GetJwtDecode reports success.
                string bearer = HttpContext.Request.Headers["Authorization"].FirstOrDefault()?.Replace("Bearer ", "");
                if (bearer.NotEmpty() &&
                    JwtHelper.GetJwtDecode(bearer, out JwtModel jwt))
                    _jwt = jwt;
            }

            // If decoding did not succeed, this throws UnauthorizedException instead of returning
            // null, so reading UserName requires a valid token.
            if (_jwt == null)
                throw new UnauthorizedException();

            return _jwt;
        }

        private string _nick;
        protected string UserName => GetJwt()?.Name ?? "";

        /// <summary>
        /// 调用业务方法。
        /// </summary>
        protected IActionResult Call(Func<string> func)
        {
            // A null delegate becomes a failure reply instead of an exception.
            if (func == null)
                return Failure("没有指定 func 参数。");

            try
            {
                // An empty string from the delegate means success; any other text is the failure
                // message. That text goes to Failure(string, Exception), the overload chosen for a
                // single string argument, so it is logged.
                string error = func();
                if (error.IsEmpty())
                    return Success();

                else
                    return Failure(error);
            }

            catch (Exception e)
            {
                // Only one level of InnerException is unwrapped. Only the message is passed on, so
                // the log has no exception type or stack trace.
                Exception inner = e.InnerException ?? e;
                return Failure(inner.Message);
            }
        }
        /// <summary>
        /// 调用业务方法。
        /// </summary>
        protected IActionResult Call<T>(Func<T> func) where T : class
        {
            if (func == null)
                return Failure("没有指定 func 参数。");

            try
            {
                // Whatever the delegate returns, null included, becomes a success reply with that
                // value under data.
                T data = func();
                return Success(data);
            }

            catch (Exception e)
            {
                Exception inner = e.InnerException ?? e;
                return Failure(inner.Message);
            }
        }
    }
}
