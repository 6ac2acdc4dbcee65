/*
 * Serves the component production report's download and update endpoints. The EL download
 * validates the request and loads the FTP server settings. It queries EL rows once for all
 * barcodes, fetches each image over FTP into a timestamped folder grouped by barcode, zips that
 * folder, deletes it and streams the zip back. Other actions return an Excel file from under the
 * application base directory or build an Excel file from a list through a reflection-built
 * DataTable. The rest pass import, verdict and query requests to the report service and wrap the
 * result in Success or Failure.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.OpenXmlFormats.Dml.Diagram;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using WebMes_L8.Application.Services;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using static WebMes_L8.Application.Services.ExcelExportHelper;

namespace WebMes_L8.Controllers.Report
{
    public partial class ComponentProductionReportController : BaseController
    {
        /// <summary>
        /// 下载图片到本地并压缩
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/report/ELReportDown")]
        public async Task<IActionResult> GetELInfoDown(GetELReportModel model)
        {
            try
            {
                // Validation reports only the first error message, even when several rules fail.
                var validationResult = new GetELReportModelValidator().Validate(model);
                if (!validationResult.IsValid)
                {
                    return Failure(validationResult.Errors[0].ErrorMessage);
                }
                // When there are no FTP settings the request ends here, before the EL query runs.
                var ftpSettings = _ielTestDataService.GetFtpSetting();
                if (ftpSettings.Count == 0)
                {
                    return Failure(Lang.KH2(130602L, "未获取服务器配置数据，请检查FTPSetting表"));
                }
                // Input "A\r\nB\r\n" becomes "A\nB", so paramArr is {"A","B"} and condition is
                // A','B, which holds only the quote-comma-quote separators between barcodes.
                string serials = model.inputSerials.Trim().Replace("\r", "");
                string[] paramArr = serials.Split("\n");
                string condition = serials.Replace("\n", "','");
                string basePath = AppDomain.CurrentDomain.BaseDirectory;
                // The database is queried once for all barcodes, and each barcode's rows are then
                // filtered from this list in memory.
                List<ELData> data = _componentProductionReportService.GetELInfor(model.elType, model.elSource, model.isList, condition, model.barcodeType, model.isDelegate, model.startTime, model.endTime, model.wksid).ToList();
                string downloadDir = basePath + "EL下载" + "/EL_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                foreach (string ser in paramArr)
                {
                    string ser2 = ser;
                    var rows = new List<ELData>();
                    // The barcode type selects which field is matched, and WMSCONTAINER matches
                    // container_nbr like CONTAINER. CHKNBR takes every row for each input line.
                    // Any other type leaves rows empty, so nothing is downloaded for it.
                    if (model.barcodeType == "SERIAL") rows = data.FindAll((ELData s) => s.serial_nbr == ser2);
                    if (model.barcodeType == "PALLET") rows = data.FindAll((ELData s) => s.pallet_nbr == ser2);
                    if (model.barcodeType == "CONTAINER") rows = data.FindAll((ELData s) => s.container_nbr == ser2);
                    if (model.barcodeType == "WMSCONTAINER") rows = data.FindAll((ELData s) => s.container_nbr == ser2);
                    if (model.barcodeType == "CHKNBR") rows = data;
                    foreach (ELData el in rows)
                    {
                        string href = el.el_path;
                        // Rows without a path are skipped. The file name is the text after the
                        // last '/', so /x/y/img.jpg gives img.jpg. Each barcode gets its own
                        // subfolder, so same-named images from different barcodes stay apart.
                        if (!string.IsNullOrEmpty(href))
                        {
                            //nomeStr为下载时的文件名字
                            string nomeStr = href.Substring(href.LastIndexOf('/')).Replace("/", "");
                            //文件路径
                            string filePath = downloadDir + $"/download/{ser2}" + "/" + nomeStr;
                            string serialDir = downloadDir + $"/download/{ser2}";
                            // The folder is created only when a barcode has an image row, and
                            // CreateDirectory also creates the missing parent folders.
                            if (!global::System.IO.Directory.Exists(serialDir))
                            {
                                global::System.IO.Directory.CreateDirectory(serialDir);
                            }
                            // The FTP server is the setting whose Sort equals the row's
                            // process_code, and rows with no matching setting are skipped without
                            // notice.
                            var ftpSetting = ftpSettings.Find(s => s.Sort== el.process_code);
                            if (ftpSetting == null) continue;
                            var ftpUrl = "ftp://" + ftpSetting.Address + href;
                            // DownloadFile handles its own exceptions, so a failed image does not
                            // stop the remaining downloads.
                            DownloadFile(filePath, ftpUrl, ftpSetting.Address, ftpSetting.Account, ftpSetting.Password);
                        }
                    }
                }
                // The zip is written beside the work folder rather than inside it, so it is not
                // part of the archive.
                string zipPath = basePath + "EL下载" + "/" + "ELDown" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip";
                new ZipClass().ZipFileFromDirectory(downloadDir, zipPath, 3);

                // Only the work folder is removed; the zip stays on disk under the EL download
                // folder.
                if (Directory.Exists(downloadDir)) Directory.Delete(downloadDir, true);
                // The zip is copied into memory so the FileStream can close when the using block
                // ends. File() then streams the MemoryStream and disposes it after the response.
                MemoryStream ms = new MemoryStream();
                using (FileStream stream = new FileStream(zipPath, FileMode.Open))
                {
                    await stream.CopyToAsync(ms);
                    ms.Seek(0, SeekOrigin.Begin);
                    return File(ms, "application/zip");
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }
        //下载查询出来的数据(excel地址)
        [HttpGet]
        [Route("api/getExcelMode/down")]
        public FileStreamResult GetExcelMode(string path, string name)
        {
            // The base directory is given a trailing separator so that a sibling folder sharing
            // its name as a prefix fails the StartsWith check.
            string baseDir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar))
            {
                baseDir += Path.DirectorySeparatorChar;
            }
            // GetFullPath resolves ".." segments, so a path that climbs out of the base directory
            // fails the check below.
            path = Path.GetFullPath(baseDir + path);
            if (!path.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException();
            }
            //在HTTP响应中添加自定义的头信息
            Response.Headers.Add("Content-Dispostition", name);//执行名下载
            // File() disposes this stream after the response is written.
            FileStream stream = GetExcelByPath(path);
            return File(stream, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        }
        //下载查询出来的数据（excel）
        [NonAction]
        public FileContentResult ExportExcel(List<IVData> rows, string path, string filename, string names)
        {
            // Columns follow the IVData property order, and the headers rename them by position.
            // More header names than properties would throw on the column index.
            DataTable table = ListToDataTable(rows);
            string[] headers = names.Split(",");
            int i = 0;
            foreach (string header in headers)
            {
                table.Columns[i++].ColumnName = header;
            }
            byte[] file = ExcelExportHelper.ExportExcel(table, "", false, headers.ToArray());
            // A copy is also saved as el plus the current date with a .xls extension, and
            // FileMode.Create overwrites a file from an earlier call on the same day.
            FileStream stream = new FileStream(path + "/el" + DateTime.Now.ToString("yyyy-MM-dd") + ".xls", FileMode.Create, FileAccess.Write);
            stream.Write(file, 0, file.Length);
            stream.Flush();
            stream.Close();
            return File(file, ExcelContentType, path + ".xlsx");
        }
        //支持多样数据(list转datatable)
        [NonAction]
        public static DataTable ListToDataTable<T>(List<T> data)
        {
            // Nullable property types are unwrapped because a DataColumn cannot take Nullable<T>
            // as its type.
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(T));
            DataTable t = new();
            for (int i = 0; i < props.Count; i++)
            {
                PropertyDescriptor prop = props[i];
                t.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            }
            // One values array is reused for every item, since Rows.Add copies the values into the
            // new row.
            object[] values = new object[props.Count];
            foreach (T item in data)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = props[i].GetValue(item);
                }
                t.Rows.Add(values);
            }
            return t;
        }
        [NonAction]
        public void DownloadFile(string filePath, string url, string RemoteHost, string RemoteUser, string RemotePass)
        {
            // The output file is created before the request is sent, so a failure can leave an
            // empty or partial file. The error only goes to the console and the caller is not
            // told.
            try
            {
                using FileStream outputStream = new FileStream(filePath, FileMode.Create);
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(url));
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                // Binary mode keeps image bytes unchanged during transfer.
                request.UseBinary = true;
                request.Credentials = new NetworkCredential(RemoteUser, RemotePass);
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                Stream ftpStream = response.GetResponseStream();
                // The response is copied in 1 KB chunks until Read returns 0 at end of stream.
                byte[] buffer = new byte[1024];
                int readCount = ftpStream.Read(buffer, 0, buffer.Length);
                while (readCount > 0)
                {
                    outputStream.Write(buffer, 0, readCount);
                    readCount = ftpStream.Read(buffer, 0, buffer.Length);
                }
                ftpStream.Close();
                outputStream.Close();
                response.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        [HttpPost]
        [Route("api/report/IVInport")]
        public IActionResult DoNormalPack(IVInportModel model)
        {
            try
            {
                // A non-empty message from the service means the import was rejected, and it is
                // returned to the client as the failure text.
                var msg = _componentProductionReportService.IVInport(model);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                return Success();
            }
            catch (Exception ex)
            {
                // The full exception is logged, and the client gets only a generic localized
                // message.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure(Lang.KH2(130694L, "获取数据异常"));
            }
        }
        [HttpPost]
        [Route("api/report/Componentupdate")]
        public IActionResult componentupdate(ComponentVerdictModel model)
        {
            try
            {
                // As with the import, a non-empty message from the service is returned as the
                // failure.
                var msg = _componentProductionReportService.ComponentVerdict(model);
                if (!string.IsNullOrEmpty(msg))
                {
                    return Failure(msg);
                }
                return Success();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure(Lang.KH2(130668L, "获取数据异常"));
            }
        }
        [HttpPost]
        [Route("api/report/getComponentVerdict")]
        public IActionResult GetComponentVerdictInfo(searchComponentVerdictList model)
        {
            // There is no try/catch here, so service exceptions propagate to the framework instead
            // of becoming a Failure result.
            var verdicts = _componentProductionReportService.GetComponentVerdict(model.serial_nbr, model.grade, model.create_date, model.endtime);
            return Success(verdicts);
        }
    }
}
