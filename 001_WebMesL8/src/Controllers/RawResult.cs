/*
 * Implements an IActionResult that writes a byte array straight to the HTTP response, bypassing
 * the ResponseModel wrapper used elsewhere. The constructor fixes the content type, falling back
 * to application/octet-stream, and an optional attachment name. ExecuteResultAsync then writes
 * Content-Type, an attachment Content-Disposition when a name is given, Content-Length, and the
 * body. The static Bytes and Text helpers build instances, with Text UTF-8-encoding a string
 * first.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.Net.Http.Headers;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// 原始响应，不包含 ResponseModel 结构。
    /// </summary>
    public class RawResult : IActionResult
    {
        private byte[] _bytes;
        private string _type;
        private string _attach;

        /// <summary>
        /// 初始化新的实例。
        /// </summary>
        /// <param name="bytes">要写入响应的字节。</param>
        /// <param name="contentType">内容类型。</param>
        /// <param name="attachment">指示浏览器显示文件对话框，并获取文件名。</param>
        public RawResult(byte[] bytes, string contentType, string attachment = null)
        {
            this._bytes = bytes;
            // A null or empty content type becomes application/octet-stream, so the header below
            // is always written.
            this._type = string.IsNullOrEmpty(contentType) ? "application/octet-stream" : contentType;
            this._attach = attachment;
        }

        /// <summary>
        /// 写入响应流。
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public Task ExecuteResultAsync(ActionContext context)
        {
            var response = context.HttpContext.Response;
            if (!string.IsNullOrEmpty(this._type))
            {
                response.Headers.Add("Content-Type", this._type);
            }

            if (!string.IsNullOrEmpty(this._attach))
            {
                // The file name is URL-encoded before it is placed in the header, so names with
                // spaces or non-ASCII characters stay within one header value.
                response.Headers.Add("Content-Disposition", "attachment; filename=" + this._attach.EncodeUrl());
            }

            // A null or empty array sends a zero-length response with headers only and never
            // touches the body stream.
            if (this._bytes == null || this._bytes.Length < 1)
            {
                response.ContentLength = 0;
                return Task.CompletedTask;
            }

            // Content-Length is set to the exact array length before the single write, so the
            // client knows the body size in advance.
            response.ContentLength = this._bytes.Length;
            return response.Body.WriteAsync(this._bytes, 0, this._bytes.Length);
        }

        /// <summary>
        /// 获取原始响应。
        /// </summary>
        /// <param name="bytes">要写入响应的字节数组</param>
        /// <param name="contentType">http返回信息要包含的数据类型</param>
        /// <param name="attachment">指示浏览器显示文件对话框，并获取文件名。</param>
        public static IActionResult Bytes(byte[] bytes, string contentType = "application/octet-stream", string attachment = null)
        {
            return new RawResult(bytes, contentType, attachment);
        }

        public static IActionResult Text(string text, string contentType = "text/plain; charset=utf-8")
        {
            // The default content type declares UTF-8, matching the encoding used to turn the text
            // into bytes.
            return new RawResult(global::System.Text.Encoding.UTF8.GetBytes(text), contentType);
        }
    }
}
