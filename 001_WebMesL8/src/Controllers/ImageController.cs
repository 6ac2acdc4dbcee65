/*
 * Both endpoints create a four-character verification image through VerifyTokenHelper, keep its
 * token in the session and return the image bytes as PNG. They use separate session keys, "image"
 * and "recoverImage", so the two flows do not overwrite each other's token.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.IO;
using WebMes_L8.Core;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// 图片相关的API接口
    /// </summary>
    [ApiController]
    public class ImageController : BaseController
    {
        /// <summary>
        /// 获取验证码图片
        /// </summary>
        [HttpGet]
        [Route("api/image/verify")]
        public IActionResult GetVerifyToken()
        {
            string token;
            var memStream = VerifyTokenHelper.Create(out token, 4);
            HttpContext.Session.SetString("image", token);
            var buffer=memStream.GetBuffer();
            return File(buffer, "image/png");
        }


        /// <summary>
        /// 获取验证码图片
        /// </summary>
        [HttpGet]
        [Route("api/image/recover")]
        public IActionResult GetRecoverVerifyToken()
        {
            string token;
            var memStream = VerifyTokenHelper.Create(out token, 4);
            HttpContext.Session.SetString("recoverImage", token);
            var buffer = memStream.GetBuffer();
            return File(buffer, "image/png");
        }

    }
}
