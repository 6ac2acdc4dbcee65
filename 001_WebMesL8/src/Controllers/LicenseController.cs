/*
 * Exposes the licensing workflow over HTTP. A client gets a request string from GenerateRequest,
 * enrolls the device with a remark and uploads the certificate text. It can then list certificates
 * and valid functions, or read a login notice about the remaining validity. Every action passes
 * straight through to static LicenseService members and wraps the result in a Success or Failure
 * response, and the controller keeps no state of its own.
 */
using Apewer;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using One;
using One.MesPortal.License;
using System;
using System.Text;
using WebMes_L8.Application.Services.Service;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// 系统许可证。
    /// </summary>
    [ApiController]
    public class LicenseController : BaseController
    {
        #region 许可证

        /// <summary>
        /// 生成许可证请求 JSON 信息。
        /// </summary>
        [Open, HttpGet, HttpPost]
        [Route("api/License/GenerateRequest")]
        public IActionResult GenerateRequest()
        {
            string certRequest = LicenseService.GenerateLicenseRequest();
            return Success(new
            {
                request = certRequest,
            });
        }

        /// <summary>
        /// 登记此设备，以获得授权码。
        /// </summary>
        /// <param name="remark">备注。</param>
        [Open, HttpGet, Route("api/License/Enroll")]
        public IActionResult Enroll(string remark)
        {
            // EnrollRequest reports failure by returning an exception rather than throwing it;
            // null means the enrollment went through.
            var exception = LicenseService.EnrollRequest(remark);
            if (exception == null)
            {
                return Success();
            }
            else
            {
                // The failure text puts the exception type name in angle brackets before its
                // message, e.g. "<IOException> ...".
                return Failure($"<{exception.GetType().Name}> {exception.Message}");
            }
        }

        /// <summary>
        /// 登记此设备，以获得授权码。
        /// </summary>
        /// <param name="request">请求参数对象。</param>
        [Open, HttpPost, Route("api/License/Enroll")]
        public IActionResult Enroll(EnrollRequest request)
        {
            // The POST form only unwraps the body; a null request becomes a null remark handed to
            // the GET overload.
            return Enroll(request?.Remark);
        }

        /// <summary>
        /// 上传许可。
        /// </summary>
        [Open, HttpPost]
        [Route("api/License/UploadCert")]
        public IActionResult UploadCert()
        {
            // The raw request body is decoded as UTF-8 and passed to AddCert as certificate text.
            LicenseService.AddCert(Encoding.UTF8.GetString(ReadPost()));
            return Success();
        }

        /// <summary>
        /// 列出许可证。
        /// </summary>
        [Open, HttpGet, HttpPost]
        [Route("api/License/ListCert")]
        public IActionResult ListCert()
        {
            return Success(LicenseService.ListCert(false));
        }

        /// <summary>
        /// 列出有效的功能及有效期。
        /// </summary>
        [Open, HttpGet, HttpPost]
        [Route("api/License/ListValidFunction")]
        public IActionResult ListValidFunction()
        {
            return Success(LicenseService.ListValidFunction());
        }

        /// <summary>
        /// 获取登录通知信息。
        /// </summary>
        [Open, HttpGet, HttpPost]
        [Route("api/License/GetLogInMessage")]
        public IActionResult GetLogInMessage()
        {
            // The LogIn certificate is tested directly as a condition, and ValidTo is read only
            // when it tests true; the remaining time then picks one of four outcomes.
            var lic = LicenseService.LogIn;
            if (lic)
            {
                var span = lic.ValidTo - DateTime.Now;
                // More than 30 days left gives no notice and falls through to the plain Success at
                // the end.
                if (span.TotalDays > 30)
                {
                }
                else if (span.TotalDays > 2)
                {
                    // Days are floored, so 10.7 days left shows 10. Between 1 and 2 days left,
                    // e.g. 1.5 days, drops to the hours branch and shows 36.
                    var days = Math.Floor(span.TotalDays);
                    return Success(null, Lang.First2(21580, "系统许可有效期剩余 {0} 天", days.ToString()));
                }
                else if (span.TotalHours > 1)
                {
                    var hours = Math.Floor(span.TotalHours);
                    return Success(null, Lang.First2(21579, "系统许可有效期剩余 {0} 小时", hours.ToString()));
                }
                else
                {
                    // One hour or less, including a ValidTo already in the past, reports the
                    // license as expired.
                    return Success(null, Lang.First2(21578, "系统许可已到期"));
                }
            }
            else
            {
                // 未获取到有效的证书。
                return Success(null, Lang.First2(21577, "系统许可已过期"));
            }
            return Success();
        }

        #endregion


        #region 请求模型

        /// <summary>
        /// <c>Enroll</c> 方法的请求参数对象。
        /// </summary>
        public class EnrollRequest
        {
            /// <summary>
            /// 备注。
            /// </summary>
            public string Remark { get; set; }
        }

        #endregion

    }
}
