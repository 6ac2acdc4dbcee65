/*
 * Handles two upload endpoints. UploadExcel accepts a spreadsheet of up to 8 MB, checks its
 * extension, loads the first worksheet with EPPlus and walks its cells from the second row on.
 * UploadFile writes an uploaded image to a path taken from the form field url, after confining
 * that path to the application base directory and checking the image extension.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Net.Http.Headers;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Core;

namespace WebMes_L8.Controllers
{
    [ApiController]
    public class FileController : BaseController
    {

        private readonly ILogger<FileController> _logger;
        private readonly IWebHostEnvironment _hostingEnv;

        public FileController(ILogger<FileController> logger,
            IWebHostEnvironment hostingEnv)
        {
            _logger = logger;
            _hostingEnv = hostingEnv;
        }

        [HttpPost]
        [Route("api/file/uploadExcel")]
        public IActionResult UploadExcel()
        {
            try
            {
                // With no file in the form this index throws, and the catch block turns that into
                // a failure response.
                var file = HttpContext.Request.Form.Files[0];
                if (null == file)
                {
                    return Failure("上传文件不存在"); ;
                }

                //文件大小不能超过8M
                if (file.Length > 1024 * 1024 * 8)
                {
                    return Failure("上传文件大小不能超过8M");
                }

                //文件类型检测
                var exten = Path.GetExtension(ContentDispositionHeaderValue.Parse(file.ContentDisposition).FileName.Value.Trim('"')).ToLowerInvariant();
                if (exten != ".xls" && exten != ".xlsx")
                {
                    return Failure("上传文件格式不正确");
                }


                global::System.IO.MemoryStream stream = new MemoryStream();
                file.CopyTo(stream);
                var worksheet = new OfficeOpenXml.ExcelPackage(stream).Workbook.Worksheets.First();
                int rowNum = worksheet.Dimension.End.Row;
                int colNum = worksheet.Dimension.End.Column;
                // Row 1 is skipped, so reading starts below the header row and covers every column
                // within the sheet's used range.
                for (int r = 2; r <= rowNum; r++)
                {
                    for (int c = 1; c <= colNum; c++)
                    {
                        var cellValue = worksheet.Cells[r, c].Value;
                        if (cellValue != null)
                        {
                            cellValue.ToString();
                        }
                    }
                }
                stream.Flush();



                return Success();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                return Failure(ex);

            }


        }

        /// <summary>
        /// 上传图片API
        /// </summary>
        [HttpPost]
        [Route("api/file/uploadPic")]
        public IActionResult UploadFile()
        {

            try
            {
                var uploadFile = HttpContext.Request.Form.Files[0];
                string filePath;


                // The target path is the client-supplied url field, relative to the application
                // base directory.
                var postedUrl = HttpContext.Request.Form["url"];
                filePath = postedUrl.ToString();
                if (uploadFile == null)
                {
                    return Failure(Lang.KH2(130607L, "上传图片不存在"));
                }

                // A trailing separator is added so the prefix check cannot match a sibling folder,
                // e.g. a base of "app" would otherwise accept "app2".
                string baseDirectory = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
                if (!baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseDirectory += Path.DirectorySeparatorChar;
                }
                string path = AppDomain.CurrentDomain.BaseDirectory + filePath;
                string fullPath = Path.GetFullPath(path);
                // Paths resolving outside the base, such as "../x.png", or equal to the base
                // itself are rejected.
                if (!fullPath.StartsWith(baseDirectory, StringComparison.Ordinal) || fullPath.Length == baseDirectory.Length)
                {
                    return Failure("上传失败");
                }
                //文件类型检测
                var picExten = Path.GetExtension(fullPath).ToLowerInvariant();
                if (picExten != ".jpg" && picExten != ".jpeg" && picExten != ".png" && picExten != ".gif" && picExten != ".bmp" && picExten != ".webp")
                {
                    return Failure("上传文件格式不正确");
                }
                string directory = Path.GetDirectoryName(fullPath);
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                // FileMode.Create overwrites any existing file at that path.
                using (FileStream fs = new FileStream(fullPath, FileMode.Create))
                {
                    //使用用复件拷贝完成文件上传
                    uploadFile.CopyTo(fs);
                }
                // The returned value is the concatenated path before normalization, not fullPath.
                return Success(path);
            }
            catch (Exception)
            {
                // Failures here are not logged and give only a generic message.
                return Failure("上传失败");
            }
        }
    }
}
