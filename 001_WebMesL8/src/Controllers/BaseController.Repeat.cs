/*
 * Shared base for the API controllers: it reads raw request bodies, resolves the client address
 * from proxy headers, decodes the caller's JWT, and builds responses as either a JSON envelope
 * with ok set to 1 or 0, a msg and optional data, or a raw byte payload. Each response helper
 * calls HttpContext.CatchPerfWatcher before building its result. Several Failure overloads also
 * log the request path and error details to Apewer.Logger, ignoring any logging error. The client
 * address and decoded token are cached in fields, so each is worked out at most once per
 * controller instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers
{
    public abstract class BaseController : ControllerBase
    {
        /// <summary>
        /// Copies the request body into memory in 1 KB chunks and returns it as one array, stopping
        /// at end of stream or once the declared ContentLength has been reached.
        /// </summary>
        protected byte[] ReadPost()
        {
            var len = Request.ContentLength;
            var stream = Request.Body;
            using var ms = new MemoryStream();
            var overflow = 0L;
            var readLength = 0;
            var bytes = new byte[1024];
            while (true)
            {
                readLength = stream.ReadAsync(bytes, 0, 1024).Result;
                if (readLength < 1) break;
                ms.Write(bytes, 0, readLength);
                overflow += readLength;
                // When ContentLength is null or zero this check never stops the loop, so the body
                // is read until the stream ends. With a length of 2500 the chunks are 1024, 1024
                // and 452, and the total then equals 2500, so no further read is attempted.
                if (len > 0 && overflow >= len) break;
            }
            return ms.ToArray();
        }

        string _ip;
        protected string IP
        {
            get
            {
                // The lookup runs on first access only and later reads reuse the stored value.
                if (_ip == null) _ip = GetIP();
                return _ip;
            }
        }
        /// <summary>
        /// 获取客户端真实 IP 地址。
        /// </summary>  
        private string GetIP()
        {
            // Headers are tried in a fixed order, and the first non-empty one wins:
            // ali-cdn-real-ip, then real-ip, then x-forwarded-for.
            var z = HttpContext.Request.Headers["ali-cdn-real-ip"].FirstOrDefault().ToTrim();
            if (z.NotEmpty()) return z;
            z = HttpContext.Request.Headers["real-ip"].FirstOrDefault().ToTrim();
            if (z.NotEmpty()) return z;
            z = HttpContext.Request.Headers["x-forwarded-for"].FirstOrDefault().ToTrim();
            if (z.NotEmpty())
            {
                var zz = z.Split(',', ' ').Select(x => x.ToTrim()).Where(x => x.NotEmpty()).ToArray();
                if (zz.NotEmpty()) return zz[0];
            }
            // With no usable header, the address of the direct connection is used.
            return HttpContext.Connection.RemoteIpAddress.ToString();
        }


        /// <summary>
        /// 返回请求处理成功的 JSON 结果。
        /// </summary>
        protected IActionResult Success()
        {
            HttpContext.CatchPerfWatcher();
            return new JsonResult(new { ok = 1, msg = "" });
        }
        protected IActionResult Success(object data)
        {
            HttpContext.CatchPerfWatcher();
            return new JsonResult(new { ok = 1, msg = "", data = data });
        }
        protected IActionResult Failure(PackDetailResult data)
        {
            HttpContext.CatchPerfWatcher();
            return new JsonResult(new { ok = 0, msg = data.err, data = data });
        }
        protected IActionResult Failure(object data)
        {
            HttpContext.CatchPerfWatcher();
            return new JsonResult(new { ok = 0, msg = "", data = data });
        }
        /// <summary>
        /// 返回请求处理成功的 JSON 结果。
        /// </summary>
        protected internal IActionResult Success(object data, object options)
        {
            HttpContext.CatchPerfWatcher();
            return new JsonResult(new { ok = 1, msg = "", data = data }, options);
        }

        /// <summary>
        /// 返回请求处理成功的 JSON 结果。
        /// </summary>
        protected internal IActionResult Success(object data, string msg)
        {
            HttpContext.CatchPerfWatcher();
            return new JsonResult(new { ok = 1, msg = msg, data = data });
        }


        /// <summary>
        /// 返回请求处理失败的 JSON 结果。
        /// </summary>
        protected JsonResult Failure(string msg, Exception ex = null)
        {
            HttpContext.CatchPerfWatcher();

            // An empty or null msg falls back to the Lang.KH2 lookup; otherwise the trimmed msg is
            // used.
            var message = string.IsNullOrEmpty(msg) ? Lang.KH2(20506, "系统错误") : msg.Trim(); // 系统错误
            if (ex != null)
            {
                // A full-width colon is inserted only when the message does not already end in
                // punctuation, so "保存失败" with an exception message "x" becomes "保存失败：x", while
                // "保存失败：" gains no second colon.
                if (!string.IsNullOrEmpty(message) && !"，。！：,.!:".Contains(message[message.Length - 1]))
                    message += "：";
                // An exception with an empty message contributes its full type name instead.
                if (string.IsNullOrEmpty(ex.Message)) message += ex.GetType().FullName;
                else message += ex.Message;
            }
            try
            {
                var path = Request.Path.Value;
                var name = ex == null ? "" : ex.GetType().Name;
                var trace = ex == null ? "" : ex.StackTrace;
                // The log receives the caller's original msg, not the composed message, along with
                // the exception's type name and stack trace when present.
                Apewer.Logger.Write("Failure", path, msg, name, trace);
            }
            catch { }
            return new JsonResult(new { ok = 0, msg = message });
        }
        protected IActionResult Failure(string msg, string msg2)
        {
            HttpContext.CatchPerfWatcher();
            return new JsonResult(new { ok = 0, msg = msg, data = "" });
        }
        protected JsonResult Failure(Exception ex)
        {
            HttpContext.CatchPerfWatcher();
            // A null exception or one whose trimmed message is empty produces the generic
            // parameterless failure envelope and skips logging.
            if (ex == null) return Failure();

            var message = ex.Message.ToTrim();
            if (message.IsEmpty())
                return Failure();

            try
            {
                var path = Request.Path.Value;
                var name = ex == null ? "" : ex.GetType().Name;
                var trace = ex == null ? "" : ex.StackTrace;
                Apewer.Logger.Write("Failure", path, message, name, trace);
            }
            catch { }
            return new JsonResult(new { ok = 0, msg = message });
        }
        protected JsonResult Failure(Exception ex, string msg2)
        {
            HttpContext.CatchPerfWatcher();
            if (ex == null) return Failure();

            var message = ex.Message.ToTrim();
            if (message.IsEmpty())
                return Failure();

            try
            {
                var path = Request.Path.Value;
                var name = ex == null ? "" : ex.GetType().Name;
                var trace = ex == null ? "" : ex.StackTrace;
                Apewer.Logger.Write("Failure", path, message, name, trace);
            }
            catch { }
            return new JsonResult(new { ok = 0, msg = message, data = "" });
        }
        protected JsonResult Failure()
        {
            HttpContext.CatchPerfWatcher();
            return new JsonResult(new { ok = 0, msg = Lang.KH2(130662, "后台异常") });
        }

        protected IActionResult BytesResult(byte[] bytes, string contentType = "application/octet-stream", string attachment = null)
        {
            HttpContext.CatchPerfWatcher();
            return new RawResult(bytes, contentType, attachment);
        }
        protected IActionResult TextResult(string text, string contentType = "text/plain; charset=utf-8")
        {
            HttpContext.CatchPerfWatcher();
            return new RawResult(Encoding.UTF8.GetBytes(text), contentType);
        }

        // API：从请求的 JWT 中提取用户名。
        JwtModel _jwt;
        JwtModel GetJwt()
        {
            if (_jwt == null)
            {
                // The "Bearer " prefix is removed before decoding, and the model is cached only
                // when decoding succeeds, so a failed attempt is retried on the next call.
                var auth = HttpContext.Request.Headers["Authorization"].FirstOrDefault()?.Replace("Bearer ", "");
                if (auth.NotEmpty() && Core.JwtHelper.GetJwtDecode(auth, out JwtModel jm)) _jwt = jm;
            }
            // A missing or undecodable token surfaces as UnauthorizedException rather than a null
            // model.
            if (_jwt == null) throw new UnauthorizedException();
            return _jwt;
        }
        protected string UserName => GetJwt()?.Name ?? "";

        string _nick;
        protected IActionResult Call(Func<string> func)
        {
            if (func == null) return Failure("没有指定 func 参数。");
            try
            {
                var rt = func.Invoke();
                // The delegate's string is treated as an error message: empty means success, and
                // any text becomes a failure envelope carrying that text.
                if (rt.IsEmpty()) return Success();
                return Failure(rt);
            }
            catch (Exception ex)
            {
                // The inner exception's message is preferred, so errors wrapped by reflection or
                // task machinery report their underlying cause.
                var exx = ex.InnerException ?? ex;
                return Failure(exx.Message);
            }
        }

        protected IActionResult Call<T>(Func<T> func) where T : class
        {
            if (func == null) return Failure("没有指定 func 参数。");
            try
            {
                var rt = func.Invoke();
                // Whatever the delegate returns, including null, is sent as the data of a success
                // envelope.
                return Success(rt);
            }
            catch (Exception ex)
            {
                var exx = ex.InnerException ?? ex;
                return Failure(exx.Message);
            }
        }


        /// <summary>
        /// Writes a byte array straight to the response with a content type and an optional
        /// download file name, bypassing JSON serialization.
        /// </summary>
        class RawResult : IActionResult
        {
            byte[] _bytes;
            string _type;
            string _attach;

            public RawResult(byte[] bytes, string contentType, string attachment = null)
            {
                _bytes = bytes;
                // An empty or null content type defaults to application/octet-stream, so the
                // Content-Type header is always written.
                _type = string.IsNullOrEmpty(contentType) ? "application/octet-stream" : contentType;
                _attach = attachment;
            }

            public Task ExecuteResultAsync(ActionContext context)
            {
                var writer = context.HttpContext.Response;
                if (!string.IsNullOrEmpty(_type)) writer.Headers.Add("Content-Type", _type);
                // The file name is URL-encoded before it goes into the Content-Disposition header.
                if (!string.IsNullOrEmpty(_attach)) writer.Headers.Add("Content-Disposition", "attachment; filename=" + _attach.EncodeUrl());
                // A null or empty payload sends a zero-length body and completes without touching
                // the response stream.
                if (_bytes == null || _bytes.Length < 1)
                {
                    writer.ContentLength = 0;
                    return Task.CompletedTask;
                }
                writer.ContentLength = _bytes.Length;
                return writer.Body.WriteAsync(_bytes, 0, _bytes.Length);
            }
        }
    }
}
